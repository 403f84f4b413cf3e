/*
 * Routes an item list and a template to this FlexLayout through BindableLayout, which creates one
 * child view per item and keeps the children in step with the source. The two bindable properties
 * exist only to forward each new value, and the constructor turns wrapping on.
 */
using System.Collections;
using Xamarin.Forms;

namespace CyvaZa.UserControls
{
    /// <summary>
    /// Lays out one ItemTemplate view per item of ItemsSource in rows that wrap to the next line.
    /// </summary>
    public class WrappedListView : FlexLayout
    {
        /// <summary>
        /// Forwarding runs only on change, so the null default never reaches BindableLayout until a
        /// value is set.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable), typeof(WrappedListView), null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate),
            typeof(DataTemplate), typeof(WrappedListView), null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(b, (DataTemplate)n));

        public WrappedListView()
        {
            Wrap = FlexWrap.Wrap;
        }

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
    }
}
