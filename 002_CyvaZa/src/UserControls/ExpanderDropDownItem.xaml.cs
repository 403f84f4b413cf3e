/*
 * A drop-down row view that shows an item's text, raises OnItemClicked with that item when tapped,
 * and recolors itself whenever the owner calls UpdateState with the current selection.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.UserControls;

public partial class ExpanderDropDownItem : ContentView
{
    public bool IsSelected { get; private set; }
    private const double MarginLeftValue = 50;
    private const double MarginLeftValueDefault = 20;
    private readonly object _item;
    public event EventHandler<object> OnItemClicked;

    public ExpanderDropDownItem(object item, bool isLeadingIconSet)
    {
        InitializeComponent();
        _item = item;
        // Indents the title 50 units when a leading icon is shown, otherwise 20.
        MarginLeft.Width = isLeadingIconSet ? MarginLeftValue : MarginLeftValueDefault;
        TitleLabel.Text = _item.ToString();
    }

    private void OnSelected(object sender, EventArgs b)
    {
        if (sender is not View)
        {
            return;
        }

        // Handlers receive the stored item rather than the tapped view.
        OnItemClicked?.Invoke(this, _item);
    }

    public void UpdateState(object selectedItem,
        Color selectedTextColor, Color selectedBackgroundColor,
        Color defaultTextColor, Color defaultBackgroundColor)
    {
        // Matching uses Equals, so an equal but distinct object counts as selected.
        if (_item.Equals(selectedItem))
        {
            BackgroundColor = selectedBackgroundColor;
            TitleLabel.TextColor = selectedTextColor;
            IsSelected = true;
        }
        else
        {
            BackgroundColor = defaultBackgroundColor;
            TitleLabel.TextColor = defaultTextColor;
            IsSelected = false;
        }
    }
}
