using Valtevel.Views.Pages.Base;
using Xamarin.Forms;

namespace Valtevel.Views.Pages
{
    public partial class LoginPage : BaseContentPage
    {
        public LoginPage()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();

        }
    }
}
