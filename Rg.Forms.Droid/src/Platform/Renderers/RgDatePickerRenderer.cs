/*
 * Extends the stock date picker renderer so that the date text and the background tint follow the
 * element's enabled and disabled colours. Both element attachment and the listed property changes
 * go through UpdateStyle. UpdateStyle first tints the background through UpdateHintColor, then
 * sets the text colour and alpha. A colour left as Default falls back step by step, ending at the
 * text colour.
 */
using System.ComponentModel;
using Android.Graphics;
using Rg.Forms.Views.Controls.Selectors;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(RgDatePicker), typeof(Rg.Forms.Platform.Renderers.RgDatePickerRenderer))]

namespace Rg.Forms.Platform.Renderers
{
    public class RgDatePickerRenderer : DatePickerRenderer
    {
        /// <summary>
        /// Casts Element again on every access, so it is only valid while the attached element is
        /// an RgDatePicker.
        /// </summary>
        private RgDatePicker _element => (RgDatePicker)(Element);

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement is not null)
            {
                // Below API 21 a holo background is set, so that the hint colour filter has a
                // drawable to tint.
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Lollipop)
                {
                    Control.Background = Resources.GetDrawable(Droid.Resource.Drawable.holo_textfield);
                }

                // Runs after the background is possibly replaced above, so the colour filter lands
                // on the drawable that is actually shown.
                UpdateStyle();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                // These six properties restyle together, because the disabled text colour also
                // feeds the background fallback and IsEnabled decides which branch applies.
                case "TextColor":
                case "HintColor":
                case "DisabledHintColor":
                case "IsEnabled":
                case "DisabledTextColor":
                case "DisabledOpacity":
                    UpdateStyle();
                    break;
            }
        }

        private void UpdateStyle()
        {
            UpdateHintColor();

            // Enabled and disabled states each set both text colour and alpha, so switching
            // between them never leaves a value from the other state.
            if (_element.IsEnabled)
            {
                Control.SetTextColor(_element.TextColor.ToAndroid());
                Control.Alpha = 1f;
            }
            else
            {
                // Disabled text falls back to the normal text colour when no disabled colour is
                // set.
                if (_element.DisabledTextColor != Xamarin.Forms.Color.Default)
                {
                    Control.SetTextColor(_element.DisabledTextColor.ToAndroid());
                }
                else
                {
                    Control.SetTextColor(_element.TextColor.ToAndroid());
                }

                // DisabledOpacity is applied only while disabled; enabled always resets alpha to
                // 1.
                Control.Alpha = (float)_element.DisabledOpacity;
            }
        }

        /// <summary>
        /// Must run while Control.Background is set, since every branch tints that drawable in
        /// place.
        /// </summary>
        private void UpdateHintColor()
        {
            if (Element.IsEnabled)
            {
                if (_element.HintColor == Xamarin.Forms.Color.Default)
                {
                    // With no hint colour the background follows the text colour; for example, red
                    // text gives a red tint.
                    Control.Background.SetColorFilter(_element.TextColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    Control.Background.SetColorFilter(_element.HintColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
            }
            else
            {
                // When disabled, the first non-default colour is used: disabled hint, then
                // disabled text, then hint, then text colour.
                if (_element.DisabledHintColor != Xamarin.Forms.Color.Default)
                {
                    // For example, when disabled with DisabledHintColor left as Default and
                    // DisabledTextColor gray, the next branch runs and the background is tinted
                    // gray.
                    Control.Background.SetColorFilter(_element.DisabledHintColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
                else if (_element.DisabledTextColor != Xamarin.Forms.Color.Default)
                {
                    Control.Background.SetColorFilter(_element.DisabledTextColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
                else if (_element.HintColor != Xamarin.Forms.Color.Default)
                {
                    Control.Background.SetColorFilter(_element.HintColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
                else
                {
                    Control.Background.SetColorFilter(_element.TextColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
            }
        }
    }
}
