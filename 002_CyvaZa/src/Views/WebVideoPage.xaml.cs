/*
 * Plays a video from a web address, taking the player source from the given URL and the page title
 * from the file name, and re-runs a tab bar padding adjustment on every size change.
 */
using System;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Xamarin.Forms.Internals;

using CyvaZa.Extensions;

namespace CyvaZa.Views
{
	[global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)] public partial class WebVideoPage : CyvaZa.Views.Base.ContentPageBase { 
		
		public WebVideoPage (string url, string fileName)
		{
			InitializeComponent ();

			// VideoPlayer is declared in XAML and only exists after InitializeComponent, so this
			// must follow it.
			VideoPlayer.Source = new CyvaZa.Services.UriVideoSource { Uri = url };
			Title = fileName;
		}

		protected override void OnSizeAllocated(double width, double height){
			base.OnSizeAllocated (width, height);
			// Called after the base handler, so it sees the newly allocated size.
			this.FixTabBarPaddingsOnIOsForModal();
		}
	}
}
