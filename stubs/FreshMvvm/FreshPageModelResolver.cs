// Stand-in for the FreshMvvm package (not served here): makes the page for a page model.
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    /// <summary>
    /// Gives the page type for a page model type.
    /// </summary>
    public interface IFreshPageModelMapper
    {
        Type GetPageType(Type pageModelType);
    }

    /// <summary>
    /// FreshMvvm's naming rule: the page model's full name with "PageModel" turned into "Page" and
    /// "ViewModel" into "View", in the page model's assembly.
    /// </summary>
    public class FreshPageModelMapper : IFreshPageModelMapper
    {
        public virtual Type GetPageType(Type pageModelType)
        {
            var pageTypeName = pageModelType.FullName.Replace("PageModel", "Page").Replace("ViewModel", "View");
            return pageModelType.Assembly.GetType(pageTypeName)
                   ?? throw new InvalidOperationException($"No page {pageTypeName} for {pageModelType.FullName}");
        }
    }

    public static class FreshPageModelResolver
    {
        public static IFreshPageModelMapper PageModelMapper { get; set; } = new FreshPageModelMapper();

        /// <summary>
        /// Makes the page of <typeparamref name="T"/> for the given model (resolved from the
        /// container when none is given), binds them, wires the page's appearing and disappearing
        /// to the model and runs the model's Init with <paramref name="initData"/>.
        /// </summary>
        public static Page ResolvePageModel<T>(object initData = null, T pageModel = null) where T : FreshBasePageModel
        {
            if (pageModel == null)
            {
                pageModel = FreshIOC.Container.Resolve<T>();
            }

            var page = (Page)Activator.CreateInstance(PageModelMapper.GetPageType(pageModel.GetType()));

            pageModel.WireEvents(page);
            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods();
            pageModel.Init(initData);
            page.BindingContext = pageModel;

            return page;
        }
    }
}
