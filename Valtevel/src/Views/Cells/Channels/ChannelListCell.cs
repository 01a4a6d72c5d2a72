/*
 * Builds a channel row of fixed height 50 entirely in code: a three-column grid holding the logo,
 * the name and a +/- mark. Every binding is a path resolved against the cell's BindingContext,
 * which is expected to be a ChannelListModel. The cell keeps no state of its own; the mark changes
 * only when the model raises a PropertyChanged for IsExpand.
 */
using Rg.Forms.Views.Controls.Cells;
using Xamarin.Forms;

namespace Valtevel.Views.Cells.Channels
{
    /// <summary>
    /// A channel row: logo, name and a mark telling whether its programmes are shown under it
    /// (the ChannelListModel's IsExpand).
    /// </summary>
    public class ChannelListCell : RgListCell
    {
        public ChannelListCell()
        {
            Height = 50;
            BackgroundColor = Color.Black;
            // Matches the normal background, so a tapped row shows no highlight colour.
            SelectedBackgroundColor = Color.Black;

            var logo = new Image
            {
                WidthRequest = 60,
                Margin = new Thickness(5),
                Aspect = Aspect.AspectFit
            };
            // A nested path that reads Logo of the model's Channel. A null Channel or Logo leaves
            // the image without a source.
            logo.SetBinding(Image.SourceProperty, "Channel.Logo");

            var name = new Label
            {
                FontSize = 14,
                TextColor = Color.White,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center
            };
            name.SetBinding(Label.TextProperty, "Channel.Name");
            Grid.SetColumn(name, 1);

            var expandMark = new Label
            {
                Text = "+",
                FontSize = 14,
                TextColor = Color.White,
                Margin = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.Center
            };
            // The mark shows + by default. While IsExpand is true this trigger sets it to -, and
            // when IsExpand turns false the trigger removes its setter and + comes back.
            var expandedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsExpand"),
                Value = true
            };
            expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "-" });
            expandMark.Triggers.Add(expandedTrigger);
            Grid.SetColumn(expandMark, 2);

            var grid = new Grid { ColumnSpacing = 5 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // Only the name column stretches, so a long name is cut with an ellipsis instead of
            // pushing the mark off the row.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(logo);
            grid.Children.Add(name);
            grid.Children.Add(expandMark);

            View = grid;
        }
    }
}
