// Stand-in for the FreshMvvm package (not served here): navigation of page models, as a page
// model's CoreMethods.
using System.Threading.Tasks;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        /// <summary>
        /// Makes the page for the given (already set up) model and pushes it on the current
        /// navigation service.
        /// </summary>
        Task PushPageModel<T>(T pageModel, bool modal = false, bool animate = true) where T : FreshBasePageModel;
    }

    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        public Task PushPageModel<T>(T pageModel, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel(pageModel: pageModel);
            return GetNavigationService().PushPage(page, pageModel, modal, animate);
        }

        private static IFreshNavigationService GetNavigationService()
        {
            return FreshIOC.Container.Resolve<IFreshNavigationService>(Constants.DefaultNavigationServiceName);
        }
    }
}
