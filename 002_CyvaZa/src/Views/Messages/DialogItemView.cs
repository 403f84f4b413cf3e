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
			// Only an absolute address is loaded; a tutor without one, or with a relative one,
			// keeps the entry without a photo.
			if (Uri.TryCreate(_messageCell.TutorImage, UriKind.Absolute, out var tutorImage))
				DialogImage.Source = ImageSource.FromUri(tutorImage);
			DialogTitle.Text = _messageCell.Tutor;
			DialogTime.Text = _messageCell.TimeStamp;			
		}
		/// <summary>
		/// The Grid's TapGestureRecognizer calls this, so a tap anywhere on the entry opens that
		/// thread's chat.
		/// </summary>
		void OnViewClicked(object sender, EventArgs e) {
			var chatPage = new ChatPage(_messageCell.MessageThreadID, _messageCell.Tutor);
			Navigation.PushAsync(chatPage);
		}
	}
}
