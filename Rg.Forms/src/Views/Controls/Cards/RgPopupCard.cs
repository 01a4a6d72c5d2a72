/*
 * Frame that centers itself both ways, with 20-unit padding and margins of 20 horizontally and 60
 * vertically.
 */
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Cards
{
    public class RgPopupCard : Frame
    {
        public RgPopupCard()
        {
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;
            Padding = new Thickness(20f, 20f, 20f, 20f);
            Margin = new Thickness(20f, 60f, 20f, 60f);
        }
    }
}
