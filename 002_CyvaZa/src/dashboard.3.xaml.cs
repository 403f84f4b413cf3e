using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.Views.Base;
namespace CyvaZa
{
    public partial class dashboard : TabPageBase
    {
        private sealed partial class bt
        {
            /// <summary>
            /// Builds one goal row: edit button, goal text, delete button in columns 0, 1 and 2.
            /// Bindings resolve against the row's binding context, so that context must expose
            /// Goal_ID, Goal_Text and IsEditVisible.
            /// </summary>
            internal object LoadDataTemplate ()
            {
			Grid goalGrid = new Grid { };
			goalGrid.SetValue (Element.AutomationIdProperty, "Goal");
			goalGrid.Padding = new OnIdiom<Thickness> {
			Tablet = new Thickness (0, 16),
			Phone = new Thickness (0, 8)};
			// The two Auto columns take the buttons' 44-unit width, and the middle column gets all
			// remaining space for the text.
			goalGrid.ColumnDefinitions.Add (new ColumnDefinition {
			Width=(GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("Auto")});
			// With the buttons hidden, the Auto columns collapse to zero and the label takes the
			// full row width.
			goalGrid.ColumnDefinitions.Add (new ColumnDefinition ());
			goalGrid.ColumnDefinitions.Add (new ColumnDefinition {
			Width=(GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("Auto")});
			Button editButton = new Button { };
			editButton.SetValue (Grid.ColumnProperty, 0);
			editButton.SetValue (Element.AutomationIdProperty, "GoalEditButton");
			editButton.SetValue (VisualElement.BackgroundColorProperty, Color.Transparent);
			editButton.SetValue (VisualElement.WidthRequestProperty, 44d);
			editButton.Clicked+= new EventHandler(root.OnEditGoalButtonClicked);
			// The page handler receives the goal id through CommandParameter, so both buttons bind
			// the same Goal_ID.
			editButton.SetBinding (Button.CommandParameterProperty, new Binding ("Goal_ID"));
			// The icon glyph only renders if this font resolves; the pencil text is a glyph in it.
			editButton.FontFamily = FindFontResource ("FAL");
			editButton.FontSize = (double)new FontSizeConverter ().ConvertFromInvariantString ("18");
			editButton.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsEditVisible"));
			editButton.SetValue (Button.TextProperty, UserControls.Icon.Pencil);
			editButton.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
			goalGrid.Children.Add (editButton);
			Label goalLabel = new Label { };
			goalLabel.SetValue (Grid.ColumnProperty, 1);
			goalLabel.SetValue (Element.AutomationIdProperty, "GoalLabel");
			goalLabel.SetValue (View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
			goalLabel.SetBinding (Label.TextProperty, new Binding ("Goal_Text"));
			goalLabel.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
			goalGrid.Children.Add (goalLabel);
			Button deleteButton = new Button { };
			deleteButton.SetValue (Grid.ColumnProperty, 2);
			deleteButton.SetValue (Element.AutomationIdProperty, "GoalDeleteButton");
			deleteButton.SetValue (VisualElement.BackgroundColorProperty, Color.Transparent);
			deleteButton.SetValue (VisualElement.WidthRequestProperty, 44d);
			deleteButton.Clicked+= new EventHandler(root.OnDeleteGoalButtonClicked);
			deleteButton.SetBinding (Button.CommandParameterProperty, new Binding ("Goal_ID"));
			deleteButton.FontFamily = FindFontResource ("FAL");
			deleteButton.FontSize = (double)new FontSizeConverter ().ConvertFromInvariantString ("18");
			deleteButton.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsEditVisible"));
			deleteButton.SetValue (Button.TextProperty, UserControls.Icon.Trash);
			deleteButton.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
			goalGrid.Children.Add (deleteButton);
			return goalGrid;
            }

            /// <summary>
            /// Page resources win over application resources for the same key. If neither holds the
            /// key, the application lookup throws, and a non-string value fails the cast.
            /// </summary>
            private string FindFontResource (string key)
            {
			if (root.Resources.TryGetValue (key, out object value))
				return (string)value;
			return (string)Application.Current.Resources[key];
            }
        }

        public interface IAndroidMethods
		{
            void CloseApp();
        }
    }
}
