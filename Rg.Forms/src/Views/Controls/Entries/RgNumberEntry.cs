/*
 * Normalises the entry's text each time the text or one of the format properties changes: the
 * country code stays in front, every non-digit after it is dropped, and the digits are cut to the
 * maximum length.
 */
using System.Linq;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Entries
{
    /// <summary>
    /// A phone number entry: the text is the country code followed by at most
    /// ExcludingCodeNumberMaxLength digits. Emptying the number clears the text.
    /// </summary>
    public class RgNumberEntry : RgEntry
    {
        public static readonly BindableProperty CountryTelephoneCodeProperty =
            BindableProperty.Create("CountryTelephoneCode", typeof(string), typeof(RgNumberEntry), "+7",
                propertyChanged: OnFormatPropertyChanged);

        public static readonly BindableProperty ExcludingCodeNumberMaxLengthProperty =
            BindableProperty.Create("ExcludingCodeNumberMaxLength", typeof(int), typeof(RgNumberEntry), 10,
                propertyChanged: OnFormatPropertyChanged);

        public string CountryTelephoneCode
        {
            get { return (string)GetValue(CountryTelephoneCodeProperty); }
            set { SetValue(CountryTelephoneCodeProperty, value); }
        }

        public int ExcludingCodeNumberMaxLength
        {
            get { return (int)GetValue(ExcludingCodeNumberMaxLengthProperty); }
            set { SetValue(ExcludingCodeNumberMaxLengthProperty, value); }
        }

        public RgNumberEntry()
        {
            Keyboard = Keyboard.Telephone;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Setting Text inside UpdateText comes back here once more; that second pass finds the
            // text already normalised and leaves it.
            if (propertyName == TextProperty.PropertyName)
            {
                UpdateText();
            }
        }

        private static void OnFormatPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RgNumberEntry)bindable).UpdateText();
        }

        private void UpdateText()
        {
            var text = Text;
            if (string.IsNullOrEmpty(text))
                return;

            var code = CountryTelephoneCode ?? string.Empty;
            // Text equal to the bare code is left alone, so the code can sit in the field before
            // any digit is typed.
            if (text == code)
                return;

            // Text that does not begin with the code is read whole, and the code is added in
            // front: with code +7, "8123" becomes "+78123".
            var number = text.StartsWith(code) ? text.Substring(code.Length) : text;
            var digits = new string(number.Where(char.IsDigit).ToArray());
            var maxLength = ExcludingCodeNumberMaxLength;
            // A negative maximum means no cut. Example: "+7 (912) 345-67-89" gives the digits
            // 9123456789, ten of them, which fits the default of 10 and yields "+79123456789".
            if (maxLength >= 0 && digits.Length > maxLength)
                digits = digits.Substring(0, maxLength);

            var result = digits.Length == 0 ? string.Empty : code + digits;
            if (result != text)
                Text = result;
        }
    }
}
