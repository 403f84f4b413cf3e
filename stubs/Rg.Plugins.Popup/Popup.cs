// Stand-in for Rg.Plugins.Popup (not served by NuGet): popups are pages on the modal stack.
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; }

        protected virtual bool OnBackgroundClicked() => true;
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions
    {
        Center
    }

    public class ScaleAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        static INavigation Navigation => Application.Current.MainPage.Navigation;

        /// <summary>
        /// Uses the modal stack; Rg.Plugins.Popup keeps popups on a layer of its own.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true) => Navigation.PushModalAsync(page, animate);

        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            // Also pops any page above it; the library removes only this one.
            while (Navigation.ModalStack.Contains(page))
                await Navigation.PopModalAsync(animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (Navigation.ModalStack.LastOrDefault() is PopupPage)
                await Navigation.PopModalAsync(animate);
        }
    }
}
