/*
 * Holds a check box's state and styling as bindable properties and exposes Text as a read-only
 * value derived from Checked, CheckedText and UncheckedText. Whenever one of those three changes,
 * a PropertyChanged for Text is raised so that listeners such as bindings see the new text.
 * SendInvalidateMeasure then lets the platform code request a fresh layout.
 */
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Selectors
{
    /// <summary>
    /// A check box whose text follows its state: CheckedText when checked, UncheckedText when not.
    /// </summary>
    public class RgCheckBox : View
    {
        /// <summary>
        /// TwoWay by default, so a change to Checked made by the control reaches a bound source
        /// without the binding naming a mode.
        /// </summary>
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(RgCheckBox), false, BindingMode.TwoWay,
                propertyChanged: OnTextSourceChanged);

        /// <summary>
        /// Both texts default to an empty string rather than null, so Text is an empty string until
        /// one of them is set.
        /// </summary>
        public static readonly BindableProperty CheckedTextProperty =
            BindableProperty.Create(nameof(CheckedText), typeof(string), typeof(RgCheckBox), string.Empty,
                propertyChanged: OnTextSourceChanged);

        public static readonly BindableProperty UncheckedTextProperty =
            BindableProperty.Create(nameof(UncheckedText), typeof(string), typeof(RgCheckBox), string.Empty,
                propertyChanged: OnTextSourceChanged);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RgCheckBox), Color.Default);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RgCheckBox), -1d);

        public static readonly BindableProperty FontNameProperty =
            BindableProperty.Create(nameof(FontName), typeof(string), typeof(RgCheckBox), null);

        public static readonly BindableProperty EnabledColorProperty =
            BindableProperty.Create(nameof(EnabledColor), typeof(Color), typeof(RgCheckBox), Color.Accent);

        public static readonly BindableProperty DisabledColorProperty =
            BindableProperty.Create(nameof(DisabledColor), typeof(Color), typeof(RgCheckBox), Color.Gray);

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        public string CheckedText
        {
            get { return (string)GetValue(CheckedTextProperty); }
            set { SetValue(CheckedTextProperty, value); }
        }

        public string UncheckedText
        {
            get { return (string)GetValue(UncheckedTextProperty); }
            set { SetValue(UncheckedTextProperty, value); }
        }

        /// <summary>
        /// The text for the current state.
        /// </summary>
        public string Text
        {
            // Computed on each read rather than stored, so it has no BindableProperty and no
            // setter; bindings learn of its changes only through OnTextSourceChanged.
            get { return Checked ? CheckedText : UncheckedText; }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// Zero or less keeps the platform's size.
        /// </summary>
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public string FontName
        {
            get { return (string)GetValue(FontNameProperty); }
            set { SetValue(FontNameProperty, value); }
        }

        /// <summary>
        /// Tint of the box while enabled.
        /// </summary>
        public Color EnabledColor
        {
            get { return (Color)GetValue(EnabledColorProperty); }
            set { SetValue(EnabledColorProperty, value); }
        }

        public Color DisabledColor
        {
            get { return (Color)GetValue(DisabledColorProperty); }
            set { SetValue(DisabledColorProperty, value); }
        }

        /// <summary>
        /// Shared change callback of Checked, CheckedText and UncheckedText, because a change to
        /// any one of them can alter Text. For example, Checked turning true switches Text from
        /// UncheckedText to CheckedText. Text is announced each time, even when its string stays
        /// the same.
        /// </summary>
        private static void OnTextSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RgCheckBox)bindable).OnPropertyChanged(nameof(Text));
        }

        /// <summary>
        /// Lets the renderer ask for a new measure after the text changed.
        /// </summary>
        public void SendInvalidateMeasure()
        {
            // A change in text length can change the control's desired size, and a new measure
            // makes the layout ask for that size again.
            InvalidateMeasure();
        }
    }
}
