/*
 * Builds the tab bar page: a ContentPage whose content is an RgTabbedMainLayout holding one view
 * per tab config of the owning RgTabbedPage. The constructor subscribes to the tabbed page's
 * ChildrenChanged and PropertyChanged events. It rebuilds the tab views when the configs or
 * TabItemTemplate change, recolors on TabBarBackgroundColor, and reapplies TabContainerTemplate as
 * its ControlTemplate. Dispose removes those handlers, and RgTabbedMultiPage calls it from its own
 * Dispose.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Rg.Forms.Data.RgTabbedPage;
using Xamarin.Forms;

namespace Rg.Forms.Views.Pages.RgTabbedPage
{
    internal class RgTabContainerPage : ContentPage, IDisposable
    {
        private readonly RgTabbedPage _mainTabbedPage;
        private readonly RgTabbedMultiPage _multiPage;
        private readonly RgTabbedMainLayout _mainLayout;

        [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
        public RgTabContainerPage(RgTabbedPage mainTabbedPage, RgTabbedMultiPage multiPage)
        {
            _mainTabbedPage = mainTabbedPage;
            _multiPage = multiPage;

            // These handlers keep the tab bar in step with the tabbed page; Dispose detaches the
            // same three.
            mainTabbedPage.ChildrenChanged += OnMainTabbedPageChildrenChanged;
            mainTabbedPage.PropertyChanged += OnMainTabbedPagePropertyChanged;
            multiPage.PropertyChanged += OnMultiPagePropertyChanged;

            _mainLayout = new RgTabbedMainLayout(mainTabbedPage);
            UpdateTabsLayouts();
            UpdateColors();

            Content = _mainLayout;
            UpdateTabContainerTemplate();
        }

        public void Dispose()
        {
            _mainTabbedPage.ChildrenChanged -= OnMainTabbedPageChildrenChanged;
            _mainTabbedPage.PropertyChanged -= OnMainTabbedPagePropertyChanged;
            _multiPage.PropertyChanged -= OnMultiPagePropertyChanged;
        }

        private void OnMainTabbedPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "TabBarBackgroundColor":
                    UpdateColors();
                    break;
                case "TabItemTemplate":
                    UpdateTabsLayouts();
                    break;
                case "TabContainerTemplate":
                    UpdateTabContainerTemplate();
                    break;
            }
        }
        
        private void OnMainTabbedPageChildrenChanged(object sender, EventArgs args)
        {
            UpdateTabsLayouts();
        }

        private void OnMultiPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        
        private void UpdateColors()
        {
            BackgroundColor = _mainTabbedPage.TabBarBackgroundColor;
        }

        /// <summary>
        /// Rebuilds every tab view from scratch rather than patching, so the views follow the
        /// current order of Children; with no TabItemTemplate or no configs the layout is left
        /// empty.
        /// </summary>
        private void UpdateTabsLayouts()
        {
            RgTabbedMainLayout mainLayout = _mainLayout;
            DataTemplate tabItemTemplate = _mainTabbedPage.TabItemTemplate;
            
            mainLayout.Children.Clear();
            if (tabItemTemplate == null || _mainTabbedPage.Children.Count == 0)
                return;
            int index = 0;
            foreach (RgTabbedPageConfig pageConfig in _mainTabbedPage.Children)
            {
                var template = tabItemTemplate;
                // A DataTemplateSelector picks a template per config, with this page passed as the
                // container, so tabs can look different from each other.
                var selector = template as DataTemplateSelector;
                if (selector != null)
                    template = selector.SelectTemplate(pageConfig, this);
                // The created content must be a View, since the layout only holds views; anything
                // else throws InvalidCastException.
                var view = template.CreateContent() as View;
                if (view == null)
                    throw new InvalidCastException(string.Format("{0} should contains {1}", "TabItemTemplate", "View"));
                // Binding to the config lets the tab view show properties such as its selection
                // state; the attached TabConfig lets RgTabbedPage map the view back to its config
                // when laying it out.
                view.BindingContext = pageConfig;
                RgTabbedMainLayout.SetTabConfig(view, pageConfig);
                mainLayout.Children.Add(view);
                index++;
            }
        }

        private void UpdateTabContainerTemplate()
        {
            ControlTemplate = _mainTabbedPage.TabContainerTemplate;
        }
    }
}
