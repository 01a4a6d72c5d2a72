using Rg.Forms.Views.Controls.Base;
using Rg.Forms.Views.Controls.Entries;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.ViewCells
{
    /// <summary>
    /// RgNumberEntryViewCell
    /// </summary>
    public partial class RgNumberEntryViewCell : RgBaseEntryViewCell
    {

        #region Bindable Props

        /// <summary>
        /// The country thelephoe code property.
        /// </summary>
        public static readonly BindableProperty CountryTelephoneCodeProperty =
            BindableProperty.Create("CountryTelephoneCode", typeof(string), typeof(RgNumberEntryViewCell),
                RgNumberEntry.CountryTelephoneCodeProperty.DefaultValue, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the country thelephoe code.
        /// </summary>
        /// <value>The country thelephoe code.</value>
        public string CountryTelephoneCode
        {
            // Until set, this returns RgNumberEntry's own default, so the bound entry keeps the
            // value it would have without this cell.
            get { return (string)GetValue(CountryTelephoneCodeProperty); }
            set { SetValue(CountryTelephoneCodeProperty, value); }
        }

        /// <summary>
        /// The excludingcodenumbemax length property.
        /// </summary>
        public static readonly BindableProperty ExcludingCodeNumberMaxLengthProperty =
            BindableProperty.Create("ExcludingCodeNumberMaxLength", typeof(int), typeof(RgNumberEntryViewCell),
                RgNumberEntry.ExcludingCodeNumberMaxLengthProperty.DefaultValue, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the excludingcodenumbe max length.
        /// </summary>
        /// <value>The excludingcodenumbe max length.</value>
        public int ExcludingCodeNumberMaxLength
        {
            get { return (int)GetValue(ExcludingCodeNumberMaxLengthProperty); }
            set { SetValue(ExcludingCodeNumberMaxLengthProperty, value); }
        }

        #endregion

        public RgNumberEntryViewCell()
        {
            InitializeComponent();
            // The XAML bindings name this cell's own properties, so the content binds to the cell
            // itself instead of inheriting the cell's binding context. This must follow
            // InitializeComponent, which creates Content.
            Content.BindingContext = this;
        }

    }
}
