/*
 * Decides whether a background tap should close a popup by reading that flag from the current
 * page, which the cast requires to be a PopupPage.
 */
using Valtevel.ViewModels.Pages.Base;
using Rg.Plugins.Popup.Pages;

namespace Valtevel.ViewModels.PopupPages.Base
{
    public class PopupPageModelBase : BasePageModel
    {
        public virtual bool OnBackgroundClicked()
        {
            return ((PopupPage)CurrentPage).CloseWhenBackgroundIsClicked;
        }
    }

}
