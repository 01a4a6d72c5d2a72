/*
 * Adds colours for the underline and for the disabled look to DatePicker as bindable properties;
 * the class only stores them, with Color.Default meaning no colour has been chosen.
 */
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Selectors
{
    /// <summary>
    /// A date picker with an underline colour and its own look while disabled.
    /// </summary>
    public class RgDatePicker : DatePicker
    {
        public static readonly BindableProperty HintColorProperty =
            BindableProperty.Create(nameof(HintColor), typeof(Color), typeof(RgDatePicker), Color.Default);

        public static readonly BindableProperty DisabledHintColorProperty =
            BindableProperty.Create(nameof(DisabledHintColor), typeof(Color), typeof(RgDatePicker), Color.Default);

        public static readonly BindableProperty DisabledTextColorProperty =
            BindableProperty.Create(nameof(DisabledTextColor), typeof(Color), typeof(RgDatePicker), Color.Default);

        /// <summary>
        /// Defaults to 0.5; unlike the three colours, it has a concrete default rather than
        /// Color.Default.
        /// </summary>
        public static readonly BindableProperty DisabledOpacityProperty =
            BindableProperty.Create(nameof(DisabledOpacity), typeof(double), typeof(RgDatePicker), 0.5d);

        public Color HintColor
        {
            get { return (Color)GetValue(HintColorProperty); }
            set { SetValue(HintColorProperty, value); }
        }

        public Color DisabledHintColor
        {
            get { return (Color)GetValue(DisabledHintColorProperty); }
            set { SetValue(DisabledHintColorProperty, value); }
        }

        public Color DisabledTextColor
        {
            get { return (Color)GetValue(DisabledTextColorProperty); }
            set { SetValue(DisabledTextColorProperty, value); }
        }

        public double DisabledOpacity
        {
            get { return (double)GetValue(DisabledOpacityProperty); }
            set { SetValue(DisabledOpacityProperty, value); }
        }
    }
}
