/*
 * A list cell for a purchasable product, showing three labels stacked vertically. The labels bind
 * to Name, Credits and Currency on the cell's binding context. The cell also holds product fields,
 * each exposed as a property that raises a change notification.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace CyvaZa.entity.Payment
{
    public class ProductCell : ViewCell, INotifyPropertyChanged
    {
        public string currency;

        public string name;

        public string price;

        public int prodId;

        public int qty;

        public ProductCell()
        {
            Label label1 = new Label();
            Label label2 = new Label();
            Label label3 = new Label();
            StackLayout stackLayout = new StackLayout();

            // The binding paths resolve against the BindingContext of the labels, which they
            // inherit from the cell.
            label1.SetBinding(Label.TextProperty, new Binding("Name"));
            label2.SetBinding(Label.TextProperty, new Binding("Credits"));
            label3.SetBinding(Label.TextProperty, new Binding("Currency"));

            stackLayout.Children.Add(label1);
            stackLayout.Children.Add(label2);
            stackLayout.Children.Add(label3);
            View = stackLayout;
        }

        public string Name
        {
            get => name;

            set
            {
                // Setting the current value again does nothing. Setting null leaves the old value
                // in place but still raises "Name". The Price and Currency setters follow the same
                // rule.
                if (name == value)
                    return;

                if (value != null)
                    name = value;

                NotifyPropertyChanged("Name");
            }
        }

        public string Price
        {
            get => price;

            set
            {
                if (price == value)
                    return;

                if (value != null)
                    price = value;

                NotifyPropertyChanged("Price");
            }
        }

        public string Currency
        {
            get => currency;

            set
            {
                if (currency == value)
                    return;

                if (value != null)
                    currency = value;

                NotifyPropertyChanged("Currency");
            }
        }

        public int ProdId
        {
            get => prodId;

            set
            {
                if (prodId == value)
                    return;

                // The integer setters store any new value and notify. They return early only when
                // the value is unchanged.
                prodId = value;
                NotifyPropertyChanged("ProdId");
            }
        }

        public int Qty
        {
            get => qty;

            set
            {
                if (qty == value)
                    return;

                qty = value;
                NotifyPropertyChanged("Qty");
            }
        }

        /// <summary>
        /// This event is raised only by NotifyPropertyChanged. The bindable property notifications
        /// of the base class use their own event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
