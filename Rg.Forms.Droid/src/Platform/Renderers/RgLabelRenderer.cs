/*
 * Extends the stock label renderer with line spacing and an underline toggle. Both are applied
 * when an element attaches and again when their properties change. Each update reads the current
 * element values in full, so the two updates are independent and their order does not matter.
 */
using System.ComponentModel;
using Android.Graphics;
using Rg.Forms.Views.Controls.Labels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(RgLabel), typeof(Rg.Forms.Platform.Renderers.RgLabelRenderer))]

namespace Rg.Forms.Platform.Renderers
{
    public class RgLabelRenderer : LabelRenderer
    {
        private RgLabel _element => (RgLabel)(Element);

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement is not null)
            {
                UpdateLineSpacing();
                UpdateUnderline();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                // Both properties feed the same SetLineSpacing call, as extra spacing and
                // multiplier.
                case "VerticalLineSpacing":
                case "VerticalLineSize":
                    UpdateLineSpacing();
                    break;
                case "IsUnderlineText":
                    UpdateUnderline();
                    break;
            }
        }

        private void UpdateLineSpacing()
        {
            // The first value is added to each line's height and the second multiplies it; for
            // example, 4 and 1.5 give one and a half times the font's line height plus 4 pixels.
            Control.SetLineSpacing((float)_element.VerticalLineSpacing, (float)_element.VerticalLineSize);
        }

        private void UpdateUnderline()
        {
            var control = Control;
            if (_element.IsUnderlineText)
            {
                // Only the underline flag is changed; the other paint flags are kept.
                control.PaintFlags = control.PaintFlags | PaintFlags.UnderlineText;
            }
            else
            {
                // ANDing with the complement clears only the underline bit, so other flags such as
                // anti-aliasing keep their values.
                control.PaintFlags = control.PaintFlags & ~PaintFlags.UnderlineText;
            }
        }
    }
}
