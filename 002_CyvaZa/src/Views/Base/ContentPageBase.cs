/*
 * Base page that hides the platform navigation bar and drives named parts of its control template.
 * A back button is shown only when there is something to close, subclasses can hide the toolbar,
 * and AddMenuItem builds buttons whose clicks run registered async callbacks. Template parts are
 * looked up late, on appearing or on the first menu item, so the template must already be applied
 * and must contain BackButton, Toolbar and MenuItemsStack. Close pops the modal stack first if it
 * has pages, otherwise the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaZa.Extensions;
using CyvaZa.UserControls;

using Xamarin.Forms;

namespace CyvaZa.Views.Base
{
    public class ContentPageBase : ContentPage
    {
        private const bool IsToolbarVisibleDefault = true;

        private IDictionary<Button, Func<Task>> _menuItemsDictionary;
        private ImageButton _backButton;
        private StackLayout _menuItemsStack;

        protected ContentPageBase()
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }

        #region Backbutton logic

        private void ConfigureBackButton()
        {
            _backButton = (ImageButton)GetTemplateChild("BackButton");

            // Example: a navigation stack count of 1 with no modals hides the button and skips the
            // handler; a count of 2 keeps it visible.
            if (Navigation.NavigationStack.Count <= 1 && Navigation.ModalStack.Count <= 0)
            {
                _backButton.IsVisible = false;
                return;
            }

            // Attached on every appearance and detached in OnDisappearing, so repeated appearances
            // do not stack duplicate handlers.
            _backButton.Clicked += OnBackButtonClick;
        }

        private async void OnBackButtonClick(object sender, EventArgs e)
        {
            await Close();
        }

        #endregion

        #region Adding menu items

        private void OnMenuItemClicked(object sender, EventArgs e)
        {
            Button button = sender as Button;

            if (button == null) return;

            Func<Task> callback;

            if (!_menuItemsDictionary.TryGetValue(button, out callback)) return;
            // The returned task is not awaited, so the click handler returns as soon as the
            // callback starts.
            callback();
        }

        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ConfigureBackButton();
        }

        protected override void OnDisappearing()
        {
            if (_backButton != null)
                _backButton.Clicked -= OnBackButtonClick;

            base.OnDisappearing();
        }

        protected async Task Close()
        {
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            this.FixPaddingsOnIOs();
        }

        protected void HideToolbar()
        {
            ((Grid)GetTemplateChild("Toolbar")).IsVisible = false;
        }

        protected void AddMenuItem(string title, Func<Task> callback)
        {
            if (_menuItemsStack == null) _menuItemsStack = (StackLayout)GetTemplateChild("MenuItemsStack");
            if (_menuItemsDictionary == null) _menuItemsDictionary = new Dictionary<Button, Func<Task>>();

            FontAwesomeLabelRegular menuItem = new FontAwesomeLabelRegular
            {
                BackgroundColor = Color.Transparent,
                FontSize = 26,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                Text = title
            };

            menuItem.Clicked += OnMenuItemClicked;

            _menuItemsStack.Children.Add(menuItem);
            // Each call creates a new label, so each call adds one more entry and one more visible
            // item.
            _menuItemsDictionary[menuItem] = callback;
        }
    }
}
