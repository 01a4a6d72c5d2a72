using System;
using System.Globalization;
using Valtevel.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valtevel.Markups
{
    /// <summary>
    /// Gives the AppResources text named by Text, passed through Converter when one is set. Needs
    /// no service provider, so code may call ProvideValue(null).
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class LocalizeExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public IValueConverter Converter { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return null;

            var value = AppResources.ResourceManager.GetString(Text, AppResources.Culture) ?? Text;

            return Converter == null ? value : Converter.Convert(value, typeof(string), null, CultureInfo.CurrentUICulture);
        }
    }
}
