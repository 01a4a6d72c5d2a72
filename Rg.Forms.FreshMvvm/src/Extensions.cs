using System;
using System.Threading.Tasks;
using FreshMvvm;
using Xamarin.Forms;

namespace Rg.FreshMvvm.Extensions
{
    public static class FreshIOCExtensions
    {
        /// <summary>
        /// Resolving <typeparamref name="TPageModel"/>'s page gives a <typeparamref name="TPage"/>.
        /// </summary>
        public static void RegisterPageModel<TPageModel, TPage>(this IFreshIOC container)
            where TPageModel : FreshBasePageModel
            where TPage : Page
        {
            RgFreshMvvm.PageModelMapper.Map(typeof(TPageModel), typeof(TPage));
        }
    }

    public static class PageModelCoreMethodsExtensions
    {
        /// <summary>
        /// Pushes the page of <typeparamref name="T"/>, running <paramref name="initModel"/> on the new
        /// model before its Init and before its page is bound or appears.
        /// </summary>
        public static Task RgPushPageModel<T>(this IPageModelCoreMethods coreMethods, Action<T> initModel) where T : FreshBasePageModel
        {
            var pageModel = FreshIOC.Container.Resolve<T>();
            initModel?.Invoke(pageModel);
            return coreMethods.PushPageModel(pageModel);
        }
    }
}
