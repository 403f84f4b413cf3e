/*
 * Lists message threads: each time the page appears it starts the loading indicator, awaits the
 * view model's thread fetch, rebuilds the stack of thread views and then stops the indicator.
 */
using System;
using System.Threading.Tasks;
using CyvaZa.ViewModels;
using CyvaZa.Views.Messages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _ = DewCore.Xamarin.Localization._;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : Base.ContentPageBase
    {
        private readonly MessagingVM _viewModel;
        public MessagesPage()
        {
            _viewModel = new MessagingVM();
            InitializeComponent();
            BindingContext = _viewModel;
        }

        async Task UpdateDialogListAsync()
        {
            IsLoadingIndicator.IsRunning = true;
            // Awaiting the fetch before SetupMessageList means the list is built from the freshly
            // loaded MessageThreads.
            await this._viewModel.GetMessageThreads();
            SetupMessageList();
            IsLoadingIndicator.IsRunning = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await UpdateDialogListAsync();
        }

        private void SetupMessageList()
        {
            // Clearing first keeps each appearance from adding the same threads again below
            // earlier ones.
            MessagesStack.Children.Clear();
            var messageThreads = this._viewModel.MessageThreads;
            // With zero threads, a single localized placeholder label stands in for the list and
            // the method returns early.
            if (messageThreads.Count == 0)
            {
                var placeholderLabel = new Label
                {
                    Text = _.GetString("HaveNoMessages"),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 22,
                    FontAttributes = FontAttributes.Bold
                };
                MessagesStack.Children.Add(placeholderLabel);
                return;
            }
            foreach (var messageThread in messageThreads)
            {
                // Each thread gets its own view, added in the order the view model holds them.
                var dialogItemView = new DialogItemView(messageThread);
                MessagesStack.Children.Add(dialogItemView);
            }
        }
    }
}
