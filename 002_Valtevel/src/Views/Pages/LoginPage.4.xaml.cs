using Xamarin.Forms;

using Valtevel.ViewModels;
using Valtevel.Views.Pages.Base;

namespace Valtevel.Views.Pages
{
	public partial class LoginPage : BaseContentPage
	{
		public LoginPage ()
		{
			// Loads the XAML control template; without it the form never appears.
			InitializeComponent ();
		}
	}
}
