/*
 * Maps a favourite flag to a file image source for the toolbar star.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valtevel.Converters.Ui
{
    /// <summary>
    /// The player's star: filled while the channel is in favourites.
    /// </summary>
    public class FavoritesToolbarIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-bool value counts as not favourite and gets the plain star; a new
            // image source is built on every conversion.
            var isFavorites = value is bool && (bool)value;

            return new FileImageSource { File = isFavorites ? "star_selected.png" : "star.png" };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
