/*
 * Extends the AppCompat picker renderer with a background tint, a placeholder colour and a font
 * size. On each element attach it captures the theme's default hint colour and then applies all
 * three settings. Later property changes reapply only the affected setting. Any colour left as
 * Default falls back to the captured hint colour.
 */
using System.ComponentModel;
using Android.Graphics;
using Android.Widget;
using Rg.Forms.Views.Controls.Selectors;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(RgPicker), typeof(Rg.Forms.Platform.Renderers.RgPickerRenderer))]

namespace Rg.Forms.Platform.Renderers
{
    public class RgPickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer
    {
        /// <summary>
        /// Filled in OnElementChanged before any update reads it; serves as the fallback for both
        /// the hint and placeholder colours.
        /// </summary>
        private Android.Graphics.Color _defaultHintColor;

        private RgPicker _element => (RgPicker)(Element);

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement is not null)
            {
                // The theme's default hint colour is read from a new TextView, to be used whenever
                // a colour is left as Default.
                _defaultHintColor = GetDefaultHintColor();
                UpdateHintColor();
                UpdatePlaceholderColor();
                UpdateFont();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                // Each property has its own update, so changing one colour leaves the others as
                // they were.
                case "HintColor": UpdateHintColor(); break;
                case "PlaceholderColor": UpdatePlaceholderColor(); break;
                case "FontSize": UpdateFont(); break;
            }
        }

        private Android.Graphics.Color GetDefaultHintColor()
        {
            var defaultHintColor = new TextView(Xamarin.Forms.Forms.Context).CurrentHintTextColor;
            // CurrentHintTextColor is a packed ARGB integer, turned here into a Color value.
            return new Android.Graphics.Color(defaultHintColor);
        }

        private void UpdateHintColor()
        {
            // With Clear mode the background is erased rather than tinted.
            if (_element.HintColor == Xamarin.Forms.Color.Transparent)
            {
                Control.Background.SetColorFilter(Android.Graphics.Color.Transparent, PorterDuff.Mode.Clear);
            }
            else if (_element.HintColor == Xamarin.Forms.Color.Default)
            {
                // Default restores the theme's hint colour rather than clearing the filter, so the
                // tint stays consistent with other text fields.
                Control.Background.SetColorFilter(_defaultHintColor, PorterDuff.Mode.SrcAtop);
            }
            else
            {
                Control.Background.SetColorFilter(_element.HintColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
            }
        }

        private void UpdatePlaceholderColor()
        {
            // For example, Default gives the captured theme colour, while Blue gives Blue
            // converted to its Android colour.
            Android.Graphics.Color placeHolderColor = (_element.PlaceholderColor == Xamarin.Forms.Color.Default ? _defaultHintColor : _element.PlaceholderColor.ToAndroid());

            Control.SetHintTextColor(placeHolderColor);
        }

        private void UpdateFont()
        {
            // The size is in scaled pixels, so it follows the user's font scale.
            Control.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)_element.FontSize);
        }
    }
}
