/*
 * Shows a horizontally scrolling row of tab views built from ItemsSource, using ItemTemplate or
 * the items themselves when they are Views. Setting ItemsSource or ItemTemplate rebuilds the row.
 * Setting SelectedIndex dims every tab to 0.3, shows the chosen one at full opacity, raises
 * OnSelectedItemChanged and scrolls that tab to the start. Taps write the new index back to the
 * binding context by briefly switching the SelectedIndex binding to OneWayToSource. When
 * IsCoursesTabs is true, a messaging-center message resets the selection to the first tab.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using PanCardView.Behaviors;
using PanCardView.Extensions;
using CyvaZa.Views;
using Xamarin.Forms;

namespace CyvaZa.UserControls
{
	public class TitlesTabControl : AbsoluteLayout
	{
		private readonly ScrollView _scrollView;
		private readonly StackLayout _itemsStackLayout;
		
		/// <summary>
		/// The default is 0, and the callback only runs when the stored value actually changes.
		/// </summary>
		public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
			nameof(SelectedIndex), typeof(int), typeof(TitlesTabControl), 0,
			propertyChanged: (bindable, oldValue, newValue) =>
			{
				if (bindable is TitlesTabControl tabs)
				{
					tabs.OnSelectedIndexChanged();
				}
			});

		public int SelectedIndex
		{
			get => (int)GetValue(SelectedIndexProperty);
			set => SetValue(SelectedIndexProperty, value);
		}

		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
			nameof(ItemTemplate), typeof(DataTemplate), typeof(TitlesTabControl),
			propertyChanged: (bindable, oldValue, newValue) =>
			{
				if (bindable is TitlesTabControl tabs)
				{
					tabs.ResetItemsLayout();
				}
			});

		public DataTemplate ItemTemplate
		{
			get => GetValue(ItemTemplateProperty) as DataTemplate;
			set => SetValue(ItemTemplateProperty, value);
		}
		
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
			nameof(ItemsSource), typeof(IEnumerable), typeof(TitlesTabControl),
			propertyChanged: (bindable, oldValue, newValue) =>
			{
				if (bindable is TitlesTabControl tabs)
				{
					tabs.ResetItemsLayout();
				}
			});

		public IEnumerable ItemsSource
		{
			get => GetValue(ItemsSourceProperty) as IEnumerable;
			set => SetValue(ItemsSourceProperty, value);
		}
		
		/// <summary>
		/// Plain CLR property, read only in OnBindingContextChanged, so it must be set before the
		/// binding context arrives.
		/// </summary>
		public bool IsCoursesTabs { get; set; }

		/// <summary>
		/// The argument is the selected tab view, not the data item behind it.
		/// </summary>
		public event EventHandler<object> OnSelectedItemChanged;

		public TitlesTabControl()
		{
			_scrollView = new ScrollView()
			{
				Orientation = ScrollOrientation.Horizontal,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never
			};

			_itemsStackLayout = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Spacing = 20
			};
			
			_scrollView.Content = _itemsStackLayout;

			// Add base container
			Children.Add(_scrollView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

			// Set restore bindings
			this.SetBinding(ItemsSourceProperty, nameof(ItemsSource));
			// Both bindings take paths from the BindingContext with the default OneWay mode, so
			// values only flow from the context into the control.
			this.SetBinding(SelectedIndexProperty, nameof(SelectedIndex));

			Behaviors.Add(new ProtectedControlBehavior());
		}

		private void OnSelectedIndexChanged()
		{
			// An index out of range, including -1 or any index when the row is empty, leaves
			// opacities alone and raises nothing.
			if (SelectedIndex < 0 || SelectedIndex >= _itemsStackLayout.Children.Count)
			{
				return;
			}

			foreach (var item in _itemsStackLayout.Children)
			{
				item.Opacity = 0.3;
			}

			var selectedItem = _itemsStackLayout.Children[SelectedIndex];
			selectedItem.Opacity = 1;
			
			OnSelectedItemChanged?.Invoke(this, selectedItem);
			
			// The scroll is not awaited, so the method returns while the animation is still
			// running.
			_scrollView.ScrollToAsync(selectedItem, ScrollToPosition.Start, true);
		}

		private void ResetItemsLayout()
		{
			// Without a parent nothing is built; with IsCoursesTabs set, OnBindingContextChanged
			// calls this again later.
			if (Parent == null)
			{
				return;
			}

			try
			{
				// The try/finally pairs BatchBegin with BatchCommit even on the early returns
				// below.
				BatchBegin();

				_itemsStackLayout.Children.Clear();

				if (ItemsSource == null)
				{
					return;
				}

				foreach (var item in ItemsSource)
				{
					// SelectTemplate resolves a DataTemplateSelector per item, and CreateView
					// instantiates the chosen template.
					var itemTemplate = ItemTemplate?.SelectTemplate(item)?.CreateView();
					
					itemTemplate ??= item as View;
					
					if (itemTemplate == null)
					{
						// A null view ends the whole rebuild: later items are not added and the
						// selection refresh at the end is skipped.
						return;
					}

					// Set restore binding
					if (!Equals(itemTemplate, item))
					{
						// Only template-built views get the item as context; an item that is
						// itself a View keeps its own.
						itemTemplate.BindingContext = item;
					}

					// Clearing first keeps a rebuild from stacking a second tap recognizer on an
					// item view that is reused.
					itemTemplate.GestureRecognizers.Clear();
					itemTemplate.GestureRecognizers.Add(new TapGestureRecognizer
					{
						CommandParameter = item,
						Command = new Command(selectedItem =>
						{
							// OneWayToSource lets the new index flow into the context's
							// SelectedIndex. For example, tapping the third tab writes 2 there;
							// the OneWay binding is then restored.
							this.SetBinding(SelectedIndexProperty, nameof(SelectedIndex),
								mode: BindingMode.OneWayToSource);
							SelectedIndex = ItemsSource.FindIndex(selectedItem);
							this.SetBinding(SelectedIndexProperty, nameof(SelectedIndex));
						})
					});

					_itemsStackLayout.Children.Add(itemTemplate);
				}

				// Re-applies highlighting to the new views; with the default 0, the first tab is
				// highlighted.
				if (SelectedIndex != -1)
				{
					OnSelectedIndexChanged();
				}
			}
			finally
			{
				BatchCommit();
			}
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (!IsCoursesTabs)
			{
				return;
			}
			
			MessagingCenter.Subscribe<DashboardPage>(this, "ResetDashboardCourseSelectedItem",
				(sender) =>
				{
					// With no tabs there is nothing to scroll to or select.
					if (!_itemsStackLayout.Children.Any()) return;

					var position = _itemsStackLayout.Children[0];

					// The jump is not animated, so the first tab is shown immediately.
					_scrollView.ScrollToAsync(position, ScrollToPosition.Start, false);

					this.SetBinding(SelectedIndexProperty, nameof(SelectedIndex), mode: BindingMode.OneWayToSource);
					SelectedIndex = 0;
					this.SetBinding(SelectedIndexProperty, nameof(SelectedIndex));
				});

			ResetItemsLayout();
		}

		/// <summary>
		/// Empty; EditorBrowsableState.Never hides it from IDE completion lists.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Preserve()
		{
		}
	}
}
