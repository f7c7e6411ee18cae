/*
 * Builds the data templates for the visit page's list: a task header row and a blank placeholder
 * label. The header's bindings mostly use the page itself as their source and read its
 * BindingContext. Because of that, visibility, label text and button text follow the page's view
 * model. The button's command is the exception and resolves through the header's own binding
 * context.
 */
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Galteren.Utility;
using Galteren.Utility.CustomControls;

namespace Galteren
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisitPage : InactivitySensitiveContentPage
    {
        private DataTemplate CreateTasksHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Hides the whole header unless UnskilledVisitAndVisitHasTasks is true on the
                // page's binding context, whatever context the list gives the header.
                grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.UnskilledVisitAndVisitHasTasks", source: this));
                // Star widths split the row 60:40, so on a 300-unit width the label gets 180 and
                // the button 120.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });

                var taskLabel = new Label();
                Grid.SetColumn(taskLabel, 0);
                taskLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.TaskText", source: this));
                taskLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                taskLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                taskLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                grid.Children.Add(taskLabel);

                var doneButton = new Button();
                Grid.SetColumn(doneButton, 1);
                doneButton.VerticalOptions = LayoutOptions.CenterAndExpand;
                doneButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                doneButton.Margin = new Thickness(0, 0, 1, 0);
                doneButton.SetBinding(Button.TextProperty, new Binding("BindingContext.DoneLabel", source: this));
                // The button shows only when CarePlanEnabled is true, independent of the grid's
                // own visibility rule.
                doneButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.CarePlanEnabled", source: this));
                // With no source, ReasonsCommand resolves against the header view's own binding
                // context rather than the page's.
                doneButton.SetBinding(Button.CommandProperty, new Binding("ReasonsCommand"));
                grid.Children.Add(doneButton);

                return grid;
            });
        }

        private DataTemplate CreatePlaceholderTemplate()
        {
            return new DataTemplate(() =>
            {
                // The label has empty text and shows nothing.
                var label = new Label
                {
                    Text = "",
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                return label;
            });
        }
    }
}
