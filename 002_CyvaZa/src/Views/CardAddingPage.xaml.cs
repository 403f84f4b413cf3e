/*
 * A popup for choosing how to pay for a subscription or a credit purchase. When it appears, it
 * loads the account's saved sources, lists the card sources that have not expired, and sizes the
 * list to show at most three rows. Tapping Alipay, tapping a saved card, or adding a new card each
 * closes the popup and opens a confirm page. That page is SubscriptionConfirm when a subProduct
 * was given, and ConfirmCredits otherwise. A new card is first made into a Stripe token from the
 * form fields, and the token is then posted to the backend, which returns the updated account.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using CyvaZa.Services;
using Stripe;
using CyvaZa.entity;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.entity.Payment;

namespace CyvaZa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CardAddingPage : PopupPage
	{

		/// <summary>
		/// Resolved through DependencyService in the constructor and used only by PostToken.
		/// </summary>
		private readonly Services.Api.IApiClient _apiClient;

		private readonly App _application;
		private StripeAccount _stripeAccount;
		private string _paymentChoice;
		private readonly string _currency;
		private readonly string _price;
		private readonly int _prodId;
		private readonly int _qty;
		/// <summary>
		/// When non-null, every handler takes the subscription path, and _code and _courseId are
		/// passed on to it. When null, _prodId, _qty and _price feed ConfirmCredits instead.
		/// </summary>
		private readonly SubProductCell _subProduct;

		private readonly string _code;
		private readonly int? _courseId;
		
		public CardAddingPage(int prodId, int qty, string price, string currency, SubProductCell subProduct, string customCode, int? courseId)
		{
			_apiClient = DependencyService.Get<Services.Api.IApiClient>();

			_application = (App)Xamarin.Forms.Application.Current;
			InitializeComponent();
			_prodId = prodId;
			_qty = qty;
			_price = price;
			_currency = currency;
			_code = customCode;
			_courseId = courseId;
			_subProduct = subProduct;

		}

		private async void OnAlipayClicked(object sender, EventArgs e)
		{
            _paymentChoice = "alipay";
			await PopupNavigation.Instance.RemovePageAsync(this);
			if (_subProduct != null)
			{
				// Alipay involves no card, so the source id argument is null.
				await App.NavigationPage.Navigation.PushModalAsync(new SubscriptionConfirm(_subProduct.Features, _subProduct.FeatureExplanations, _subProduct.FeatureHeight, _subProduct.DescriptionHeight, _subProduct.Name, _subProduct.Description, _subProduct.Price, _subProduct.ProdId, _paymentChoice, null, _code, _courseId));
			
			}
			else
			{
				await App.NavigationPage.Navigation.PushModalAsync(new ConfirmCredits(_prodId, _qty, _paymentChoice, _price, null));

			}
        }

		private async void OnCardItemClicked(object sender, ItemTappedEventArgs e)
		{
			// The tapped item is one of the sources that OnAppearing placed in CardView.
			var sourceSelected = (entity.Source)e.Item;
			_paymentChoice = "stripe";
			await PopupNavigation.Instance.RemovePageAsync(this);

			if (_subProduct != null)
			{
				await App.NavigationPage.Navigation.PushModalAsync(new SubscriptionConfirm(_subProduct.Features, _subProduct.FeatureExplanations, _subProduct.FeatureHeight, _subProduct.DescriptionHeight, _subProduct.Name, _subProduct.Description, _subProduct.Price, _subProduct.ProdId, "stripe", sourceSelected.Id, _code, _courseId));
			}
			else
			{
				await App.NavigationPage.Navigation.PushModalAsync(new ConfirmCredits(_prodId, _qty, _paymentChoice, _price, sourceSelected.Id));

			}
		}

		private async void OnAddCardClicked(object sender, EventArgs args)
		{
			_paymentChoice = "stripe";
			// Any invalid or empty field makes GetCardOptions return null, and the handler then
			// returns with no alert.
			TokenCardOptions cardOptions = GetCardOptions();
			if (cardOptions == null) return;

			var tokenOptions = new TokenCreateOptions
			{
				Card = cardOptions
			};

			var tokenService = new TokenService();
			Token token;
			// A StripeException shows its message, and the popup stays open so the card can be
			// edited.
			try { token = await tokenService.CreateAsync(tokenOptions); }
			catch (StripeException e) { await DisplayAlert("Alert", e.Message, "OK"); return; }
			// A card the backend did not save is reported, and the confirm screen does not open.
			if (!await PostToken(token.Id)) { await DisplayAlert("Alert", "Your card could not be saved.", "OK"); return; }

			await PopupNavigation.Instance.RemovePageAsync(this);

			if (_subProduct != null)
			{
				// The confirm page gets a null source id here, not the id of the card that was
				// just posted.
				await App.NavigationPage.Navigation.PushModalAsync(new SubscriptionConfirm(_subProduct.Features, _subProduct.FeatureExplanations, _subProduct.FeatureHeight, _subProduct.DescriptionHeight, _subProduct.Name, _subProduct.Description, _subProduct.Price, _subProduct.ProdId, "stripe", null, _code, _courseId));
			}
			else
			{
				await App.NavigationPage.Navigation.PushModalAsync(new ConfirmCredits(_prodId, _qty, _paymentChoice, _price, null));

			}
        }

		private TokenCardOptions GetCardOptions()
		{
			if (string.IsNullOrWhiteSpace(MonthYear.Text) || string.IsNullOrWhiteSpace(CC.Text) ||
				string.IsNullOrWhiteSpace(CVC.Text) || string.IsNullOrWhiteSpace(CardName.Text)) return null;
			// The number must be exactly 16 characters, so a number entered with spaces is
			// rejected.
			if (CC.Text.Length != 16) return null;
			// Expects a form like "07/27": month 7 and year 27. A year is passed as typed, parts
			// after a second slash are ignored, and "13/27" is rejected by the month range check.
			var split = MonthYear.Text.Split('/');
			if (split.Length < 2) return null;
			if (!long.TryParse(split[0], out var month) || !long.TryParse(split[1], out var year)) return null;
			if ((month < 1 || month > 12) || year < 0)
				return null;


			return new TokenCardOptions
			{
				Number = CC.Text,
				ExpMonth = month.ToString(),
				ExpYear = year.ToString(),
				Cvc = CVC.Text,
				Name = CardName.Text
			};
		}

		private async Task<bool> PostToken(string token)
		{
			// The format string has no arguments, so the URL is the constant as it stands.
			var url = new Uri(string.Format(net.UrlConstant.CUSTOMER));
			HttpResponseMessage result = await _apiClient.PostAsync(url,token);
            if (!result.IsSuccessStatusCode) return false;
            // On success, the response body replaces the cached account.
            _stripeAccount = JsonConvert.DeserializeObject<StripeAccount>(await result.Content.ReadAsStringAsync());
            return true;
        }

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// The account is fetched again each time the popup appears.
			_stripeAccount = await _application.GetStripeAccount();

			DateTime now = DateTime.Now;

			// Keeps only card sources that have not expired. A card expiring this month is
			// excluded, because the month must be later than now.Month in the current year.
			var sources = _stripeAccount.Sources.FindAll(x =>
				x.Id.StartsWith("card_")
				&& (x.ExpYear > now.Year
					|| (x.ExpYear >= now.Year && x.ExpMonth > now.Month)));
			var list = new ObservableCollection<entity.Source>(sources);
			// With five valid cards, max is 3 and the height is 150. With two cards it is 100.
			// With none, the label is hidden and the height is 0.
			int max = sources.Count <= 3 ? sources.Count : 3;
			CardViewLabel.IsVisible = sources.Count != 0;
			
			CardView.HeightRequest = max * 50;

            CardView.ItemsSource = list;
		}

		protected override bool OnBackButtonPressed()
		{
			base.OnBackButtonPressed();
			// Removal is not awaited, and returning true marks the back press as handled.
			PopupNavigation.Instance.RemovePageAsync(this);
			return true;
		}

}
}
