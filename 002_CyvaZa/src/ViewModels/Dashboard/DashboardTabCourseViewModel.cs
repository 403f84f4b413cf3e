using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CyvaZa.ViewModels.Dashboard
{
    public class DashboardTabCourseViewModel
    {
        public string ImagePath { private get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public ICommand OpenCommand { get; }

        /// <summary>
        /// Any absolute URL is used as the image source. A null path, or any path TryCreate rejects,
        /// falls back to the embedded default image.
        /// </summary>
        public ImageSource Image =>
            Uri.TryCreate(ImagePath, UriKind.Absolute, out var uriResult) == true
                ? uriResult
                : ImageSource.FromResource("defaultClass.png");

        /// <summary>
        /// The command awaits openAction each time it runs. A null openAction throws only when the
        /// command is executed, not at construction.
        /// </summary>
        public DashboardTabCourseViewModel(Func<Task> openAction)
        {
            OpenCommand = new Command(async () => await openAction.Invoke());
        }
    }
}
