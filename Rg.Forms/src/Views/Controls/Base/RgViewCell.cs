/*
 * Gives a ViewCell four bindable caption properties and a Content alias for its View, so XAML can
 * set the cell's view as Content and bind the caption's text, colour, font size and width. The
 * class only stores these values; laying them out is left to the derived cells.
 */
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Base
{
    /// <summary>
    /// A view cell with a caption label; the XAML of derived cells binds to these properties.
    /// </summary>
    public class RgViewCell : ViewCell
    {
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(RgViewCell), null);

        public static readonly BindableProperty LabelColorProperty =
            BindableProperty.Create(nameof(LabelColor), typeof(Color), typeof(RgViewCell), Color.Default);

        public static readonly BindableProperty LabelFontSizeProperty =
            BindableProperty.Create(nameof(LabelFontSize), typeof(double), typeof(RgViewCell),
                -1d);

        /// <summary>
        /// Both size properties default to -1, the value Xamarin.Forms uses for an unset
        /// WidthRequest, so a derived cell bound to LabelWidthRequest leaves the width unset until
        /// one is given.
        /// </summary>
        public static readonly BindableProperty LabelWidthRequestProperty =
            BindableProperty.Create(nameof(LabelWidthRequest), typeof(double), typeof(RgViewCell), -1d);

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public Color LabelColor
        {
            get { return (Color)GetValue(LabelColorProperty); }
            set { SetValue(LabelColorProperty, value); }
        }

        public double LabelFontSize
        {
            get { return (double)GetValue(LabelFontSizeProperty); }
            set { SetValue(LabelFontSizeProperty, value); }
        }

        public double LabelWidthRequest
        {
            get { return (double)GetValue(LabelWidthRequestProperty); }
            set { SetValue(LabelWidthRequestProperty, value); }
        }

        /// <summary>
        /// The cell's view.
        /// </summary>
        public View Content
        {
            // Reads and writes ViewCell.View directly, so the cell keeps no second copy of the
            // view.
            get { return View; }
            set { View = value; }
        }
    }
}
