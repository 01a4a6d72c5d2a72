/*
 * Builds a tab button from a centred label and a 2-unit line along the bottom of a single grid
 * cell, and drives both from its own bindable properties. Text and FontSize feed the label.
 * TintColor colours the line, and IsSelected shows or hides it, so setting IsSelected alone marks
 * a tab as chosen. Taps are handled by the base RgGesturesButton.
 */
using Rg.Forms.Views.Controls.Gestures;
using Xamarin.Forms;

namespace Valtevel.Views.Controls.Buttons
{
    /// <summary>
    /// A tab button: its text, underlined with TintColor while IsSelected.
    /// </summary>
    public class LineTabButton : RgGesturesButton
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(LineTabButton));

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(LineTabButton), 14d);

        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(LineTabButton), Color.White);

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(LineTabButton), false);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public LineTabButton()
        {
            // The text colour is fixed at white; only the underline takes TintColor.
            var label = new Label
            {
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // These bindings use source: this, so they read the button's own properties rather
            // than its BindingContext. A page that binds Text on the button still reaches the
            // label this way.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));

            // Sharing the grid's one cell with the label, VerticalOptions End puts the line at the
            // bottom edge, and HeightRequest 2 sets its thickness.
            var line = new BoxView
            {
                HeightRequest = 2,
                VerticalOptions = LayoutOptions.End
            };
            line.SetBinding(BoxView.ColorProperty, new Binding(nameof(TintColor), source: this));
            // Visibility follows IsSelected directly, so the default of false hides the line.
            line.SetBinding(IsVisibleProperty, new Binding(nameof(IsSelected), source: this));

            var grid = new Grid();
            grid.Children.Add(label);
            grid.Children.Add(line);

            Content = grid;
        }
    }
}
