/*
 * Routes a popup's back-button and background-tap events to its binding context when that is a
 * matching page model, falling back to default popup handling otherwise.
 */
using Valtevel.ViewModels.PopupPages.Base;
using Rg.FreshMvvm.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valtevel.Views.PopupPages.Base
{
	public class PopupPageBase : Rg.Plugins.Popup.Pages.PopupPage
    {
        protected override bool OnBackButtonPressed()
        {
            if (!(BindingContext is RgFreshPageModel freshContext))
                return base.OnBackButtonPressed();

            // The page model is asked first; base handling runs only if it returns false.
            return freshContext.OnBackButtonPressed() || base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            if (!(BindingContext is PopupPageModelBase pageModel))
                return base.OnBackgroundClicked();

            // Here the page model's answer is final, and the base handler is not consulted.
            return pageModel.OnBackgroundClicked();
        }
    }
}
