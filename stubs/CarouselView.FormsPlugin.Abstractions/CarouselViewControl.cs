// Stand-in for CarouselView.FormsPlugin (not served by NuGet): a carousel that shows the item at Position.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = (CarouselViewControl)bindable;
                if (oldValue is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= view.OnItemsChanged;
                if (newValue is INotifyCollectionChanged newItems) newItems.CollectionChanged += view.OnItemsChanged;
                view.ShowPosition();
            });

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl),
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).ShowPosition());

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).ShowPosition());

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

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        /// <summary>
        /// ShowIndicators and CurrentPageIndicatorTintColor are only stored in this stub and no
        /// indicator is drawn, while the plugin draws page indicators when ShowIndicators is true.
        /// </summary>
        public bool ShowIndicators { get; set; }
        public bool IsSwipeEnabled { get; set; } = true;
        public Color CurrentPageIndicatorTintColor { get; set; }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowPosition();

        /// <summary>
        /// Unlike the plugin, which pages between views of all items, this stub builds only the
        /// current item's view and sets it as Content.
        /// </summary>
        void ShowPosition()
        {
            var items = ItemsSource?.Cast<object>().ToList();
            var item = Position >= 0 && Position < items?.Count ? items[Position] : null;
            var view = item == null ? null : ItemTemplate?.CreateContent() as View ?? item as View;
            if (view != null && !Equals(view, item)) view.BindingContext = item;
            Content = view;
        }
    }
}
