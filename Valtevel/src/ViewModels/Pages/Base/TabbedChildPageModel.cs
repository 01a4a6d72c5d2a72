/*
 * Lets a child page model show or hide the tab bar of the app's main tabbed page. That page is
 * resolved from the container on every access under the default navigation service name, and a
 * main page of any other type raises InvalidCastException. UpdateElementsVisible always shows the
 * bar.
 */
using System;
using FreshMvvm;
using Rg.Forms.Extensions;
using Rg.Forms.Views.Pages.RgTabbedPage;

namespace Valtevel.ViewModels.Pages.Base
{
    public abstract class TabbedChildPageModel : MediaBasePageModel
    {
        public bool IsTabBarVisible
        {
            get => GetCurrentTabbedPage().IsTabBarVisible;
            
			set
            {
                // Setting the current value changes nothing and raises no event.
                if (IsTabBarVisible == value)
                {
                    return;
                }

                GetCurrentTabbedPage().IsTabBarVisible = value;
                RaisePropertyChanged(nameof(IsTabBarVisible));
            }
        }

        protected override void UpdateElementsVisible()
        {
	        IsTabBarVisible = true;
        }
        private RgTabbedPage GetCurrentTabbedPage()
        {
            var page = FreshIOC.Container.Resolve<IFreshNavigationService>(Constants.DefaultNavigationServiceName) as RgTabbedPage;

            if (page == null)
            {
                throw new InvalidCastException($"Main navigation page must be {nameof(RgTabbedPage)}");
            }

            return page;
        }

    }
}
