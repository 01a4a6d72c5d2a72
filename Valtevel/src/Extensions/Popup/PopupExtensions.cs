using System.Threading.Tasks;
using FreshMvvm;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Valtevel.Extensions.Popup
{
    public static class PopupExtensions
    {
        /// <summary>
        /// Resolves the popup page of <typeparamref name="TPageModel"/>, shows it and returns its
        /// page model.
        /// </summary>
        public static async Task<TPageModel> PushPopupAsync<TPageModel>(this IPageModelCoreMethods coreMethods, bool animate = true)
            where TPageModel : FreshBasePageModel
        {
            var page = (PopupPage)FreshPageModelResolver.ResolvePageModel<TPageModel>();

            await PopupNavigation.Instance.PushAsync(page, animate);

            return (TPageModel)page.BindingContext;
        }

        /// <summary>
        /// Closes the popup page of the page model.
        /// </summary>
        public static Task RemovePopupPage(this IPageModelCoreMethods coreMethods, FreshBasePageModel pageModel, bool animate = true)
        {
            return PopupNavigation.Instance.RemovePageAsync((PopupPage)pageModel.CurrentPage, animate);
        }
    }
}
