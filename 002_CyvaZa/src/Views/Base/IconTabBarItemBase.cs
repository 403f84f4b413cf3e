/*
 * Navigation page wrapping a single page that carries two bindable strings naming the icon images
 * for its selected and unselected tab states; the class only stores them for whatever renders the
 * tab.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyvaZa.Views.Base
{
    public class IconTabBarItemBase : NavigationPage
    {
        /// <summary>
        /// No default value is given, so an unset icon name reads as null.
        /// </summary>
        private static readonly BindableProperty SelectedIconImageNameProperty = BindableProperty.Create(nameof(SelectedIconImageName), typeof(string), typeof(IconTabBarItemBase));
        private static readonly BindableProperty UnselectedIconImageNameProperty = BindableProperty.Create(nameof(UnselectedIconImageName), typeof(string), typeof(IconTabBarItemBase));

        public string SelectedIconImageName
        {
            get => (string)GetValue(SelectedIconImageNameProperty);
            set => SetValue(SelectedIconImageNameProperty, value);
        }

        public string UnselectedIconImageName
        {
            get => (string)GetValue(UnselectedIconImageNameProperty);
            set => SetValue(UnselectedIconImageNameProperty, value);
        }

        public IconTabBarItemBase(Page page) : base(page) { }
    }
}
