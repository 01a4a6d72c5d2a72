/*
 * Popup page built from its partial XAML markup; code-behind adds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

using Valtevel.Views.Controls.StateContainers;

namespace Valtevel.Views.PopupPages
{
	public partial class RequestPinPopupPage : Base.PopupPageBase
	{
		public RequestPinPopupPage()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			this.InitializeComponent();
		}
	}
}
