/*
 * Holds the tab views and hands their arrangement to the owning RgTabbedPage instead of placing
 * them itself. Each view carries its RgTabbedPageConfig in the attached TabConfig property.
 * RgTabContainerPage sets that property, and RgTabbedPage reads it back through
 * GetPageConfigFromTabView.
 */
using System.Linq;
using Rg.Forms.Data.RgTabbedPage;
using Xamarin.Forms;

namespace Rg.Forms.Views.Pages.RgTabbedPage
{
    internal class RgTabbedMainLayout : Layout<View>
    {
        internal static readonly BindableProperty TabConfigProperty = BindableProperty.CreateAttached(
            "TabConfig",
            typeof(RgTabbedPageConfig),
            typeof(RgTabbedMainLayout),
            default(RgTabbedPageConfig),
            BindingMode.OneWay);
        
        private readonly RgTabbedPage _tabbedPage;

        internal static RgTabbedPageConfig GetTabConfig(BindableObject view)
        {
            return (RgTabbedPageConfig) view.GetValue(TabConfigProperty);
        }

        internal static void SetTabConfig(BindableObject view, RgTabbedPageConfig value)
        {
            view.SetValue(TabConfigProperty, value);
        }
        
        private IElementController ElementController
        {
            get { return this; }
        }

        public RgTabbedMainLayout(RgTabbedPage tabbedPage)
        {
            _tabbedPage = tabbedPage;
        }
        
        /// <summary>
        /// Passes the logical children in insertion order, which matches the order of the tabbed
        /// page's Children, together with the bounds this layout was given.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var children = ElementController.LogicalChildren.Cast<VisualElement>().ToList();
            _tabbedPage.LayoutTabs(this, children, new Rectangle(x, y, width, height));
        }
    }
}
