/*
 * Builds the app's side menu and keeps its header in sync with the signed-in user. The constructor
 * builds the XAML, binds a fixed list of menu items to Stack, then subscribes this page to three
 * MessagingCenter messages. "UpdateMessages" rebuilds and rebinds the list, "GetProfilePic" sets
 * the picture from a file path, and "MenuLoad" loads the user to fill the picture, name and email.
 * Tapping an item pushes a page chosen by the item's TitleName.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DewCore.Xamarin.Localization;
using Microsoft.AppCenter.Crashes;
using CyvaZa.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage
    {
        private readonly App _application;

        private Services.UserInfo _user;

        private IEnumerable<HomePageMenuItem> _menuItems;

        public MenuPage()
        {
            // The cast throws if the running Application is not App, so the page can only be built
            // inside this app.
            _application = (App)Application.Current;

            InitializeComponent();
            HideToolbar();

            // Binding must follow InitializeComponent, because Stack only exists after the XAML is
            // built.
            _menuItems = GetMenuItems();

            BindableLayout.SetItemsSource(Stack, _menuItems);

            SubscribeToMessages();
        }

        private static IEnumerable<HomePageMenuItem> GetMenuItems()
        {
            // Taps are dispatched on TitleName, not on Id or the translated Title, so each
            // TitleName must match a case in OnMenuItemTapped exactly.
            var menuItems = new ObservableCollection<HomePageMenuItem>
            {
                new HomePageMenuItem
                {
                    Id = 1, Icon = UserControls.Icon.User, Title = _.GetString("Profile"), BadgeTxt = " ", BadgeVis = false,
                    TitleName = "Profile"
                },
                new HomePageMenuItem
                {
                    Id = 8, Icon = UserControls.Icon.ChalkboardTeacher, Title = _.GetString("Courses"), BadgeTxt = " ",
                    BadgeVis = false, TitleName = "Courses"
                },
                new HomePageMenuItem
                {
                    Id = 2, Icon = UserControls.Icon.UsdCircle, Title = _.GetString("Payments"), BadgeTxt = " ", BadgeVis = false,
                    TitleName = "Payments"
                },
                new HomePageMenuItem
                {
                    Id = 3, Icon = UserControls.Icon.FileInvoiceDollar, Title = _.GetString("Active_Plan"), BadgeTxt = " ",
                    BadgeVis = false, TitleName = "Active Plans"
                },
                new HomePageMenuItem
                {
                    Id = 8, Icon = UserControls.Icon.Cog, Title = _.GetString("Settings"), BadgeTxt = " ", BadgeVis = false,
                    TitleName = "Settings"
                }
            };

            return menuItems;
        }

        private void SubscribeToMessages()
        {
            try
            {
                MessagingCenter.Subscribe<object, string>(this, "UpdateMessages", (_, __) =>
                {
                    // A fresh collection is built and rebound, so every title lookup runs again.
                    _menuItems = GetMenuItems();
                    BindableLayout.SetItemsSource(Stack, _menuItems);
                });

                MessagingCenter.Subscribe<object, string>(this, "GetProfilePic", (_, e) =>
                {
                    // The message payload is taken as a local file path.
                    ProfilePicture.Source = ImageSource.FromFile(e);
                });

                // The handler is async, so its own try/catch is needed: the outer catch only sees
                // failures raised while subscribing.
                MessagingCenter.Subscribe(this, "MenuLoad", async (TabbedPage _) =>
                {
                    try
                    {
                        _user = await _application.GetUser();

                        // With no user, only the default picture is set, and any name or email
                        // already shown stays.
                        if (_user == null)
                        {
                            ProfilePicture.Source = ImageSource.FromFile("student.png");

                            return;
                        }

                        ProfilePicture.Source = _application.GetProfilePic();
                        StudentName.Text = _user.First_name + " " + _user.Last_name;

                        // An empty or null email leaves the previous email text in place.
                        if (!string.IsNullOrEmpty(_user.Email))
                        {
                            StudentEmail.Text = _user.Email;
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                });
            }
            catch (Exception e)
            {
                // The failure is logged and the page stays usable, but any subscription after the
                // failing one is never made.
                Crashes.TrackError(e);
                Console.WriteLine(e);
            }
        }

        private void OnMenuItemTapped(object sender, EventArgs e)
        {
            // Taps on a view whose BindingContext is not a menu item are ignored.
            if (!(sender is View view) ||
                !(view.BindingContext is HomePageMenuItem item))
            {
                return;
            }

            // A TitleName with no matching case does nothing.
            switch (item.TitleName)
            {
                case "Profile":

                    Navigation.PushAsync(new UserProfilePage());
                    break;
                case "Courses":

                    Navigation.PushAsync(new CourseSearchPage());
                    break;
                case "Payments":

                    Navigation.PushAsync(new Views.Payment.PaymentTabbedPage());
                    break;
                case "Active Plans":

                    Navigation.PushAsync(new ActivePlanPage());
                    break;
                case "Settings":

                    // Settings opens modally, unlike the other items, which are pushed onto the
                    // navigation stack.
                    Navigation.PushModalAsync(new Settings());
                    break;
            }
        }
    }
}
