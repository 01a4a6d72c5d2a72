/*
 * Draws a white LIVE label on the AcentColor theme background. The label's font size follows the
 * badge's own Size property.
 */
using Xamarin.Forms;

namespace Valtevel.Views.Controls.Badges
{
    /// <summary>
    /// Marks a programme on air; Size is the font size of its text.
    /// </summary>
    public class LiveBadge : ContentView
    {
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(double), typeof(LiveBadge), 10d);

        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public LiveBadge()
        {
            var label = new Label
            {
                Text = "LIVE",
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // source: this binds to the badge itself, not to its BindingContext. Size therefore
            // applies whatever the badge is bound to, and is 10 by default.
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(Size), source: this));

            // A dynamic resource, so the background follows later changes to AcentColor in the app
            // resources.
            SetDynamicResource(BackgroundColorProperty, "AcentColor");
            Content = label;
        }
    }
}
