using Xamarin.Forms;

namespace CyvaZa.Services
{
    /// <summary>
    /// Outcome of a camera capture: an image to display and its file path.
    /// </summary>
    public class CameraResult
    {
        public ImageSource Picture { get; set; }
        public string FilePath { get; set; }
    }
}
