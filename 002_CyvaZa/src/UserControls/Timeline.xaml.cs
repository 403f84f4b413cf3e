/*
 * Shows a vertical timeline that builds a view from ItemTemplate for each object added to Items
 * and pairs it with a checkmark view from CheckmarkTemplate. Item views go into ItemsStack,
 * checkmarks into CheckmarksStack, and the dictionary links each pair. On every layout pass the
 * checkmarks are moved to line up with their items, and then the line is redrawn so it runs from
 * the first checkmark to the last item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.UserControls
{
    [ContentProperty(nameof(Content))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Timeline: ContentView
    {
        /// <summary>
        /// Keys are the item views in ItemsStack and values their checkmarks; LayoutChildren and
        /// RedrawLine look checkmarks up here.
        /// </summary>
        private readonly IDictionary<View, View> _itemCheckmarks;

        private Color _lineColor;

        private double _spacingBetweenLineAndItems;



        public ObservableCollection<object> Items { get; set; }

        public DataTemplate CheckmarkTemplate { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        public double SpacingBetweenLineAndItems
        {
            get => _spacingBetweenLineAndItems;
            set
            {
                _spacingBetweenLineAndItems = value;
                // Only the left side is set, so any other margin on ItemsStack is reset to zero.
                ItemsStack.Margin = new Thickness {Left = value};
            }
        }

        public Color LineColor
        {
            get => _lineColor;
            set
            {
                _lineColor = value;
                Line.Stroke = new SolidColorBrush(value);
            }
        }

        public Timeline()
        {
            InitializeComponent();

            _itemCheckmarks = new Dictionary<View, View>();

            Items = new ObservableCollection<object>();
            // Additions to this collection create views right away through AddItems.
            Items.CollectionChanged += ItemsOnCollectionChanged;
        }

        private void RedrawLine()
        {
            var first = ItemsStack.Children.FirstOrDefault();
            if (first != null)
            {
                var firstCheckmark = _itemCheckmarks[first];
                // Starts the line at the vertical centre of the first checkmark, rounded down:
                // TranslationY 20 and Height 10 give Y1 = 25.
                Line.Y1 = Math.Floor(firstCheckmark.TranslationY + firstCheckmark.Height / 2);
            }

            var last = ItemsStack.Children.LastOrDefault();
            if (last != null)
            {
                // Ends the line at the vertical centre of the last item view, not of its
                // checkmark.
                Line.Y2 = last.Y + last.Height / 2;
            }
        }

        private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void AddItems(IEnumerable newItems)
        {
            // Checked before the loop, so a missing item template adds no views for the batch.
            if (ItemTemplate == null) throw new InvalidOperationException("Item DataTemplate was null");

            foreach (var newItem in newItems)
            {
                var itemView = (View)ItemTemplate.CreateContent();
                // Each generated view binds to its own item object.
                itemView.BindingContext = newItem;
                ItemsStack.Children.Add(itemView);

                var checkmark = CreateCheckmark();
                CheckmarksStack.Children.Add(checkmark);

                _itemCheckmarks.Add(itemView, checkmark);
            }

            RedrawLine();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Base layout runs first so item Y and Height hold current values.
            base.LayoutChildren(x, y, width, height);

            foreach (var itemView in ItemsStack.Children)
            {
                if (_itemCheckmarks.ContainsKey(itemView))
                {
                    var checkmark = _itemCheckmarks[itemView];
                    // Centres the checkmark on its item, shifted 3 down: item Y 40, height 30 and
                    // checkmark height 12 give 3 + 40 + 15 − 6 = 52.
                    checkmark.TranslationY = 3 + itemView.Y + (itemView.Height / 2) - checkmark.Height / 2;
                }
            }

            RedrawLine();
        }

        private View CreateCheckmark()
        {
            if (CheckmarkTemplate == null) throw new InvalidOperationException("Checkmark DataTemplate was null");

            // Content that is not a View is rejected.
            if (!(CheckmarkTemplate.CreateContent() is View checkmarkView)) throw new InvalidOperationException("Checkmark DataTemplate was incorrect");

            return checkmarkView;
        }
    }
}
