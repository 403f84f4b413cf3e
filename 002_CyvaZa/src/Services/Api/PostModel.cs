namespace CyvaZa.Services.Api
{
    /// <summary>
    /// Wraps a payload under a single Data property.
    /// </summary>
    public class PostModel<T>
    {
        public T Data { get; set; }

        public PostModel(T data)
        {
            Data = data;
        }
    }
}
