/*
 * Extends the stock entry renderer with one property, BackgroundHintColor, which either tints the
 * native background or hides it. The colour is applied once when an element attaches and again
 * whenever that property changes.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using RgEntry = Rg.Forms.Views.Controls.Entries.RgEntry;

[assembly: ExportRenderer(typeof(RgEntry), typeof(Rg.Forms.Platform.Renderers.RgEntryRenderer))]

namespace Rg.Forms.Platform.Renderers
{
    public class RgEntryRenderer : EntryRenderer
    {
        private RgEntry _element => (RgEntry)(Element);

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement is not null)
            {
                UpdateHintColor();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Other properties are left to the base renderer.
            if (e.PropertyName == "BackgroundHintColor") { UpdateHintColor(); }
        }

        private void UpdateHintColor()
        {
            // Any colour other than Transparent makes the background opaque and tints it;
            // Transparent hides the background by setting its alpha to zero.
            if (_element.BackgroundHintColor != Xamarin.Forms.Color.Transparent)
            {
                // Alpha is restored to 255 first, because an earlier Transparent value left it at
                // 0 and the tint would otherwise stay invisible.
                Control.Background.SetAlpha(255);
                Control.Background.SetColorFilter(_element.BackgroundHintColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
            }
            else
            {
                Control.Background.SetAlpha(0);
            }
        }
    }
}
