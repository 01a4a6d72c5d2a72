using Xamarin.Forms;

namespace Valtevel.Views.Controls.Badges
{
    /// <summary>
    /// Marks a past programme that can be watched from the archive.
    /// </summary>
    public class ArchiveBadge : ContentView
    {
        public ArchiveBadge()
        {
            var label = new Label
            {
                Text = "ARCHIVE",
                FontSize = 10,
                VerticalTextAlignment = TextAlignment.Center
            };
            label.SetDynamicResource(Label.TextColorProperty, "AcentBlueColor");

            Content = label;
        }
    }
}
