/*
 * Extends the entry with one bindable colour, BackgroundHintColor, which defaults to Default and
 * tints the entry's underline background.
 */
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Entries
{
    public class RgEntry : Entry
    {
        /// <summary>
        /// Tint of the entry's underline background; Transparent hides it.
        /// </summary>
        public static readonly BindableProperty BackgroundHintColorProperty =
            BindableProperty.Create(nameof(BackgroundHintColor), typeof(Color), typeof(RgEntry), Color.Default);

        public Color BackgroundHintColor
        {
            get { return (Color)GetValue(BackgroundHintColorProperty); }
            // Goes through SetValue, so bindings and property-change notifications see the new
            // colour.
            set { SetValue(BackgroundHintColorProperty, value); }
        }
    }
}
