/*
 * Loads the subscription plans over HTTP, turns each into a SubProductCell in an observable
 * collection shown by the page's list view, and posts plan orders. OnAppearing binds and clears
 * the collection before GetSublist refills it, so rows show up as they are added. OrderPlacement
 * sends the user id, plan id, provider and token, opens the returned redirect URL in a web view,
 * and then trims the navigation stack. The user is fetched once in the constructor, and the last
 * plan list and order response are kept in fields between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using static CyvaZa.entity.BalanceEntity;
using CyvaZa.net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
	// Learn more about making custom code visible in the Xamarin.Forms previewer
	// by visiting https://aka.ms/xamarinforms-previewer
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SubscriptionPayments : BaseContentPage
	{
        /// <summary>
        /// Holds the last successful order reply; a failed post leaves the earlier value in place.
        /// </summary>
        public PlanOrder orderresponse;
        /// <summary>
        /// Kept between loads, so a failed reload still lists the plans from the previous success.
        /// </summary>
        public SubPlansList subPlansList;
        /// <summary>
        /// Set from the order's redirect URL just before the web view is pushed.
        /// </summary>
        string uriString;
        private readonly Services.UserInfo user;
        /// <summary>
        /// Bound as the list's ItemsSource, so each Add shows a new row without resetting the
        /// source.
        /// </summary>
        public ObservableCollection<SubProductCell> subProductLists = new ObservableCollection<SubProductCell>();

        public SubscriptionPayments()
		{
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // Blocking on Result makes the page wait for the user here; OrderPlacement later
            // parses this user's Id as an int.
            user = ((App)Application.Current).GetUser().Result;

        }
        
        /// <summary>
        /// Runs every time the page appears; subProductLists is cleared first, so each return to
        /// this page lists the plans once.
        /// </summary>
        protected async override void OnAppearing()
        {
            SubPListView.ItemsSource = subProductLists;
            subProductLists.Clear();
            await GetSublist();
        }

        //Retreieves the subscription plans for the platform.
        public async Task GetSublist()
        {
            // The shared client from App is used; it is not created or disposed here.
            var client = ((App)Application.Current).GetHttpClient();
            try
            {
                var uri = new Uri(UrlConstant.SUBPLANS);
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    Console.Out.WriteLine(response.Content);
                    // Only a success status replaces subPlansList; any other status just logs and
                    // leaves the previous list.
                    subPlansList = Newtonsoft.Json.JsonConvert.DeserializeObject<SubPlansList>(await response.Content.ReadAsStringAsync());
                }
                else
                {
                    Console.Out.WriteLine(response.Content);
                }

                // Also true when the request failed but an earlier load succeeded, so the earlier
                // plans are listed again.
                if (subPlansList != null)
                {
                    // A reply with no plans array throws here, and the catch below only reports
                    // it, so the list stays empty.
                    for (var i = 0; i < subPlansList.plans.Count; i++)
                    {
                        // amount is in cents and the plans are sold in US dollars, so 2500 shows as
                        // "$25.00" whatever the device culture.
                        var formattedAmount = (subPlansList.plans[i].amount / 100.0).ToString("C", CultureInfo.GetCultureInfo("en-US"));
                        var name = subPlansList.plans[i].plan_name;
                        // formattedAmount already holds the dollar sign, so the example gives
                        // "$25.00 for 60 Minutes of Tutoring."
                        var price = formattedAmount + " for " + subPlansList.plans[i].minutes_of_tutoring + " Minutes of Tutoring.";
                        var currency = "USD";
                        // ProdId carries the plan id, which OrderPlacement receives as orderId.
                        var prodId = subPlansList.plans[i].id;
                        // Qty takes the plan amount in cents, not the minutes.
                        var qty = subPlansList.plans[i].amount;

                        Console.Out.WriteLine(
                            subPlansList.plans[i].plan_name + " " + subPlansList.plans[i].amount.ToString()
                        );
                        // Each Add happens after the awaited request, on the context OnAppearing
                        // resumed on.
                        subProductLists.Add(new SubProductCell
                        {
                            Name = name,
                            Price = price,
                            Currency = currency,
                            ProdId = prodId,
                            Qty = qty
                        });

                    }
                }
            }

            catch (Exception err)
            {
                Crashes.TrackError(err);
                // The same error is sent a second time, now with a property naming the file and
                // method.
                Crashes.TrackError(err, new Dictionary<string, string> {
                    { "File: Payments.xaml.cs", "Method: ProdList" },
                });
            }
        }


        public void Tapped(object sender, ItemTappedEventArgs e)
        {
            // Only Android reaches the logging; on every other platform a tap does nothing.
            if (Device.RuntimePlatform == "Android")
            {
                try
                {
                    Console.Out.WriteLine("Android");
                }
                catch (Exception err)
                {
                    Crashes.TrackError(err);
                    Crashes.TrackError(err, new Dictionary<string, string> {
                        { "File: QuestionDetailPage", "Method: OnDisappearing" },
                    });
                }
            }
        }


        // ORDER PLACEMENT
        public async Task OrderPlacement(int orderId, string paytype, string passedToken)
        {
            // serialize the json and pack as object
            var s = Newtonsoft.Json.JsonConvert.SerializeObject(
                new
                { user_id = int.Parse(user.Id), order_id = orderId, provider = paytype, token = passedToken }
            );
            // Orders are posted to the same URL that the plan list is loaded from; order_id names
            // the plan.
            var uri = string.Format(UrlConstant.SUBPLANS);
            // The body is the anonymous object serialized above, so the JSON keys are user_id,
            // order_id, provider and token.
            var content = new StringContent(s, Encoding.UTF8, "application/json");
           
            // Neither this post nor the int.Parse of user.Id above sits inside a try, so a network
            // failure or a non-numeric Id propagates to the caller.
            var response = await ((App)Application.Current).GetHttpClient().PostAsync(new Uri(uri), content);

            // Any non-success status only shows the failure alert; nothing is pushed and
            // orderresponse stays as it was.
            if (response.IsSuccessStatusCode)
            {
                orderresponse = Newtonsoft.Json.JsonConvert.DeserializeObject<PlanOrder>(await response.Content.ReadAsStringAsync());
                Console.Out.WriteLine("The response was successful " + orderresponse.redirect_url);

                try
                {
                    Analytics.TrackEvent("Subscription Ordered");
                    // The loading page and PushAsync run on the main thread, and the web view is
                    // pushed before the await ends.
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        DependencyService.Get<Services.ILodingPageService>().ShowLoadingPage();
                        uriString = orderresponse.redirect_url;
                        await Navigation.PushAsync(new CustomWebView(uriString));
                    });
                    // The match is exact, so only the lowercase provider "stripe" gets the delay
                    // note.
                    if (paytype == "stripe")
                        await DisplayAlert("Note", "Stripe payments may take a few moments to update your credit balance", "OK");
                    var navigationPage = App.NavigationPage;
                    // Removes the entry just below the top of the stack; with fewer than two pages
                    // the index is -1, and the exception is caught below and reported.
                    navigationPage.Navigation.RemovePage(navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 2]);
                    // Pops whatever page is now on top of App.NavigationPage, which may not be the
                    // navigation this page pushed the web view onto.
                    await navigationPage.PopAsync();
                }
                catch (Exception err)
                {
                    Crashes.TrackError(err);
                    Crashes.TrackError(err, new Dictionary<string, string> {
                        { "File: Payments", "Method: OrderPlacement" },
                    });
                }
            }
            else
                await DisplayAlert("Payment Failed", "Something went wrong processing your payment.", "OK");
        }

        public void PurchaseComplete()
        {
            // The pop is not awaited, so the method returns before the navigation finishes and its
            // errors are not observed.
            Navigation.PopAsync();
        }


        /// <summary>
        /// Each instance is both a data item in subProductLists and a ViewCell with its own labels;
        /// its properties raise PropertyChanged so bound views can refresh.
        /// </summary>
        public class SubProductCell : ViewCell, INotifyPropertyChanged
        {
            public string name;
            public string price;
            public string currency;
            public int prodId;
            public int qty;

            /// <summary>
            /// Each label binds by path, so the text comes from whatever object ends up as this
            /// cell's BindingContext.
            /// </summary>
            public SubProductCell()
            {
                var textLabel = new Label();
                var creditLabel = new Label();
                var currencyLabel = new Label();

                textLabel.SetBinding(Label.TextProperty, "Name");
                creditLabel.SetBinding(Label.TextProperty, "Credits");
                currencyLabel.SetBinding(Label.TextProperty, "Currency");

                var stackLayout = new StackLayout
                {
                    Children = { textLabel, creditLabel, currencyLabel}
                };
                View = stackLayout;
            }
            public string Name
            {
                get => name;
                set {
                    // Setting the same value returns early, so repeated assignments raise no
                    // event.
                    if (name == value) return;
                    // A null value leaves the stored name unchanged but still raises
                    // PropertyChanged for "Name".
                    if (value != null) name = value;
                    NotifyPropertyChanged("Name");
                }
            }
            public string Price
            {
                get => price;
                set
                {
                    if (price == value) return;
                    // As with Name, null keeps the old price and still notifies.
                    if (value != null) price = value;
                    NotifyPropertyChanged("Price");
                }
            }
            public string Currency
            {
                get => currency;
                set
                {
                    if (currency == value) return;
                    // As with Name, null keeps the old currency and still notifies.
                    if (value != null) currency = value;
                    NotifyPropertyChanged("Currency");
                }
            }
            public int ProdId
            {
                get => prodId;
                set
                {
                    if (prodId == value) return;
                    // Being an int, ProdId has no null case; any new value is stored and then
                    // announced.
                    prodId = value;
                    NotifyPropertyChanged("ProdId");
                }
            }
            public int Qty
            {
                get => qty;
                set
                {
                    if (qty == value) return;
                    // In GetSublist this value is the plan amount in cents, so a 2500 plan gives
                    // Qty 2500.
                    qty = value;
                    NotifyPropertyChanged("Qty");
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            public void NotifyPropertyChanged(string propertyName)
            {
                // The null check lets the event be raised when nobody has subscribed yet.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

}
