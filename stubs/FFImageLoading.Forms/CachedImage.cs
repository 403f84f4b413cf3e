// Stand-in for FFImageLoading.Forms (not served by NuGet): the members this app calls.
using System;
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public ImageSource LoadingPlaceholder { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public bool FadeAnimationEnabled { get; set; }
        public int LoadingDelay { get; set; }
        public LoadingPriority LoadingPriority { get; set; }
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();

        public void ReloadImage()
        {
            var source = Source;
            Source = null;
            Source = source;
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }

    [TypeConverter(typeof(LoadingPriorityConverter))]
    public enum LoadingPriority
    {
        /// <summary>
        /// Only Highest exists here, so the converter's Enum.Parse throws for Lowest, Low, Normal
        /// or High, which FFImageLoading also defines.
        /// </summary>
        Highest
    }

    public class LoadingPriorityConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => Enum.Parse(typeof(LoadingPriority), value);
    }
}
