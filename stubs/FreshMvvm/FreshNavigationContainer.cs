// Stand-in for the FreshMvvm package (not served here): a NavigationPage that registers itself as
// the navigation service.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshNavigationContainer : NavigationPage, IFreshNavigationService
    {
        public string NavigationServiceName { get; }

        public FreshNavigationContainer(Page page) : this(page, Constants.DefaultNavigationServiceName)
        {
        }

        public FreshNavigationContainer(Page page, string navigationServiceName) : base(page)
        {
            NavigationServiceName = navigationServiceName;
            Popped += (sender, args) => (args.Page.BindingContext as FreshBasePageModel)?.RaisePageWasPopped();
            FreshIOC.Container.Register<IFreshNavigationService>(this, navigationServiceName);
        }

        public virtual Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
        {
            // This stub pushes a modal page bare, whereas FreshMvvm wraps a modal page in a new
            // NavigationPage unless it already is a container page.
            return modal ? Navigation.PushModalAsync(page, animate) : Navigation.PushAsync(page, animate);
        }

        public virtual Task PopPage(bool modal = false, bool animate = true)
        {
            return modal ? Navigation.PopModalAsync(animate) : Navigation.PopAsync(animate);
        }

        public virtual Task PopToRoot(bool animate = true)
        {
            return Navigation.PopToRootAsync(animate);
        }
    }

    public static class NavigationPageExtensions
    {
        /// <summary>
        /// Tells the model of every page on the stack that its page was popped.
        /// </summary>
        public static void NotifyAllChildrenPopped(this NavigationPage navigationPage)
        {
            foreach (var page in navigationPage.Navigation.NavigationStack)
            {
                (page.BindingContext as FreshBasePageModel)?.RaisePageWasPopped();
            }
        }
    }
}
