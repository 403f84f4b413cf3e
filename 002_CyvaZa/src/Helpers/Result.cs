/*
 * Outcome type for operations that can fail with a message. Result reports only success or
 * failure, and Result<T> adds the Value produced on success. The constructors are not public, so
 * instances come from the static Success and Failure factories.
 */
using Newtonsoft.Json;

namespace CyvaZa.Helpers
{
    public class Result
    {
        public bool IsSuccessful { get; protected set; }
        public string Message { get; protected set; }

        protected Result() { }

        public static Result Success()
        {
            return new Result { IsSuccessful = true };
        }

        public static Result Failure(string message)
        {
            return new Result {IsSuccessful = false, Message = message };
        }
    }

    public sealed class Result<T> : Result
    {
        public T Value { get; private set; }

        private Result() { }

        public static Result<T> Success(T value)
        {
            return new Result<T> { IsSuccessful = true, Value = value };
        }

        /// <summary>
        /// Hides the base Failure so that Result&lt;T&gt;.Failure returns a Result&lt;T&gt;. Value
        /// stays at default(T), for example null or 0.
        /// </summary>
        public static new Result<T> Failure(string message)
        {
            return new Result<T> { IsSuccessful = false, Message = message };
        }
    }
}
