/*
 * A six-box PIN entry view in which each CustomEntry holds one digit. Every box's TextChanged
 * handler passes the box and its neighbours to HandleEntryTextChange, which keeps at most one
 * digit per box, moves focus forward after a digit and back after a deletion, and raises
 * OnPinCodeChanged. PinCode joins the six box texts in order. OnDone carries that string once
 * IsValid holds, checked on every change of the sixth box and on its return key. The PinCode
 * setter and Clear write the boxes with _shouldHandle off, so those writes bypass the per-box
 * logic.
 */
#pragma warning disable 1591

using System;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace CyvaZa.UserControls {
	
	
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("C:\\Users\\devuser\\git2\\study_app\\CyvaZa\\CyvaZa\\UserControls\\PinCodeControl.xaml")]
	public class PinCodeControl : global::Xamarin.Forms.ContentView {
		
		/// <summary>
		/// The six boxes are assigned by InitializeComponent or __InitComponentRuntime, and their
		/// First-to-Sixth order is the digit order used by PinCode.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::CyvaZa.Services.CustomEntry FirstPinCodeEntry;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::CyvaZa.Services.CustomEntry SecondPinCodeEntry;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::CyvaZa.Services.CustomEntry ThirdPinCodeEntry;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::CyvaZa.Services.CustomEntry FourthPinCodeEntry;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::CyvaZa.Services.CustomEntry FifthPinCodeEntry;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::CyvaZa.Services.CustomEntry SixthPinCodeEntry;
		
		public event EventHandler<string> OnDone;
		
		public event EventHandler OnPinCodeChanged;
		
		/// <summary>
		/// Valid only when the joined text parses as an int and is exactly six characters long, so
		/// any empty box makes the length short and the check fails.
		/// </summary>
		public bool IsValid {
			get {
				string pinCode = PinCode;
				int number;
				if (!int.TryParse(pinCode, out number)) {
					return false;
				}
				return pinCode.Length == 6;
			}
		}
		
		public string PinCode {
			get {
				var builder = new StringBuilder();
				builder.Append(FirstPinCodeEntry.Text);
				builder.Append(SecondPinCodeEntry.Text);
				builder.Append(ThirdPinCodeEntry.Text);
				builder.Append(FourthPinCodeEntry.Text);
				builder.Append(FifthPinCodeEntry.Text);
				builder.Append(SixthPinCodeEntry.Text);
				return builder.ToString();
			}
			// Any value whose length is not six is ignored. Otherwise character i goes into box i,
			// with the handler guard off so that focus does not jump between boxes.
			set {
				if (value.Length != 6) {
					return;
				}
				_shouldHandle = false;
				FirstPinCodeEntry.Text = value[0].ToString();
				SecondPinCodeEntry.Text = value[1].ToString();
				ThirdPinCodeEntry.Text = value[2].ToString();
				FourthPinCodeEntry.Text = value[3].ToString();
				FifthPinCodeEntry.Text = value[4].ToString();
				SixthPinCodeEntry.Text = value[5].ToString();
				_shouldHandle = true;
			}
		}
		
		/// <summary>
		/// Guard for HandleEntryTextChange. It is false only while the PinCode setter or Clear is
		/// writing the boxes.
		/// </summary>
		private bool _shouldHandle = true;
		
		public PinCodeControl() {
			InitializeComponent();
			SixthPinCodeEntry.ReturnCommand = new Command(CallOnDoneIfValid);
		}
		
		/// <summary>
		/// Does nothing until IsValid holds. After OnDone runs, the sixth box is focused and then
		/// unfocused, which leaves it without focus.
		/// </summary>
		private void CallOnDoneIfValid() {
			if (!IsValid) {
				return;
			}
			OnDone?.Invoke(this, PinCode);
			SixthPinCodeEntry.Focus();
			SixthPinCodeEntry.Unfocus();
		}
		
		/// <summary>
		/// Rejected input is undone by writing OldTextValue back, which re-enters this method with
		/// that value. Example for two characters: the box held "3" and the user types "7" after
		/// it, so NewTextValue is "37". IndexOf("3") gives 0, Remove leaves "7", and focus moves to
		/// the next box. If the old text was not a single character, the change is reverted
		/// instead.
		/// </summary>
		private void HandleEntryTextChange(TextChangedEventArgs args, InputView currentEntry, VisualElement nextEntry, VisualElement previousEntry) {
			if (!_shouldHandle) {
				return;
			}
			// An emptied box is normalised to an empty string, and focus goes back to the previous
			// box (the first box has none).
			if (global::DewCore.Extensions.Strings.StringExtension.IsNullOrEmpty(args.NewTextValue)) {
				currentEntry.Text = string.Empty;
				previousEntry?.Focus();
				OnPinCodeChanged?.Invoke(this, EventArgs.Empty);
				return;
			}
			int number;
			if (!int.TryParse(args.NewTextValue, out number)) {
				currentEntry.Text = args.OldTextValue;
				return;
			}
			switch (args.NewTextValue.Length) {
				case 0:
					previousEntry?.Focus();
					break;
				case 1:
					nextEntry?.Focus();
					break;
				case 2:
					if (args.OldTextValue?.Length != 1) {
						currentEntry.Text = args.OldTextValue;
						return;
					}
					int index = args.NewTextValue.IndexOf(args.OldTextValue, StringComparison.Ordinal);
					currentEntry.Text = args.NewTextValue.Remove(index, 1);
					nextEntry?.Focus();
					break;
				default:
					currentEntry.Text = args.OldTextValue;
					return;
			}
			OnPinCodeChanged?.Invoke(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Each handler passes its own box, the next box and the previous box. The first box has no
		/// previous box and the sixth has no next box.
		/// </summary>
		private void FirstPinCodeEntryOnTextChanged(object sender, TextChangedEventArgs args) {
			HandleEntryTextChange(args, FirstPinCodeEntry, SecondPinCodeEntry, null);
		}
		
		private void SecondPinCodeEntryOnTextChanged(object sender, TextChangedEventArgs args) {
			HandleEntryTextChange(args, SecondPinCodeEntry, ThirdPinCodeEntry, FirstPinCodeEntry);
		}
		
		private void ThirdPinCodeEntryOnTextChanged(object sender, TextChangedEventArgs args) {
			HandleEntryTextChange(args, ThirdPinCodeEntry, FourthPinCodeEntry, SecondPinCodeEntry);
		}
		
		private void FourthPinCodeEntryOnTextChanged(object sender, TextChangedEventArgs args) {
			HandleEntryTextChange(args, FourthPinCodeEntry, FifthPinCodeEntry, ThirdPinCodeEntry);
		}
		
		private void FifthPinCodeEntryOnTextChanged(object sender, TextChangedEventArgs args) {
			HandleEntryTextChange(args, FifthPinCodeEntry, SixthPinCodeEntry, FourthPinCodeEntry);
		}
		
		/// <summary>
		/// The OnDone check runs even when the guard is off, so a valid value written through
		/// PinCode can still raise OnDone.
		/// </summary>
		private void SixthPinCodeEntryOnTextChanged(object sender, TextChangedEventArgs args) {
			HandleEntryTextChange(args, SixthPinCodeEntry, null, FifthPinCodeEntry);
			CallOnDoneIfValid();
		}
		
		/// <summary>
		/// Empties every box without moving focus. Because the sixth box's handler still checks
		/// validity, OnDone cannot fire here.
		/// </summary>
		public void Clear() {
			_shouldHandle = false;
			FirstPinCodeEntry.Text = string.Empty;
			SecondPinCodeEntry.Text = string.Empty;
			ThirdPinCodeEntry.Text = string.Empty;
			FourthPinCodeEntry.Text = string.Empty;
			FifthPinCodeEntry.Text = string.Empty;
			SixthPinCodeEntry.Text = string.Empty;
			_shouldHandle = true;
		}
		
		/// <summary>
		/// Builds the view in code unless the XAML can be loaded at runtime. It creates one style
		/// shared by all CustomEntry boxes (numeric keyboard, white, 44 by 44, font size 20,
		/// centred) and a grid of six 40-wide columns spaced 8 apart. Each box is placed in its
		/// column with its TextChanged handler attached.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent() {
			if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery {
				AssemblyName = typeof(global::CyvaZa.UserControls.PinCodeControl).GetTypeInfo().Assembly.GetName(), 
				ResourcePath = "UserControls/PinCodeControl.xaml", 
				Instance = this, 
			})) {
				__InitComponentRuntime();
				return;
			}
			if ((global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null) && (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null)) {
				__InitComponentRuntime();
				return;
			}
			var __property_0 = new global::Xamarin.Forms.Setter();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_0, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 11, 18);
			var __property_1 = new global::Xamarin.Forms.Setter();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_1, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 12, 18);
			var __property_2 = new global::Xamarin.Forms.Setter();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_2, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 13, 18);
			var __property_3 = new global::Xamarin.Forms.Setter();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_3, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 14, 18);
			var __property_4 = new global::Xamarin.Forms.Setter();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_4, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 15, 18);
			var __property_5 = new global::Xamarin.Forms.Setter();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_5, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 16, 18);
			var __property_6 = new global::Xamarin.Forms.Setter();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_6, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 17, 18);
			var __property_7 = new global::Xamarin.Forms.Setter();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_7, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 18, 18);
			var __property_8 = new global::Xamarin.Forms.Setter();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_8, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 19, 18);
			var __property_9 = new global::Xamarin.Forms.Style(typeof(global::CyvaZa.Services.CustomEntry));
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_9, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 10, 14);
			var __property_10 = new global::Xamarin.Forms.ResourceDictionary();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_10, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 9, 10);
			var __property_11 = new global::Xamarin.Forms.ColumnDefinition();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_11, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 26, 14);
			var __property_12 = new global::Xamarin.Forms.ColumnDefinition();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_12, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 28, 14);
			var __property_13 = new global::Xamarin.Forms.ColumnDefinition();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_13, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 30, 14);
			var __property_14 = new global::Xamarin.Forms.ColumnDefinition();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_14, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 32, 14);
			var __property_15 = new global::Xamarin.Forms.ColumnDefinition();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_15, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 34, 14);
			var __property_16 = new global::Xamarin.Forms.ColumnDefinition();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__property_16, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 36, 14);
			var CyvaZa_Services_CustomEntry_1 = new global::CyvaZa.Services.CustomEntry();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(CyvaZa_Services_CustomEntry_1, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 39, 10);
			var CyvaZa_Services_CustomEntry_2 = new global::CyvaZa.Services.CustomEntry();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(CyvaZa_Services_CustomEntry_2, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 44, 10);
			var CyvaZa_Services_CustomEntry_3 = new global::CyvaZa.Services.CustomEntry();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(CyvaZa_Services_CustomEntry_3, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 49, 10);
			var CyvaZa_Services_CustomEntry_4 = new global::CyvaZa.Services.CustomEntry();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(CyvaZa_Services_CustomEntry_4, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 54, 10);
			var CyvaZa_Services_CustomEntry_5 = new global::CyvaZa.Services.CustomEntry();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(CyvaZa_Services_CustomEntry_5, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 59, 10);
			var CyvaZa_Services_CustomEntry_6 = new global::CyvaZa.Services.CustomEntry();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(CyvaZa_Services_CustomEntry_6, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 64, 10);
			var Grid_1 = new global::Xamarin.Forms.Grid();
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(Grid_1, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 23, 6);
			var __root = this;
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__root, new global::System.Uri(@"C:\Users\devuser\git2\study_app\CyvaZa\CyvaZa\UserControls\PinCodeControl.xaml;assembly=CyvaZa.Android", global::System.UriKind.Relative), 3, 2);
			global::Xamarin.Forms.Internals.INameScope nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope (__root) ?? new global::Xamarin.Forms.Internals.NameScope();
			global::Xamarin.Forms.Internals.NameScope.SetNameScope (__root, nameScope);
			var childnameScope1 = new global::Xamarin.Forms.Internals.NameScope();
			var childnameScope2 = new global::Xamarin.Forms.Internals.NameScope();
			var childnameScope3 = new global::Xamarin.Forms.Internals.NameScope();
			var childnameScope4 = new global::Xamarin.Forms.Internals.NameScope();
			var childnameScope5 = new global::Xamarin.Forms.Internals.NameScope();
			var childnameScope6 = new global::Xamarin.Forms.Internals.NameScope();
			var childnameScope7 = new global::Xamarin.Forms.Internals.NameScope();
			var childnameScope8 = new global::Xamarin.Forms.Internals.NameScope();
			var childnameScope9 = new global::Xamarin.Forms.Internals.NameScope();
			nameScope.RegisterName ("FirstPinCodeEntry", CyvaZa_Services_CustomEntry_1);
			if (CyvaZa_Services_CustomEntry_1.StyleId == default(string)) CyvaZa_Services_CustomEntry_1.StyleId = "FirstPinCodeEntry";
			nameScope.RegisterName ("SecondPinCodeEntry", CyvaZa_Services_CustomEntry_2);
			if (CyvaZa_Services_CustomEntry_2.StyleId == default(string)) CyvaZa_Services_CustomEntry_2.StyleId = "SecondPinCodeEntry";
			nameScope.RegisterName ("ThirdPinCodeEntry", CyvaZa_Services_CustomEntry_3);
			if (CyvaZa_Services_CustomEntry_3.StyleId == default(string)) CyvaZa_Services_CustomEntry_3.StyleId = "ThirdPinCodeEntry";
			nameScope.RegisterName ("FourthPinCodeEntry", CyvaZa_Services_CustomEntry_4);
			if (CyvaZa_Services_CustomEntry_4.StyleId == default(string)) CyvaZa_Services_CustomEntry_4.StyleId = "FourthPinCodeEntry";
			nameScope.RegisterName ("FifthPinCodeEntry", CyvaZa_Services_CustomEntry_5);
			if (CyvaZa_Services_CustomEntry_5.StyleId == default(string)) CyvaZa_Services_CustomEntry_5.StyleId = "FifthPinCodeEntry";
			nameScope.RegisterName ("SixthPinCodeEntry", CyvaZa_Services_CustomEntry_6);
			if (CyvaZa_Services_CustomEntry_6.StyleId == default(string)) CyvaZa_Services_CustomEntry_6.StyleId = "SixthPinCodeEntry";
			this.FirstPinCodeEntry = CyvaZa_Services_CustomEntry_1;
			this.SecondPinCodeEntry = CyvaZa_Services_CustomEntry_2;
			this.ThirdPinCodeEntry = CyvaZa_Services_CustomEntry_3;
			this.FourthPinCodeEntry = CyvaZa_Services_CustomEntry_4;
			this.FifthPinCodeEntry = CyvaZa_Services_CustomEntry_5;
			this.SixthPinCodeEntry = CyvaZa_Services_CustomEntry_6;
			this.Resources = __property_10;
			__property_0.Property = global::Xamarin.Forms.InputView.KeyboardProperty;
			__property_0.Value = "Numeric";
			__property_0.Value = new global::Xamarin.Forms.KeyboardTypeConverter().ConvertFromInvariantString("Numeric");
			__property_9.Setters.Add(__property_0);
			__property_1.Property = global::Xamarin.Forms.VisualElement.BackgroundColorProperty;
			__property_1.Value = "White";
			__property_1.Value = global::Xamarin.Forms.Color.White;
			__property_9.Setters.Add(__property_1);
			__property_2.Property = global::Xamarin.Forms.VisualElement.HeightRequestProperty;
			__property_2.Value = "44";
			__property_2.Value = 44d;
			__property_9.Setters.Add(__property_2);
			__property_3.Property = global::Xamarin.Forms.VisualElement.WidthRequestProperty;
			__property_3.Value = "44";
			__property_3.Value = 44d;
			__property_9.Setters.Add(__property_3);
			__property_4.Property = global::Xamarin.Forms.Entry.FontSizeProperty;
			__property_4.Value = "20";
			var __valueConverter0 = new global::Xamarin.Forms.FontSizeConverter();
			var __value0 = "20";
			{
				var __ctx = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
				{
					var __assembly = typeof(PinCodeControl).Assembly;
					var __valueProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(new object [] {__property_4, __property_9, __property_10, __root,}, global::Xamarin.Forms.Entry.FontSizeProperty, childnameScope5);
					__ctx.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), __valueProvider);
					__ctx.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), __valueProvider);
				}
				var __xmlNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
				__xmlNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
				__xmlNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
				__xmlNamespaceResolver.Add("controls", "clr-namespace:CyvaZa.Services");
				__ctx.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(__xmlNamespaceResolver, typeof(global::CyvaZa.UserControls.PinCodeControl).GetTypeInfo().Assembly));
				__ctx.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(15, 45)));
					var __v0 = ((global::Xamarin.Forms.IExtendedTypeConverter)__valueConverter0).ConvertFromInvariantString(__value0, __ctx);
					__property_4.Value = __v0;
			}
			__property_9.Setters.Add(__property_4);
			__property_5.Property = global::Xamarin.Forms.Entry.HorizontalTextAlignmentProperty;
			__property_5.Value = "Center";
			__property_5.Value = new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center");
			__property_9.Setters.Add(__property_5);
			__property_6.Property = global::Xamarin.Forms.Entry.VerticalTextAlignmentProperty;
			__property_6.Value = "Center";
			__property_6.Value = new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center");
			__property_9.Setters.Add(__property_6);
			__property_7.Property = global::Xamarin.Forms.View.HorizontalOptionsProperty;
			__property_7.Value = "Center";
			__property_7.Value = global::Xamarin.Forms.LayoutOptions.Center;
			__property_9.Setters.Add(__property_7);
			__property_8.Property = global::Xamarin.Forms.View.VerticalOptionsProperty;
			__property_8.Value = "Center";
			__property_8.Value = global::Xamarin.Forms.LayoutOptions.Center;
			__property_9.Setters.Add(__property_8);
			__property_10.Add(__property_9);
			this.Resources = __property_10;
			Grid_1.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 8d);
			__property_11.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("40"));
			((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__property_11);
			__property_12.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("40"));
			((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__property_12);
			__property_13.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("40"));
			((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__property_13);
			__property_14.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("40"));
			((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__property_14);
			__property_15.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("40"));
			((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__property_15);
			__property_16.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("40"));
			((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)Grid_1.GetValue(global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add(__property_16);
			CyvaZa_Services_CustomEntry_1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
			CyvaZa_Services_CustomEntry_1.TextChanged += this.FirstPinCodeEntryOnTextChanged;
			Grid_1.Children.Add(CyvaZa_Services_CustomEntry_1);
			CyvaZa_Services_CustomEntry_2.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
			CyvaZa_Services_CustomEntry_2.TextChanged += this.SecondPinCodeEntryOnTextChanged;
			Grid_1.Children.Add(CyvaZa_Services_CustomEntry_2);
			CyvaZa_Services_CustomEntry_3.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
			CyvaZa_Services_CustomEntry_3.TextChanged += this.ThirdPinCodeEntryOnTextChanged;
			Grid_1.Children.Add(CyvaZa_Services_CustomEntry_3);
			CyvaZa_Services_CustomEntry_4.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 3);
			CyvaZa_Services_CustomEntry_4.TextChanged += this.FourthPinCodeEntryOnTextChanged;
			Grid_1.Children.Add(CyvaZa_Services_CustomEntry_4);
			CyvaZa_Services_CustomEntry_5.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 4);
			CyvaZa_Services_CustomEntry_5.TextChanged += this.FifthPinCodeEntryOnTextChanged;
			Grid_1.Children.Add(CyvaZa_Services_CustomEntry_5);
			CyvaZa_Services_CustomEntry_6.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 5);
			CyvaZa_Services_CustomEntry_6.TextChanged += this.SixthPinCodeEntryOnTextChanged;
			Grid_1.Children.Add(CyvaZa_Services_CustomEntry_6);
			__root.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, Grid_1);
		}
		
		/// <summary>
		/// Loads the XAML at runtime and then looks up the six boxes by name, so the fields are set
		/// on this path too.
		/// </summary>
		private void __InitComponentRuntime() {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::CyvaZa.UserControls.PinCodeControl));
			this.FirstPinCodeEntry = this.FindByName<global::CyvaZa.Services.CustomEntry>("FirstPinCodeEntry");
			this.SecondPinCodeEntry = this.FindByName<global::CyvaZa.Services.CustomEntry>("SecondPinCodeEntry");
			this.ThirdPinCodeEntry = this.FindByName<global::CyvaZa.Services.CustomEntry>("ThirdPinCodeEntry");
			this.FourthPinCodeEntry = this.FindByName<global::CyvaZa.Services.CustomEntry>("FourthPinCodeEntry");
			this.FifthPinCodeEntry = this.FindByName<global::CyvaZa.Services.CustomEntry>("FifthPinCodeEntry");
			this.SixthPinCodeEntry = this.FindByName<global::CyvaZa.Services.CustomEntry>("SixthPinCodeEntry");
		}
	}
}
