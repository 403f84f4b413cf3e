// Stand-in for FFImageLoading.Svg.Forms (not served by NuGet): the members this app calls.
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
        public Dictionary<string, string> ReplaceStringMap { get; set; }
    }

    public static class SvgImageSource
    {
        public static ImageSource FromFile(string file) => ImageSource.FromFile(file);
    }
}
