/*
 * Holds the settings of a captioned entry cell as bindable properties, with no behaviour of its
 * own. Each CLR property only reads or writes its bindable counterpart, so code, bindings and
 * styles all see one stored value. An entry inside the cell binds to these properties to pick them
 * up. Text binds two-way by default, so the user's edits flow back to a bound source without a
 * mode on the binding.
 */
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Base
{
    /// <summary>
    /// A captioned cell holding an entry; the entry binds to these properties.
    /// </summary>
    public class RgBaseEntryViewCell : RgViewCell
    {
        /// <summary>
        /// Only Text defaults to TwoWay; every other property here uses the OneWay default of
        /// BindableProperty.Create, so values flow from source to cell unless a binding asks
        /// otherwise.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RgBaseEntryViewCell), null, BindingMode.TwoWay);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RgBaseEntryViewCell), Color.Default);

        /// <summary>
        /// Starts null, with no placeholder text set.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(RgBaseEntryViewCell), null);

        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(RgBaseEntryViewCell), Color.Default);

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(RgBaseEntryViewCell), Keyboard.Default);

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(RgBaseEntryViewCell), TextAlignment.Start);

        /// <summary>
        /// Its value is handed on to the entry's own BackgroundHintColor property.
        /// </summary>
        public static readonly BindableProperty BackgroundHintColorProperty =
            BindableProperty.Create(nameof(BackgroundHintColor), typeof(Color), typeof(RgBaseEntryViewCell), Color.Default);

        /// <summary>
        /// int.MaxValue as the default puts no practical cap on length until a smaller value is
        /// set.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(RgBaseEntryViewCell), int.MaxValue);

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(RgBaseEntryViewCell), false);

        /// <summary>
        /// The getters cast the stored object back to the declared type. This works because each
        /// bindable property is created with that same type and a default of that type.
        /// </summary>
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

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        /// <summary>
        /// Passed to the entry's BackgroundHintColor.
        /// </summary>
        public Color BackgroundHintColor
        {
            get { return (Color)GetValue(BackgroundHintColorProperty); }
            set { SetValue(BackgroundHintColorProperty, value); }
        }

        /// <summary>
        /// Read through the MaxLengthProperty store like the others, so a style setter or a binding
        /// can supply the limit as well as code.
        /// </summary>
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }
    }
}
