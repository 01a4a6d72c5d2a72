/*
 * Stacks the selected tab page above the tab bar inside an RgTabbedPage. Its children are the
 * RgTabContainerPage, added once in the constructor, plus the current config's page. That page is
 * swapped whenever the tabbed page's CurrentPageConfig changes. LayoutChildren gives the page the
 * area above the bar, measuring the bar when TabBarHeight is negative. Back presses go only to the
 * current page.
 */
using System;
using System.ComponentModel;
using Rg.Forms.Data.RgTabbedPage;
using Xamarin.Forms;

namespace Rg.Forms.Views.Pages.RgTabbedPage
{
    internal class RgTabbedMultiPage : MultiPage<Page>, IDisposable
    {
        private readonly RgTabbedPage _tabbedPage;
        private readonly RgTabContainerPage _tabContainer;
        private RgTabbedPageConfig _currentPageConfig;

        public RgTabbedMultiPage(RgTabbedPage tabbedPage)
        {
            _tabbedPage = tabbedPage;
            tabbedPage.PropertyChanged += OnTabbedPagePropertyChanged;
            _tabContainer = new RgTabContainerPage(tabbedPage, this);
            Children.Add(_tabContainer);
        }
        
        internal RgTabbedPageConfig InternalCurrentPageConfig{ get { return _currentPageConfig; } }

        public void Dispose()
        {
            _tabbedPage.PropertyChanged -= OnTabbedPagePropertyChanged;
            _tabContainer.Dispose();
        }

        protected override Page CreateDefault(object item)
        {
            return item as Page ?? new Page();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double tabbarHeight = _tabbedPage.TabBarHeight;
            // A negative TabBarHeight, as with the default -1, means the height comes from
            // measuring the tab bar content; for example, a bar measuring 56 in a 640-high area
            // leaves 584 for the page and puts the bar at y 584.
            if (tabbarHeight < 0)
            {
                SizeRequest? size = _tabContainer.Content?.Measure(width, height, MeasureFlags.IncludeMargins);
                if (size.HasValue)
                    tabbarHeight = size.Value.Request.Height;
            }
            // With the bar hidden, the page gets the full area and the tab container is moved to a
            // 1-high strip at vertical offset height.
            if (!_tabbedPage.IsTabBarVisible)
            {
                if (_currentPageConfig != null)
                {
                    Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_currentPageConfig.Page, new Rectangle(x, y, width, height));
                }
                Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_tabContainer, new Rectangle(x, height, width, 1));
            }
            else
            {
                if (_currentPageConfig != null)
                {
                    Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_currentPageConfig.Page, 
                        new Rectangle(x, y, width, height - tabbarHeight));
                }
                Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(_tabContainer, 
                    new Rectangle(x, height - tabbarHeight, width, tabbarHeight));
            }
        }

        /// <summary>
        /// Returns false when there is no current page, letting RgTabbedPage fall back to the base
        /// handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return _currentPageConfig?.Page?.SendBackButtonPressed() ?? false;
        }

        private void OnTabbedPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "TabBarHeight":
                case "IsTabBarVisible":
                    UpdateTabBarVisible();
                    // A changed bar height or visibility only alters the split computed in
                    // LayoutChildren, so a forced layout is needed to apply it.
                    this.ForceLayout();
                    break;
                case "CurrentPageConfig":
                    UpdateCurrentPage();
                    break;
            }
        }

        private void UpdateCurrentPage()
        {
            RgTabbedPageConfig pageConfig = _tabbedPage.CurrentPageConfig;
            // Selecting the config that is already shown does nothing.
            if (pageConfig == _currentPageConfig)
                return;

            if (_currentPageConfig != null)
            {
                Children.Remove(_currentPageConfig.Page);
            }
            if (pageConfig != null)
            {
                // Inserting at index 0 keeps the tab container as the last child.
                Children.Insert(0, pageConfig.Page);
            }

            // The page being left is popped to its root without animation when its config asks for
            // it; the pop is not awaited, so the swap continues at once.
            if (_currentPageConfig != null && 
                _currentPageConfig.PopToRootIfDisappear &&
                _currentPageConfig.Page is NavigationPage)
            {
                var navPage = (NavigationPage) _currentPageConfig.Page;
                PopToRootNavigationPage(navPage);
            }

            _currentPageConfig = pageConfig;
            this.ForceLayout();
        }
        
        private async void PopToRootNavigationPage(NavigationPage navPage)
        {
            await navPage.PopToRootAsync(false);
        }
        
        private void UpdateTabBarVisible()
        {}
    }
}
