/*
 * A list cell for a subscription product, showing the Name and Currency of its binding context in
 * a vertical stack with 16-point text. The cell also carries product data: description, price,
 * product id, quantity, next payment, feature lists and layout heights. Each value is exposed as a
 * property that raises a change notification. The public fields behind the properties can also be
 * written directly, which raises no notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace CyvaZa.entity.Payment
{
    public class SubProductCell : ViewCell, INotifyPropertyChanged
    {
        public string currency;

        public string description;

        /// <summary>
        /// Together with featureHeight, holds an integer height for laying out the description and
        /// feature parts.
        /// </summary>
        public int descriptionHeight;

        public List<string> featureExplanations;

        public int featureHeight;

        public List<string> features;

        public string name;

        public string nextpay;

        public string price;

        public int prodId;

        public int qty;

        public SubProductCell()
        {
            Label label1 = new Label();
            Label label2 = new Label();
            Label label3 = new Label();
            // Only label1 and label3 are added.
            StackLayout stackLayout = new StackLayout {
                Orientation = StackOrientation.Vertical };

            label1.SetBinding(Label.TextProperty, new Binding("Name"));
            label3.SetBinding(Label.TextProperty, new Binding("Currency"));

            // All three labels get the same size, including label2.
            label3.FontSize = 16;

            label2.FontSize = 16;

            label1.FontSize = 16;

            stackLayout.Children.Add(label1);
            stackLayout.Children.Add(label3);
            View = stackLayout;
        }

        public string Name
        {
            get => name;

            set
            {
                // Setting the same value again returns without an event. Setting null keeps the
                // previous value and still raises "Name". For example, with "Pro" stored, setting
                // null leaves "Pro" in place and notifies. Description, Price and Currency behave
                // the same way.
                if (name == value)
                    return;

                if (value != null)
                    name = value;

                NotifyPropertyChanged("Name");
            }
        }

        public string Description
        {
            get => description;

            set
            {
                if (description == value)
                    return;

                if (value != null)
                    description = value;

                NotifyPropertyChanged("Description");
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

                prodId = value;
                NotifyPropertyChanged("ProdId");
            }
        }

        public List<string> Features
        {
            get => features;

            set
            {
                // The comparison is by reference. Assigning the same List instance does nothing,
                // and adding items to that list raises no event. Setting null keeps the old list
                // but still notifies. FeatureExplanations works the same way.
                if (features == value)
                    return;

                if (value != null)
                    features = value;

                NotifyPropertyChanged("Features");
            }
        }

        public int FeatureHeight
        {
            get => featureHeight;

            set
            {
                // The height setters store any new value, including 0 or negative numbers, and
                // notify only when the value changes.
                if (featureHeight == value)
                    return;

                featureHeight = value;
                NotifyPropertyChanged("FeatureHeight");
            }
        }

        public int DescriptionHeight
        {
            get => descriptionHeight;

            set
            {
                if (descriptionHeight == value)
                    return;

                descriptionHeight = value;
                NotifyPropertyChanged("DescriptionHeight");
            }
        }

        public List<string> FeatureExplanations
        {
            get => featureExplanations;

            set
            {
                if (featureExplanations == value)
                    return;

                if (value != null)
                    featureExplanations = value;

                NotifyPropertyChanged("FeatureExplanations");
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

        public string NextPay
        {
            get => nextpay;

            set
            {
                // Unlike the other string setters, NextPay stores null when it is assigned.
                if (nextpay == value)
                    return;

                nextpay = value;
                NotifyPropertyChanged("NextPay");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event declared in this class, using the name passed in. The property setters
        /// pass their own property names as literal strings.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
