namespace CyvaZa.Services.Email
{
    public interface IEmailService
    {
        /// <summary>
        /// Opens the device mail app with no recipient or content.
        /// </summary>
        void OpenEmailApp();
    }
}
