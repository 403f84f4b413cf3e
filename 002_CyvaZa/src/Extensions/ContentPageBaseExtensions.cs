/*
 * Resolves an ISafeInsetsProvider from the Xamarin.Forms DependencyService once, in the static
 * constructor, which runs before the first call to any of these extension methods. The methods
 * attach to ContentPageBase, so a page calls them as page.FixPaddingsOnIOs().
 */
using CyvaZa.Services.SaveInsets;
using CyvaZa.Views.Base;
using Xamarin.Forms;

namespace CyvaZa.Extensions
{
    public static class ContentPageBaseExtensions
    {
        static readonly ISafeInsetsProvider SafeInsetsProvider;

        static ContentPageBaseExtensions()
        {
            SafeInsetsProvider = DependencyService.Get<ISafeInsetsProvider>();
        }

        public static void FixPaddingsOnIOs(this ContentPageBase page)
        {
        }

        public static void FixTabBarPaddingsOnIOs(this ContentPageBase page)
        {
        }

        public static void FixTabBarPaddingsOnIOsForModal(this ContentPageBase page)
        {
        }
    }
}
