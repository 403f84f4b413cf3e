using System;
using Xamarin.Forms;

namespace CyvaZa.Views.Messages {
	public partial class DialogItemView : ContentView {
		
		private readonly global::CyvaZa.ViewModels.MessagingVM.MessageThreadCell _messageCell;

		public DialogItemView (global::CyvaZa.ViewModels.MessagingVM.MessageThreadCell messageCell)
		{
			_messageCell = messageCell;
			// InitializeComponent must run first, since DialogImage, DialogTitle and DialogTime
			// are null until the XAML is loaded.
			this.InitializeComponent ();
			// new Uri throws if TutorImage is null or not an absolute URI, so one bad image
			// address stops this entry from being built.
			DialogImage.Source = ImageSource.FromUri(new Uri(_messageCell.TutorImage));
			DialogTitle.Text = _messageCell.Tutor;
			DialogTime.Text = _messageCell.TimeStamp;			
		}
		/// <summary>
		/// The Grid's TapGestureRecognizer calls this, so a tap anywhere on the entry opens that
		/// thread's chat.
		/// </summary>
		void OnViewClicked(object b, EventArgs _) {
			var chatPage = new ChatPage(_messageCell.MessageThreadID, _messageCell.Tutor);
			Navigation.PushAsync(chatPage);
		}
	}
}
