/*
 * Defines a WebView type for video and a URL source whose Uri only reads and writes Url.
 */
using Xamarin.Forms;

namespace CyvaZa.Services
{
    public class VideoPlayer : WebView
    {
    }

    public class UriVideoSource : UrlWebViewSource
    {
        public string Uri
        {
            get => Url;
            set => Url = value;
        }
    }
}
