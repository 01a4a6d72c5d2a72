/*
 * Renders an RgCheckBox as a native Android CheckBox kept in sync both ways. Element changes push
 * text, checked state, colours and font to the control, and the control's checked change writes
 * back to Element.Checked. The box graphic is tinted per instance with the enabled or disabled
 * colour. The text is applied again whenever a layout pass finds a new window width.
 */
using System;
using System.ComponentModel;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Rg.Forms.Views.Controls.Selectors;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(RgCheckBox), typeof(Rg.Forms.Platform.Renderers.RgCheckBoxRenderer))]

namespace Rg.Forms.Platform.Renderers
{
    public class RgCheckBoxRenderer : ViewRenderer<RgCheckBox, Android.Widget.CheckBox>
    {
        /// <summary>
        /// Last window width seen in OnLayout. It starts at 0, so the first layout with a non-zero
        /// width applies the text again.
        /// </summary>
        private int _decorViewWidth;
        /// <summary>
        /// Text colours of the native checkbox when it was created, used again whenever the
        /// element's TextColor is Default.
        /// </summary>
        private ColorStateList defaultTextColor;

        protected override void OnElementChanged(ElementChangedEventArgs<RgCheckBox> e)
        {
            base.OnElementChanged(e);

            // A detached renderer has no element to show.
            if (e.NewElement is null)
            {
                return;
            }

            // The native control is created once and reused when the renderer gets a new element,
            // so CheckedChange is subscribed only once.
            if (Control is null)
            {
                var checkBox = new Android.Widget.CheckBox(Context);
                checkBox.CheckedChange += CheckBoxCheckedChange;
                defaultTextColor = checkBox.TextColors;
                SetNativeControl(checkBox);
            }

            Control.Text = e.NewElement.Text;
            Control.Checked = e.NewElement.Checked;

            UpdateTextColor();
            UpdateCheckboxColor();

            // A FontSize of zero or less keeps the control's current text size.
            if (e.NewElement.FontSize > 0) { Control.TextSize = (float)e.NewElement.FontSize; }

            if (!string.IsNullOrEmpty(e.NewElement.FontName))
            {
                // An empty or null FontName keeps the current typeface; any other value goes
                // through TrySetFont, which falls back to Typeface.Default.
                Control.Typeface = TrySetFont(e.NewElement.FontName);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "Checked":
                    // Text is read again from the element here and on CheckedText and
                    // UncheckedText changes, and each time a new measure is requested so a change
                    // in text length resizes the view.
                    Control.Text = Element.Text;
                    // If this changes the control's state, CheckedChange fires and writes the same
                    // value back to Element.Checked.
                    Control.Checked = Element.Checked;
                    Element?.SendInvalidateMeasure();
                    break;
                case "TextColor":
                    UpdateTextColor();
                    break;
                case "FontName":
                    if (!string.IsNullOrEmpty(Element.FontName))
                    {
                        Control.Typeface = TrySetFont(Element.FontName);
                    }
                    break;
                case "FontSize":
                    if (Element.FontSize > 0) { Control.TextSize = (float)Element.FontSize; }
                    break;
                case "CheckedText":
                case "UncheckedText":
                    Control.Text = Element.Text;
                    Element?.SendInvalidateMeasure();
                    break;
                case "EnabledColor":
                case "DisabledColor":
                case "IsEnabled":
                    UpdateCheckboxColor();
                    break;
            }
        }

        private void CheckBoxCheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            Element.Checked = e.IsChecked;
        }

        /// <summary>
        /// Tries the name as an asset path first and then as a file path. If both fail, it writes
        /// both errors to the console and returns Typeface.Default instead of throwing.
        /// </summary>
        private Typeface TrySetFont(string fontName)
        {
            try
            {
                return Typeface.CreateFromAsset(Context.Assets, fontName);
            }
            catch (Exception ex)
            {
                Console.Write("not found in assets {0}", ex);
                try
                {
                    return Typeface.CreateFromFile(fontName);
                }
                catch (Exception e)
                {
                    Console.Write(e);
                    return Typeface.Default;
                }
            }
        }

        private void UpdateTextColor()
        {
            if (Control is null || Element is null)
            {
                return;
            }

            if (Element.TextColor == Xamarin.Forms.Color.Default)
            {
                Control.SetTextColor(defaultTextColor);
            }
            else
            {
                Control.SetTextColor(Element.TextColor.ToAndroid());
            }
        }

        private void UpdateCheckboxColor()
        {
            if (Control is null || Element is null)
            {
                return;
            }

            Drawable drawable;
            // From Lollipop on, the drawable is resolved against the Forms context's theme; older
            // versions use the overload without a theme.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                drawable = Resources.GetDrawable(Droid.Resource.Drawable.abc_btn_check_material, Xamarin.Forms.Forms.Context.Theme);
            }
            else
            {
                drawable = Resources.GetDrawable(Droid.Resource.Drawable.abc_btn_check_material);
            }

            // Mutated, so the tint below stays on this checkbox and is not shared with the others.
            drawable = drawable.Mutate();

            if (Element.IsEnabled)
            {
                // SrcAtop paints the colour only over the drawable's non-transparent pixels, so
                // the box keeps its shape while taking on the colour.
                drawable.SetColorFilter(Element.EnabledColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
            }
            else
            {
                drawable.SetColorFilter(Element.DisabledColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
            }

            Control.SetButtonDrawable(drawable);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            // Requires Xamarin.Forms.Forms.Context to be an Activity; the cast throws otherwise.
            var decorViewWidth = ((Android.App.Activity)Xamarin.Forms.Forms.Context).Window.DecorView.Width;
            if (decorViewWidth != _decorViewWidth)
            {
                _decorViewWidth = decorViewWidth;
                Control.Text = Element.Text;
            }
        }
    }
}
