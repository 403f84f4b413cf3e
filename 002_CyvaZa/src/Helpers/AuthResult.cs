/*
 * Wraps the outcome of a sign-in. A success carries UserInfo, and a failure carries an ErrorType
 * and a message. The constructor and setters are private, so instances come only from the internal
 * factories. The AuthError overload turns server error codes into ErrorType values.
 */
using CyvaZa.Services.Auth;
using CyvaZa.Services;
using DewCore.Xamarin.Localization;

namespace CyvaZa.Helpers
{
    public sealed class AuthResult
    {
        public UserInfo UserInfo { get; private set; }

        /// <summary>
        /// Error is meaningful only when IsSuccessful is false. Success leaves it at the enum
        /// default, AccountDisabled, so check IsSuccessful first.
        /// </summary>
        public ErrorType Error { get; private set; }

        public string Message { get; private set; }

        public bool IsSuccessful { get; private set; }

        private AuthResult() { }

        internal static AuthResult Success(UserInfo userInfo) => new AuthResult { UserInfo = userInfo, IsSuccessful = true };
        internal static AuthResult Failure(ErrorType type, string message) => new AuthResult { Error = type, Message = message, IsSuccessful = false };
        internal static AuthResult Failure(AuthError error)
        {
            // Codes are compared exactly and case-sensitively. For example, "INVALID_CREDENTIALS"
            // gives InvalidCredentials with the server's message. Any other code, including null,
            // gives Unknown and replaces error.Message with the result of
            // _.GetString("LoginFailed").
            switch (error.Code)
            {
                case "ACCOUNT_DISABLED":
                    return Failure(ErrorType.AccountDisabled, error.Message);
                case "INVALID_CREDENTIALS":
                    return Failure(ErrorType.InvalidCredentials, error.Message);
                case "MISSING_CREDENTIALS":
                    return Failure(ErrorType.MissingCredentials, error.Message);
                case "VERIFICATION_REQUIRED":
                    return Failure(ErrorType.VerificationRequired, error.Message);
                default:
                    return Failure(ErrorType.Unknown, _.GetString("LoginFailed"));
            }
        }

        public enum ErrorType
        {
            AccountDisabled,
            InvalidCredentials,
            VerificationRequired,
            MissingCredentials,
            Unknown
        }
    }
}
