/*
 * Builds a button whose only content is a label kept in step with the button's Text, TextColor and
 * HorizontalTextAlignment properties through bindings; taps reach the button because the label
 * ignores input.
 */
using Rg.Forms.Views.Controls.Gestures;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Buttons
{
    /// <summary>
    /// A gestures button that shows a text.
    /// </summary>
    public class RgButton : RgGesturesButton
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RgButton), null);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RgButton), Color.Default);

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(RgButton), TextAlignment.Center);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public RgButton()
        {
            // InputTransparent lets touches on the text pass to the button; vertical alignment is
            // fixed at centre, while horizontal alignment follows the bindable property, which
            // also defaults to centre.
            var label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                InputTransparent = true
            };
            // Each binding names this button as its source, so the label tracks the button's own
            // properties whatever BindingContext the button inherits.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            label.SetBinding(Label.HorizontalTextAlignmentProperty, new Binding(nameof(HorizontalTextAlignment), source: this));
            Content = label;
        }
    }
}
