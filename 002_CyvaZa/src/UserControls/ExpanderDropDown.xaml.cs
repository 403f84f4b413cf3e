/*
 * A collapsible drop-down: tapping the header expands or collapses a list with an animation, and
 * the list has one row for each element of ItemsSource. When a row is picked, OnItemPicked is
 * raised, the list collapses and the item becomes SelectedItem. Setting SelectedItem recolours
 * every row and the header. _selectedItem and the colour fields are read by UpdateItemsState and
 * UpdateHeaderColor, and each colour setter calls one of these two methods again so the change
 * shows at once.
 */
using FFImageLoading.Svg.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpanderDropDown : ContentView
    {
        #region Constant Variables
        /// <summary>
        /// Length of both list animations, in milliseconds.
        /// </summary>
        private const uint AnimationLength = 150;
        /// <summary>
        /// Height of one row, used to compute the expanded list height.
        /// </summary>
        private const double ItemHeight = 45;
        private const double ArrowHeight = 14;
        #endregion

        #region Dependency Properties
        /// <summary>
        /// A new source is handled by OnItemsSourceChanged, which rebuilds the rows.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable<object>), typeof(ExpanderDropDown), null, BindingMode.TwoWay,
            null, OnItemsSourceChanged);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem),
            typeof(object), typeof(ExpanderDropDown), null, BindingMode.TwoWay,
            null, (bindable, oldValue, newValue) => ((ExpanderDropDown)bindable).SelectedItem = newValue);

        #endregion

        #region Private Variables
        private object _selectedItem;
        private string _placeholder = string.Empty;
        private Color _placeholderColor;
        private Color _textColor;
        private Color _selectedItemColor;
        private Color _defaultItemColor;
        private Color _selectedItemBackgroundColor;
        private Color _defaultItemBackgroundColor;
        /// <summary>
        /// Once true, a new selection no longer changes the header text or colour.
        /// </summary>
        private bool _isConstTitleSet;
        #endregion

        #region Properties
        private bool _expanded;
        /// <summary>
        /// Every assignment starts an animation, even when the value does not change.
        /// </summary>
        private bool Expanded
        {
            get => _expanded;
            set
            {
                _expanded = value;
                Animate(_expanded);
            }
        }

        

        public IEnumerable<object> ItemsSource
        {
            get => (IEnumerable<object>)GetValue(ItemsSourceProperty);
            set
            {
                // The chevron is shown only when the new source has at least one element; Any()
                // enumerates the source once to check this.
                ChevronImage.IsVisible = value != null && value.Any();
                SetValue(ItemsSourceProperty, value);
            }
        }

        public object SelectedItem
        {
            // The getter reads the field. SetValue keeps the bindable property in step, and a
            // change of the bindable property, such as through a binding, comes back here.
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                SetValue(SelectedItemProperty, value);
                UpdateItemsState();
                if (_isConstTitleSet) return;
                UpdateHeaderColor();
            }
        }

        /// <summary>
        /// Giving an icon widens its column to 50.
        /// </summary>
        public ImageSource LeadingIconSource
        {
            get => LeadingIcon.Source;
            set
            {
                LeadingIcon.Source = value;
                LeadingIconColumn.Width = 50;
            }
        }

        /// <summary>
        /// The getter returns whatever the header shows, which can be the selected item's text
        /// rather than the placeholder.
        /// </summary>
        public string Placeholder
        {
            get => HeaderTitleLabel.Text;
            set
            {
                _placeholder = value;

                if (SelectedItem != null) return;
                HeaderTitleLabel.Text = _placeholder;
            }
        }

        /// <summary>
        /// The getter returns empty until a value is set; after that it returns the header text.
        /// </summary>
        public string ConstTitleText
        {
            get
            {
                if (!_isConstTitleSet) return string.Empty;
                return HeaderTitleLabel.Text;
            }
            set
            {
                // Placeholder is set before the flag, so if an item is already selected, the
                // header keeps that item's text.
                Placeholder = value;
                _isConstTitleSet = true;
            }
        }

        public Color PlaceholderColor
        {
            get => _placeholderColor;
            set
            {
                _placeholderColor = value;
                UpdateHeaderColor();
            }
        }

        public Color TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                UpdateHeaderColor();
            }
        }

        public Color SelectedItemColor
        {
            get => _selectedItemColor;
            set { 
                _selectedItemColor = value;
                UpdateItemsState();
            }
        }

        public Color SelectedItemBackgroundColor
        {
            get => _selectedItemBackgroundColor;
            set
            {
                _selectedItemBackgroundColor = value;
                UpdateItemsState();
            }
        }

        public Color DefaultItemColor
        {
            get => _defaultItemColor; 
            set { 
                
                _defaultItemColor = value;
                 UpdateItemsState();
            }
        }
        
        public Color DefaultItemBackgroundColor
        {
            get => _defaultItemBackgroundColor;
            set
            {
                _defaultItemBackgroundColor = value;
                UpdateItemsState();
            }
        }
        #endregion

        #region Events
        public event EventHandler<object> OnItemPicked;
        #endregion

        #region Constructor
        public ExpanderDropDown()
        {
            InitializeComponent();
            // Animate(false) does not read ItemsSource here, so a null source is fine; the list
            // starts at zero height and opacity.
            Expanded = false;
            _textColor = Color.Black;
            _placeholderColor = HeaderTitleLabel.TextColor;
            // The blue comes from the application resource "TBBlue" if it exists, and from a hex
            // value otherwise.
            var blueColor = Application.Current.Resources.TryGetValue("TBBlue", out var blueColorObject)
                ? (Color)blueColorObject
                : Color.FromHex("41c7ff");
            _selectedItemColor = Color.White;
            _selectedItemBackgroundColor = blueColor;
            _defaultItemColor = blueColor;
            _defaultItemBackgroundColor = Color.White;
        }
        #endregion

        #region Event Methods
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is ExpanderDropDown dropDown)) return;
            dropDown.RefreshItems();
        }

        /// <summary>
        /// OnItemPicked is raised before SelectedItem changes, so its handlers still see the
        /// previous selection.
        /// </summary>
        private void OnSelected(object sender, object item)
        {
            if (!(sender is View)) return;
            OnItemPicked?.Invoke(this, item);

            Expanded = false;
            SelectedItem = item;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The old rows are unhooked before they are cleared, so removed rows cannot call
        /// OnSelected any more. A null source leaves the list empty.
        /// </summary>
        private void RefreshItems()
        {
            var iconExists = LeadingIconSource != null;

            foreach (var child in ExpandedList.Children)
            {
                if (child is ExpanderDropDownItem item)
                {
                    item.OnItemClicked -= OnSelected;
                }
            }
            ExpandedList.Children.Clear();

            foreach (var item in ItemsSource ?? Enumerable.Empty<object>())
            {
                var expanderDropDownItem = new ExpanderDropDownItem(item, iconExists);
                expanderDropDownItem.OnItemClicked += OnSelected;
                ExpandedList.Children.Add(expanderDropDownItem);
            }
            // Rows are created with no colours, so the current selection and colours are applied
            // right after they are built.
            UpdateItemsState();
        }

        /// <summary>
        /// Each row is given the current selection and all four colours and decides how it looks
        /// itself.
        /// </summary>
        private void UpdateItemsState()
        {
            foreach (var child in ExpandedList.Children)
            {
                if (!(child is ExpanderDropDownItem item)) continue;
                item.UpdateState(_selectedItem,
                    SelectedItemColor,
                    SelectedItemBackgroundColor,
                    DefaultItemColor,
                    DefaultItemBackgroundColor);
            }

            // Update SVG color
            if (!(ExpandedList.Children.FirstOrDefault() is ExpanderDropDownItem firstItem))
                return;

            // If the first row is selected, the default background's hex in the arrow SVG is
            // replaced by the selected background's hex; otherwise the two swap roles. With no
            // rows the method returns early and the old map stays.
            var colorHex = (firstItem.IsSelected
                ? DefaultItemBackgroundColor
                : SelectedItemBackgroundColor).ToHex();

            var replaceColorHex = (firstItem.IsSelected
                ? SelectedItemBackgroundColor
                : DefaultItemBackgroundColor).ToHex();

            // ToHex starts with '#', and Remove(0, 1) strips it, so white, for example, is mapped
            // as "FFFFFFFF".
            var replaceColorMap = new Dictionary<string, string>
            {
                {colorHex.Remove(0, 1), replaceColorHex.Remove(0, 1)}
            };
            Arrow.ReplaceStringMap = replaceColorMap;
        }

        private void Animate(bool expanded)
        {
            // Example: three items give 3 × 45 + 14 = 149. ItemsSource is counted only when
            // expanding, and OnHeaderTapped expands only for a non-empty source.
            var listHeight = expanded ? ItemsSource.Count() * ItemHeight + ArrowHeight : 0;
            var listOpacity = expanded ? 1 : 0;

            // Both animations start from the current values, so reversing halfway continues from
            // where the list is rather than jumping.
            var expandedListViewOpacityAnimation = new Animation(val =>
            {
                ExpandedLayout.Opacity = val;
                
            }, ExpandedLayout.Opacity, listOpacity);

            var expandedListViewScaleAnimation = new Animation(val =>
            {
                ExpandedLayout.HeightRequest = val;
            }, ExpandedLayout.HeightRequest, listHeight);

            // Each animation is committed under a fixed name on this view, so a new commit under
            // the same name replaces the running one.
            expandedListViewScaleAnimation.Commit(this,"ListScaleAnimation",length:AnimationLength, easing:Easing.SinOut);
            expandedListViewOpacityAnimation.Commit(this,"ListOpacityAnimation", length:AnimationLength, easing:Easing.SinOut);

            // Expanded shows ChevronDown and collapsed shows ChevronUp.
            var imageSourceString = expanded ? "ChevronDown.svg" : "ChevronUp.svg"; 
            ChevronImage.Source = SvgImageSource.FromFile(imageSourceString);
        }

        private void OnHeaderTapped(object sender, EventArgs e)
        {
            // With no items the header tap does nothing.
            if (ItemsSource == null || !ItemsSource.Any()) return;
            Expanded = !Expanded;
        }

        /// <summary>
        /// With no selection, the placeholder is shown in PlaceholderColor; otherwise the item's
        /// ToString() is shown in TextColor.
        /// </summary>
        private void UpdateHeaderColor()
        {
            if (_selectedItem == null)
            {
                HeaderTitleLabel.Text = _placeholder;
                HeaderTitleLabel.TextColor = PlaceholderColor;
                return;
            }

            HeaderTitleLabel.Text =_selectedItem.ToString();
            HeaderTitleLabel.TextColor = TextColor;
        }
        #endregion
    }
}
