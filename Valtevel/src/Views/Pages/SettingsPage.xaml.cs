/*
 * Settings page code-behind whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;


using Valtevel.Views.Pages.Base;

using Xamarin.Forms;

namespace Valtevel.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        #region Constructors

        public SettingsPage()
        {
            // Builds the XAML controls; named elements stay null until this runs.
            InitializeComponent();
        }

        #endregion
    }
}
