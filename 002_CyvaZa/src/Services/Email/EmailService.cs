using Xamarin.Essentials;

namespace CyvaZa.Services.Email
{
    internal sealed class EmailService : IEmailService
    {
        public void OpenEmailApp()
        {
            // An empty mailto address opens a mail app with no recipient; callers get no result
            // back.
            Launcher.TryOpenAsync("mailto:");
        }
    }
}
