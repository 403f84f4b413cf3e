/*
 * A frame that wraps a text entry between a leading and a trailing icon, passing text, font,
 * keyboard, password and return settings straight through to the inner entry. The trailing icon
 * starts hidden and is shown only while the entry holds text, which the text-changed handler keeps
 * up to date. Tapping either icon moves focus to the entry, and the trailing tap first raises
 * TrailingIconClicked.
 */
using System;

namespace CyvaZa.UserControls
{
    public partial class IconEntry : Xamarin.Forms.Frame
    {
        public event EventHandler TrailingIconClicked;
        public System.Windows.Input.ICommand ReturnCommand
        {
            get => Entry.ReturnCommand;
            set => Entry.ReturnCommand = value;
        }
        public string Text
        {
            get => Entry.Text;
            set => Entry.Text = value;
        }

        public string Placeholder 
        {
            get => Entry.Placeholder;
            set => Entry.Placeholder = value;
        }

        public Xamarin.Forms.FontAttributes FontAttributes
        { 
            get => Entry.FontAttributes;
            set => Entry.FontAttributes = value;
        }
        public string FontFamily
        { 
            get => Entry.FontFamily;
            set => Entry.FontFamily = value;
        }
        public double FontSize
        { 
            get => Entry.FontSize;
            set => Entry.FontSize = value;
        }

        public Xamarin.Forms.ImageSource LeadingIconSource
        {
            get => LeadingIcon.Source;
            set => LeadingIcon.Source = value;
        }
        public Xamarin.Forms.ImageSource TrailingIconSource 
        {
            get => TrailingIcon.Source;
            set => TrailingIcon.Source = value;
        }

        public bool IsPassword
        {
            get => Entry.IsPassword;
            set => Entry.IsPassword = value;
        }
        /// <summary>
        /// Hides the frame's HeightRequest so that setting it also sizes the inner entry. A set
        /// made through a Frame-typed reference skips this and leaves the entry unchanged.
        /// </summary>
        public new double HeightRequest
        {
            get => base.HeightRequest;
            set 
            {
                Entry.HeightRequest = value;
                base.HeightRequest = value;
            } 
        }
        /// <summary>
        /// One value sets both height and width, so the icon stays square; the getter reports only
        /// the height.
        /// </summary>
        public double LeadingIconSizeRequest
        {
            get => LeadingIcon.HeightRequest;
            set
            {
                LeadingIcon.HeightRequest = value;
                LeadingIcon.WidthRequest = value;
            }
        }
        bool _isEnabled;
        /// <summary>
        /// The getter returns only the last value set here, which is false until a set happens. The
        /// frame's own IsEnabled is left unchanged.
        /// </summary>
        public new bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                Entry.IsEnabled = _isEnabled;
                LeadingIcon.IsEnabled = _isEnabled;
                TrailingIcon.IsEnabled = _isEnabled;
            }
        }
        public double TrailingIconSizeRequest
        {
            get => TrailingIcon.HeightRequest;
            set
            {
                TrailingIcon.HeightRequest = value;
                TrailingIcon.WidthRequest = value;
            }
        }

        public Xamarin.Forms.Keyboard Keyboard 
        {
            get => Entry.Keyboard;
            set => Entry.Keyboard = value; 
        }

        public Xamarin.Forms.ReturnType ReturnType 
        {
            get => Entry.ReturnType;
            set => Entry.ReturnType = value; 
        }
        
        public IconEntry()
        {
            InitializeComponent();
            Padding = 0;
            // Stays hidden until the entry has text, because only OnTextChanged shows it.
            TrailingIcon.IsVisible = false;
        }
        void OnLeadingIconTapped(object sender, EventArgs e) => Entry.Focus();
        void OnTrailingIconTapped(object sender, EventArgs args)
        {
            // Passes the icon as sender rather than this control.
            TrailingIconClicked?.Invoke(TrailingIcon, args);
            Entry.Focus();
        }
        public new void Focus() => Entry.Focus();
        /// <summary>
        /// Null or empty text hides the icon, so deleting the last character hides it again.
        /// </summary>
        void OnTextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e) =>
            TrailingIcon.IsVisible = !String.IsNullOrEmpty(Entry.Text);
    }
}
