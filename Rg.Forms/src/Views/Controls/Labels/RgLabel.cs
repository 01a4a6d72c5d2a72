/*
 * Extends Label with three bindable properties: extra line spacing, a line-height multiplier and
 * an underline flag. The class only declares and stores them.
 */
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Labels
{
    public class RgLabel : Label
    {
        /// <summary>
        /// Extra space between lines.
        /// </summary>
        public static readonly BindableProperty VerticalLineSpacingProperty =
            BindableProperty.Create(nameof(VerticalLineSpacing), typeof(double), typeof(RgLabel), 0d);

        /// <summary>
        /// Multiplier of the line height.
        /// </summary>
        public static readonly BindableProperty VerticalLineSizeProperty =
            BindableProperty.Create(nameof(VerticalLineSize), typeof(double), typeof(RgLabel), 1d);

        /// <summary>
        /// Off by default. The other two defaults, an added 0 and a factor of 1, are the values
        /// that change nothing in the sums their summaries describe.
        /// </summary>
        public static readonly BindableProperty IsUnderlineTextProperty =
            BindableProperty.Create(nameof(IsUnderlineText), typeof(bool), typeof(RgLabel), false);

        public double VerticalLineSpacing
        {
            get { return (double)GetValue(VerticalLineSpacingProperty); }
            set { SetValue(VerticalLineSpacingProperty, value); }
        }

        public double VerticalLineSize
        {
            get { return (double)GetValue(VerticalLineSizeProperty); }
            set { SetValue(VerticalLineSizeProperty, value); }
        }

        public bool IsUnderlineText
        {
            get { return (bool)GetValue(IsUnderlineTextProperty); }
            set { SetValue(IsUnderlineTextProperty, value); }
        }
    }
}
