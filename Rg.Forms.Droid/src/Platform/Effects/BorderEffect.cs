/*
 * Swaps a native view's background for a drawn border while the effect is attached, then puts the
 * old background back on detach. On attach the original drawable is saved first, and then
 * UpdateBorder builds a new GradientDrawable from the element's background colour and the attached
 * border properties. Any later change to one of those four properties builds a new drawable.
 * Widths and radii are converted from device-independent units to pixels with the screen density.
 */
using System.ComponentModel;
using Android.Graphics.Drawables;
using Rg.Forms.Droid.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using ViewsEffects = Rg.Forms.Effects.ViewsEffects;

[assembly: ResolutionGroupName(Rg.Forms.Const.EffectsGroupName)]
[assembly: ExportEffect(typeof(Rg.Forms.Platform.Effects.BorderEffect), nameof(ViewsEffects.BorderEffect))]

namespace Rg.Forms.Platform.Effects
{
    /// <summary>
    /// Android half of <see cref="ViewsEffects.BorderEffect"/>: the view's background becomes its
    /// background colour inside a stroke with rounded corners, in device-independent units.
    /// </summary>
    public class BorderEffect : PlatformEffect
    {
        /// <summary>
        /// Saved on attach so that OnDetached restores what the renderer had set, not one of the
        /// drawables built here.
        /// </summary>
        private Drawable _originalBackground;

        /// <summary>
        /// The container when the renderer has one, else the control, so that attach, update and
        /// detach all touch the same native view.
        /// </summary>
        private Android.Views.View View => Container ?? Control;

        protected override void OnAttached()
        {
            _originalBackground = View.Background;
            UpdateBorder();
        }

        protected override void OnDetached()
        {
            View.Background = _originalBackground;
        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            // Runs after the renderer has applied a new background colour, so the border is drawn
            // again over it.
            if (args.PropertyName == VisualElement.BackgroundColorProperty.PropertyName ||
                args.PropertyName == ViewsEffects.BorderEffect.BorderColorProperty.PropertyName ||
                args.PropertyName == ViewsEffects.BorderEffect.BorderWidthProperty.PropertyName ||
                args.PropertyName == ViewsEffects.BorderEffect.BorderRadiusProperty.PropertyName)
            {
                UpdateBorder();
            }
        }

        private void UpdateBorder()
        {
            var drawable = new GradientDrawable();
            // A background colour left at Default becomes transparent, so only the stroke shows.
            drawable.SetColor(((VisualElement)Element).BackgroundColor.ToAndroid(Color.Transparent));
            // The pixel width is truncated: 1 unit at density 2.75 gives 2.75 and a 2-pixel
            // stroke. A border colour left at Default is drawn black.
            drawable.SetStroke(
                (int)ScreenHelper.ToPixel(ViewsEffects.BorderEffect.GetBorderWidth(Element)),
                ViewsEffects.BorderEffect.GetBorderColor(Element).ToAndroid(Color.Black));
            drawable.SetCornerRadius((float)ScreenHelper.ToPixel(ViewsEffects.BorderEffect.GetBorderRadius(Element)));

            // The new drawable replaces the background outright, so each update discards the
            // previous border drawable.
            View.Background = drawable;
        }
    }
}
