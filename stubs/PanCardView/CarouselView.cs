// Stand-in for PanCardView (CardsView, not served by NuGet): a carousel that shows the item at SelectedIndex.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using PanCardView.Extensions;
using Xamarin.Forms;

namespace PanCardView
{
    public class CarouselView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = (CarouselView)bindable;
                if (oldValue is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= view.OnItemsChanged;
                if (newValue is INotifyCollectionChanged newItems) newItems.CollectionChanged += view.OnItemsChanged;
                view.ShowSelected();
            });

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView),
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselView)bindable).ShowSelected());

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CarouselView), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselView)bindable).ShowSelected());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// Stored only: nothing here reads them, while PanCardView uses them for looping, view
        /// reuse and panning; this stub has no swiping at all.
        /// </summary>
        public bool IsCyclical { get; set; }
        public bool IsViewReusingEnabled { get; set; }
        public bool IsPanInteractionEnabled { get; set; }
        public double SwipeThresholdDistance { get; set; }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowSelected();

        void ShowSelected()
        {
            var items = ItemsSource?.Cast<object>().ToList();
            if (SelectedIndex < 0 && items?.Count > 0)
            {
                SelectedIndex = 0;
                return;
            }
            var item = SelectedIndex >= 0 && SelectedIndex < items?.Count ? items[SelectedIndex] : null;
            var view = item == null ? null : ItemTemplate?.SelectTemplate(item)?.CreateView() ?? item as View;
            if (view != null && !Equals(view, item)) view.BindingContext = item;
            Content = view;
        }
    }
}

namespace PanCardView.Extensions
{
    public static class CardViewExtensions
    {
        public static DataTemplate SelectTemplate(this DataTemplate template, object item) =>
            template is DataTemplateSelector selector ? selector.SelectTemplate(item, null) : template;

        public static View CreateView(this DataTemplate template)
        {
            var content = template.CreateContent();
            return content as View ?? (content as ViewCell)?.View;
        }

        public static int FindIndex(this IEnumerable collection, object item)
        {
            var index = 0;
            foreach (var value in collection)
            {
                if (Equals(value, item)) return index;
                index++;
            }
            return -1;
        }
    }
}

namespace PanCardView.Behaviors
{
    public class ProtectedControlBehavior : Behavior<View>
    {
    }
}
