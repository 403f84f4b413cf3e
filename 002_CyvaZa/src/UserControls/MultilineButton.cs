/*
 * Draws a button whose face is a centered, wrapping-capable Label inside a one-cell Grid, with a
 * transparent Button laid over it to catch taps. Each tap runs OnClicked, which executes Command
 * with a null parameter and then raises Clicked. Text, Command, FontAttributes, TextColor and
 * TextSize are bindable. Their change callbacks push the new value into the label, either directly
 * for Text or by assigning the CLR property, whose setter forwards it. Content lets callers swap
 * the label for any other view while keeping the tap overlay.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace CyvaZa.UserControls
{
	/// <summary>
	/// Child content given in XAML goes to the Content property below, so it replaces the default
	/// label rather than the whole grid.
	/// </summary>
	[ContentProperty("Content")]
	public class MultilineButton : ContentView
	{
		private readonly Grid _contentGrid;
		private readonly ContentView _contentContainer;
		private readonly Label _textContainer;

		public event EventHandler Clicked;

		public static BindableProperty TextProperty = BindableProperty.Create(
				nameof(Text),
				typeof(string),
				typeof(MultilineButton),
				default(string),
				BindingMode.TwoWay,
				propertyChanged: TextValueChanged);

		/// <summary>
		/// The setter is only used by code; bindings and the Text callback go through SetValue, and
		/// the callback is what updates the label.
		/// </summary>
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set
			{
				SetValue(TextProperty, value);
				OnPropertyChanged(nameof(Text));
			}
		}

		public static BindableProperty CommandProperty = BindableProperty.Create(
				nameof(Command),
				typeof(ICommand),
				typeof(MultilineButton),
				default(ICommand),
				BindingMode.TwoWay,
				propertyChanged: CommandValueChanged);

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set
			{
				SetValue(CommandProperty, value);
				OnPropertyChanged(nameof(Command));
			}
		}

		public static BindableProperty FontAttributesProperty = BindableProperty.Create(
				nameof(FontAttributes),
				typeof(FontAttributes),
				typeof(MultilineButton),
				null,
				BindingMode.TwoWay,
				propertyChanged: FontAttributesValueChanged);

		public FontAttributes FontAttributes
		{
			get { return (FontAttributes)GetValue(FontAttributesProperty); }
			set
			{
				SetValue(FontAttributesProperty, value);
				OnPropertyChanged(nameof(FontAttributes));

				// Bindings reach this line through FontAttributesValueChanged re-entering the
				// setter; the repeated SetValue with an equal value does not fire the callback
				// again, so there is no loop.
				_textContainer.FontAttributes = value;
			}
		}

		public static BindableProperty TextColorProperty = BindableProperty.Create(
				nameof(TextColor),
				typeof(Color),
				typeof(MultilineButton),
				null,
				BindingMode.TwoWay,
				propertyChanged: TextColorValueChanged);

		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set
			{
				SetValue(TextColorProperty, value);
				OnPropertyChanged(nameof(TextColor));

				_textContainer.TextColor = value;
			}
		}

		public static BindableProperty TextSizeProperty = BindableProperty.Create(
				nameof(TextSize),
				typeof(double),
				typeof(MultilineButton),
				null,
				BindingMode.TwoWay,
				propertyChanged: TextSizeValueChanged);

		public double TextSize
		{
			get { return (double)GetValue(TextSizeProperty); }
			set
			{
				SetValue(TextSizeProperty, value);
				OnPropertyChanged(nameof(TextSize));

				_textContainer.FontSize = value;
			}
		}

		/// <summary>
		/// Hides ContentView.Content: the real content stays the grid, and this property reads and
		/// writes only the inner container, so the tap overlay is never replaced.
		/// </summary>
		public new View Content
		{
			get
			{
				return _contentContainer.Content;
			}
			set
			{
				// Rejects the grid's own children, the inner container and the overlay button, so
				// neither can be nested inside the container.
				if (_contentGrid.Children.Contains(value))
				{
					return;
				}

				_contentContainer.Content = value;
			}
		}

		#region Static Methods

		private static void TextValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((MultilineButton)bindable)._textContainer.Text = (string)newValue;
		}

		/// <summary>
		/// Re-assigning through the CLR setter stores the same value again and raises
		/// PropertyChanged; nothing else is updated for Command.
		/// </summary>
		private static void CommandValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((MultilineButton)bindable).Command = (ICommand)newValue;
		}

		private static void FontAttributesValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((MultilineButton)bindable).FontAttributes = (FontAttributes)newValue;
		}

		private static void TextColorValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((MultilineButton)bindable).TextColor = (Color)newValue;
		}

		private static void TextSizeValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((MultilineButton)bindable).TextSize = (double)newValue;
		}
		#endregion

		#region ctor
		public MultilineButton()
		{
			_contentGrid = new Grid()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent
			};
			_contentGrid.ColumnDefinitions.Add(new ColumnDefinition()
			{
				Width = new GridLength(1, GridUnitType.Star)
			});
			_contentGrid.RowDefinitions.Add(new RowDefinition()
			{
				Height = new GridLength(1, GridUnitType.Star)
			});

			_contentContainer = new ContentView()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent
			};

			_textContainer = new Label()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				Padding = new Thickness(5.0)
			};

			// The label is the default content, so Text shows until Content is replaced; after
			// that, Text no longer appears anywhere.
			_contentContainer.Content = _textContainer;

			_contentGrid.Children.Add(_contentContainer);

			var button = new Button()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent
			};
			button.Clicked += (sender, e) => { OnClicked(); };
			// Added after the container in the same cell, the button is drawn on top and receives
			// taps, while its transparent background lets the content show through.
			_contentGrid.Children.Add(button);

			base.Content = _contentGrid;
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// Runs the command first, then the event; CanExecute is not consulted before Execute.
		/// </summary>
		public void OnClicked()
		{
			Command?.Execute(null);
			Clicked?.Invoke(this, new EventArgs());
		}
		#endregion
	}
}
