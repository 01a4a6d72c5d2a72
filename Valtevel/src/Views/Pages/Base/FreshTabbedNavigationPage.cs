using System;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using Rg.Forms.Data.RgTabbedPage;
using Rg.Forms.Views.Pages.RgTabbedPage;
using Xamarin.Forms;

namespace Valtevel.Views.Pages.Base
{
	/// <summary>
	/// Tabbed container that registers itself as the navigation service and routes pushes and pops
	/// to the current tab.
	/// </summary>
	public abstract class FreshTabbedNavigationPage :RgTabbedPage, IFreshNavigationService
	{
	    /// <summary>
	    /// If you use more than 1 FreshNavigationContainer, you need to set a different name for each one.
	    /// Set the name when you construct the FreshNavigationContainer
	    /// </summary>
	    public string NavigationServiceName { get; }

	    /// <summary>
	    /// Every instance built this way registers under the same name, so a later one replaces the
	    /// earlier registration.
	    /// </summary>
	    protected FreshTabbedNavigationPage() : this("DefaultNavigationServiceName")
	    {
	    }

	    protected FreshTabbedNavigationPage(string serviceName)
	    {
	        NavigationServiceName = serviceName;
	        RegisterNavigation();
	    }

	    protected void RegisterNavigation()
	    {
	        // Registration runs from the constructor, before any subclass constructor body has
	        // run.
	        FreshIOC.Container.Register(this as IFreshNavigationService, NavigationServiceName);
        }


	    /// <summary>
	    /// Add a page which will be resolved for the page model and included into the tabs
	    /// </summary>
	    /// <typeparam name="TPageModel">The PageModel of the Page added to stack</typeparam>
	    /// <param name="initializer">A predicate to set properties inside the returned Page</param>
	    public virtual void AddPage<TPageModel>(object context = null, Action<TPageModel> initializer = null, bool isNavigation = true, bool popToRootIfDisappear = true) where TPageModel : FreshBasePageModel
	    {
	        TPageModel pageModel = FreshIOC.Container.Resolve<TPageModel>();
	        // The initializer runs before the page is resolved, so properties it sets are in place
	        // when the page binds to the model.
	        initializer?.Invoke(pageModel);

	        var page = FreshPageModelResolver.ResolvePageModel<TPageModel>(pageModel: pageModel);

	        if (isNavigation)
	        {
	            // Wrapping gives the tab its own navigation stack; without it, push and pop in
	            // this tab use the bare page's navigation.
	            page = CreateNavigationPage(page);
	            // The wrapper carries the page model too, so the tab is found by its model type.
	            page.BindingContext = pageModel;
	        }

	        var rgTabbedPageConfig = new RgTabbedPageConfig(page, context) {PopToRootIfDisappear = popToRootIfDisappear};

	        Children.Add(rgTabbedPageConfig);
        }

        /// <summary>
        /// Removes the page by belonging page model.
        /// </summary>
        /// <typeparam name="TPageModel">The PageModel of the page that is looked for.</typeparam>
        public virtual void RemovePage<TPageModel>() where TPageModel : FreshBasePageModel
	    {
	        RgTabbedPageConfig config = GetPageConfig<TPageModel>();

	        Children.Remove(config);
	    }

        /// <summary>
        /// Sets current page and returns its <see cref="FreshBasePageModel"/>
        /// </summary>
        /// <typeparam name="TPageModel">The PageModel of the page that is looked for.</typeparam>
        /// <returns>The page model of current page.</returns>
	    public virtual FreshBasePageModel SetCurrentPage<TPageModel>() where TPageModel : FreshBasePageModel
	    {
	        RgTabbedPageConfig config = GetPageConfig<TPageModel>();
	        CurrentPageConfig = config;

	        // Returns null if the tab's binding context is not a page model.
	        return config.Page.BindingContext as FreshBasePageModel;
	    }

	    protected virtual NavigationPage CreateNavigationPage(Page page)
	    {
            return new NavigationPage(page);
        }

	    #region IFreshNavigationService Support

	    public virtual Task PopToRoot(bool animate = true)
	    {
	        return GetNavigation().PopToRootAsync(animate);
	    }

        public virtual Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true)
	    {
	        if (modal)
	        {
	            return GetNavigation().PushModalAsync(page, animate);
	        }
	        return GetNavigation().PushAsync(page, animate);
	    }

	    public virtual Task PopPage(bool modal = false, bool animate = true)
	    {
	        if (modal)
	        {
	            return GetNavigation().PopModalAsync(animate);
	        }
	        return GetNavigation().PopAsync(animate);
	    }

	    public virtual Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel
	    {
	        // Switching completes synchronously; the task is already finished when returned.
	        return Task.FromResult(SetCurrentPage<T>());
	    }

	    /// <summary>
	    /// Notifies children pages that were popped from their respective navigation service.
	    /// </summary>
	    public virtual void NotifyChildrenPageWasPopped()
	    {
            // Notifies all children
            foreach (var rgTabbedPageConfig in Children)
	        {
	            // Tabs added without navigation wrapping are skipped.
	            var navigationPage = rgTabbedPageConfig.Page as NavigationPage;
	            navigationPage?.NotifyAllChildrenPopped();
	        }
	    }
        #endregion

        #region Helper Methods

        private INavigation GetNavigation()
	    {
	        // Every navigation call requires a selected tab; with none selected it throws rather
	        // than returning a task.
	        if (CurrentPageConfig?.Page == null)
	        {
	            throw new NullReferenceException($"{CurrentPageConfig} can not be null");
	        }
            return CurrentPageConfig.Page.Navigation;
        }

        private RgTabbedPageConfig GetPageConfig<TPageModel>() where TPageModel : FreshBasePageModel
        {
            // Matches on the exact page model type; a derived model type does not match, and with
            // duplicates the first tab wins.
            RgTabbedPageConfig config = Children.FirstOrDefault(c => c.Page.BindingContext?.GetType() == typeof(TPageModel));

            if (config == null)
            {
                throw new NullReferenceException($"Page must be added into {Children} before");
            }

            return config;
        }


        #endregion


    }
}
