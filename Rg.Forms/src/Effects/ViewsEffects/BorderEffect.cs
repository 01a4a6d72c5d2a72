/*
 * Attached properties describe a border on any view, and this routing effect carries them to the
 * platform. Setting HasBorder adds a BorderEffect to the view's Effects or removes it. The
 * platform effect reads the colour, width and radius through the Get methods and redraws whenever
 * one of them changes. The resolution id is built from the library's effects group name and the
 * class name. It resolves to the platform effect exported under that group and name.
 */
using System.Linq;
using Xamarin.Forms;

namespace Rg.Forms.Effects.ViewsEffects
{
    /// <summary>
    /// Draws a border around a view. HasBorder attaches the effect to the view and removes it
    /// again; the platform effect reads BorderColor, BorderWidth and BorderRadius.
    /// </summary>
    public class BorderEffect : RoutingEffect
    {
        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.CreateAttached("HasBorder", typeof(bool), typeof(BorderEffect), false,
                propertyChanged: OnHasBorderChanged);

        /// <summary>
        /// A Default colour reaches the platform unchanged, and the Android effect draws it as
        /// black.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.CreateAttached("BorderColor", typeof(Color), typeof(BorderEffect), Color.Default);

        /// <summary>
        /// Width defaults to 1 and radius to 0, both in device-independent units, so turning
        /// HasBorder on alone gives a square border one unit wide.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.CreateAttached("BorderWidth", typeof(double), typeof(BorderEffect), 1d);

        public static readonly BindableProperty BorderRadiusProperty =
            BindableProperty.CreateAttached("BorderRadius", typeof(double), typeof(BorderEffect), 0d);

        /// <summary>
        /// The id is the group name, a dot and "BorderEffect".
        /// </summary>
        public BorderEffect() : base(Const.EffectsGroupName + "." + nameof(BorderEffect))
        {
        }

        public static bool GetHasBorder(BindableObject view)
        {
            return (bool)view.GetValue(HasBorderProperty);
        }

        public static void SetHasBorder(BindableObject view, bool value)
        {
            view.SetValue(HasBorderProperty, value);
        }

        public static Color GetBorderColor(BindableObject view)
        {
            return (Color)view.GetValue(BorderColorProperty);
        }

        public static void SetBorderColor(BindableObject view, Color value)
        {
            view.SetValue(BorderColorProperty, value);
        }

        public static double GetBorderWidth(BindableObject view)
        {
            return (double)view.GetValue(BorderWidthProperty);
        }

        public static void SetBorderWidth(BindableObject view, double value)
        {
            view.SetValue(BorderWidthProperty, value);
        }

        public static double GetBorderRadius(BindableObject view)
        {
            return (double)view.GetValue(BorderRadiusProperty);
        }

        public static void SetBorderRadius(BindableObject view, double value)
        {
            view.SetValue(BorderRadiusProperty, value);
        }

        /// <summary>
        /// Bindables that are not views are ignored. Looking for an existing BorderEffect first
        /// means this path never adds a second one. Setting true on a view that already has the
        /// effect, or false on one without it, changes nothing.
        /// </summary>
        private static void OnHasBorderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            var effect = view.Effects.OfType<BorderEffect>().FirstOrDefault();
            if ((bool)newValue && effect == null)
            {
                view.Effects.Add(new BorderEffect());
            }
            else if (!(bool)newValue && effect != null)
            {
                // Removes the instance that was found, so the platform side detaches and restores
                // the original background.
                view.Effects.Remove(effect);
            }
        }
    }
}
