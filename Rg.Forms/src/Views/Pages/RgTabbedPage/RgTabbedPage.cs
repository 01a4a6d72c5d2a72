/*
 * Hosts tab pages described by RgTabbedPageConfig objects and draws its own tab bar. The
 * constructor adds an RgTabbedMultiPage as the internal child; that page and its
 * RgTabContainerPage listen to this page's property changes and ChildrenChanged event. Setting
 * CurrentPageConfig swaps the shown page, and editing Children rebuilds the tab views. Children is
 * kept as an observable collection: each change renumbers the configs, keeps a valid selection and
 * marks which config is selected. The tab bar layout calls back into LayoutTabs, which subclasses
 * can override.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Rg.Forms.Data.RgTabbedPage;
using Xamarin.Forms;

namespace Rg.Forms.Views.Pages.RgTabbedPage
{
    /// <summary>
    /// RgTabbedPage implementation using Page with custom tab view.<br/>
    /// Layout:<br/>
    /// ----------------------<br/>
    /// |                    |<br/>
    /// |                    |<br/>
    /// |                    |<br/>
    /// |  Center page       |<br/>
    /// |                    |<br/>
    /// |                    |<br/>
    /// |                    |<br/>
    /// |                    |<br/>
    /// | tab0 | tab1 | tab2 |<br/>
    /// ----------------------<br/>
    /// </summary>
    public class RgTabbedPage : Page, IPageContainer<Page>, IDisposable
    {
        public static readonly BindableProperty TabItemTemplateProperty =
            BindableProperty.Create("TabItemTemplate", typeof(DataTemplate), typeof(RgTabbedPage),
                default(DataTemplate), BindingMode.OneWay);
        /// <summary>
        /// The default -1, like any negative value, makes RgTabbedMultiPage measure the tab bar
        /// instead of using a fixed height.
        /// </summary>
        public static readonly BindableProperty TabBarHeightProperty =
            BindableProperty.Create("TabBarHeight", typeof(double), typeof(RgTabbedPage),
                -1d, BindingMode.OneWay);
        public static readonly BindableProperty TabBarBackgroundColorProperty =
            BindableProperty.Create("TabBarBackgroundColor", typeof(Color), typeof(RgTabbedPage),
                Color.Default, BindingMode.OneWay);
        /// <summary>
        /// Setting this is how a tab is selected; the multi page listens for the change and shows
        /// the config's page.
        /// </summary>
        public static readonly BindableProperty CurrentPageConfigProperty =
            BindableProperty.Create("CurrentPageConfig", typeof(RgTabbedPageConfig), typeof(RgTabbedPage),
                default(RgTabbedPageConfig), BindingMode.OneWay);
        public static readonly BindableProperty IsTabBarVisibleProperty =
            BindableProperty.Create("IsTabBarVisible", typeof(bool), typeof(RgTabbedPage),
                true, BindingMode.OneWay);
        public static readonly BindableProperty TabContainerTemplateProperty =
            BindableProperty.Create("TabContainerTemplate", typeof(ControlTemplate), typeof(RgTabbedPage),
                default(ControlTemplate), BindingMode.OneWay);
        /// <summary>
        /// The coerce and change callbacks make the stored collection raise change notifications
        /// and let this page follow its edits.
        /// </summary>
        public static readonly BindableProperty ChildrenProperty =
            BindableProperty.Create("Children", typeof(ICollection<RgTabbedPageConfig>), typeof(RgTabbedPage),
                default(ICollection<RgTabbedPageConfig>), BindingMode.OneWay,
                propertyChanged: OnChildrenPropertyChanged, coerceValue: CoerceChildrenProperty);

        private readonly RgTabbedMultiPage _multiPage;

        public Page CurrentPage
        {
            get
            {
                return CurrentPageConfig?.Page;
            }
        }

        public DataTemplate TabItemTemplate
        {
            get { return (DataTemplate)GetValue(TabItemTemplateProperty); }
            set { SetValue(TabItemTemplateProperty, value); }
        }
        public double TabBarHeight
        {
            get { return (double) GetValue(TabBarHeightProperty); }
            set { SetValue(TabBarHeightProperty, value); }
        }
        public Color TabBarBackgroundColor
        {
            get { return (Color) GetValue(TabBarBackgroundColorProperty); }
            set { SetValue(TabBarBackgroundColorProperty, value); }
        }
        public RgTabbedPageConfig CurrentPageConfig
        {
            get { return (RgTabbedPageConfig) GetValue(CurrentPageConfigProperty); }
            set { SetValue(CurrentPageConfigProperty, value); }
        }
        public bool IsTabBarVisible
        {
            get { return (bool) GetValue(IsTabBarVisibleProperty); }
            set { SetValue(IsTabBarVisibleProperty, value); }
        }
        public ControlTemplate TabContainerTemplate
        {
            get { return (ControlTemplate) GetValue(TabContainerTemplateProperty); }
            set { SetValue(TabContainerTemplateProperty, value); }
        }
        public ICollection<RgTabbedPageConfig> Children
        {
            get { return (ICollection<RgTabbedPageConfig>) GetValue(ChildrenProperty); }
            set { SetValue(ChildrenProperty, value); }
        }

        /// <summary>
        /// The multi page is created before Children is first set, so its tab container is already
        /// subscribed to ChildrenChanged when the collection starts raising changes.
        /// </summary>
        public RgTabbedPage()
        {
            _multiPage = new RgTabbedMultiPage(this);
            ((IPageController)this).InternalChildren.Add(_multiPage);
            Children = new ObservableCollection<RgTabbedPageConfig>();
        }

        /// <summary>
        /// Raised after each Children change has been renumbered and the selection fixed;
        /// RgTabContainerPage rebuilds its tab views on it.
        /// </summary>
        internal event EventHandler ChildrenChanged;

        public void Dispose()
        {
            if (_multiPage == null)
                return;
            _multiPage.Dispose();
            if (Children is INotifyCollectionChanged)
                ((INotifyCollectionChanged)Children).CollectionChanged -= OnChildrenChanged;
        }

        /// <summary>
        /// Runs after the base notification, so IsSelected flags are updated on every
        /// CurrentPageConfig change, whatever set it.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "CurrentPageConfig")
            {
                OnCurrentPageChanged();
            }
        }

        /// <summary>
        /// The multi page forwards back to the current tab page; the base handling runs only when
        /// that declines.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return _multiPage.SendBackButtonPressed() || base.OnBackButtonPressed();
        }

        /// <summary>
        /// Any non-enumerable value, null included, becomes a new empty collection. An enumerable
        /// without change notifications is copied into an ObservableCollection, so later edits to
        /// the original list are not seen.
        /// </summary>
        private static object CoerceChildrenProperty(BindableObject bindable, object value)
        {
            if (!(value is IEnumerable<RgTabbedPageConfig>))
                return new ObservableCollection<RgTabbedPageConfig>();
            if (!(value is INotifyCollectionChanged))
                return new ObservableCollection<RgTabbedPageConfig>((IEnumerable<RgTabbedPageConfig>)value);
            return value;
        }
        
        private static void OnChildrenPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var tabbedPage = (RgTabbedPage)bindable;
            if (oldvalue is INotifyCollectionChanged)
                ((INotifyCollectionChanged)oldvalue).CollectionChanged -= tabbedPage.OnChildrenChanged;
            if (newvalue is INotifyCollectionChanged)
                ((INotifyCollectionChanged)newvalue).CollectionChanged += tabbedPage.OnChildrenChanged;
            // The new configs are numbered and the selection follows them, as on any change.
            tabbedPage.OnChildrenChanged(newvalue, null);
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Index mirrors the position in Children; for example, after removing the first of
            // three configs the remaining two get 0 and 1.
            int index = 0;
            foreach (RgTabbedPageConfig pageConfig in Children)
            {
                pageConfig.Index = index++;
            }

            var pagelist = Children.ToList();
            // The selection is kept if its config is still present. Otherwise it moves to the
            // first config, or to null when Children is empty, which in turn updates IsSelected
            // and the shown page.
            if (CurrentPageConfig == null || pagelist.IndexOf(CurrentPageConfig) == -1)
            {
                CurrentPageConfig = Children.FirstOrDefault();
            }
            if (ChildrenChanged != null)
                ChildrenChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A config is marked selected only if it equals CurrentPageConfig, so none is marked when
        /// that is null.
        /// </summary>
        private void OnCurrentPageChanged()
        {
            foreach (RgTabbedPageConfig childConfig in Children)
            {
                childConfig.IsSelected = (childConfig == CurrentPageConfig);
            }
        }

        protected virtual void LayoutTab(int index, RgTabbedPageConfig config,
            VisualElement element, Rectangle containerBound)
        {
            int tabsCount = Children?.Count ?? 0;
            // Nothing is placed when there are no configs, which also avoids dividing by zero.
            if (tabsCount == 0)
                return;
            // Tabs share the width equally by position: a 300-wide bar with 3 tabs gives each 100,
            // and the tab at index 2 starts at x 200.
            double width = containerBound.Width / tabsCount;
            double x = width * index;
            var tabbound = new Rectangle(x, containerBound.Y, width, containerBound.Height);
            Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(element, tabbound);
        }

        /// <summary>
        /// Lays each tab view out in child order; override this or LayoutTab to change the tab bar
        /// arrangement.
        /// </summary>
        protected internal virtual void LayoutTabs(Layout<View> container,
            IList<VisualElement> children, Rectangle containerBound)
        {
            for (var index = 0; index < children.Count; index++)
            {
                VisualElement element = children[index];
                var config = GetPageConfigFromTabView(element);
                LayoutTab(index, config, element, containerBound);
            }
        }

        /// <summary>
        /// Reads the config that RgTabContainerPage attached to the tab view, or null if none was
        /// set.
        /// </summary>
        protected RgTabbedPageConfig GetPageConfigFromTabView(Element element)
        {
            return RgTabbedMainLayout.GetTabConfig(element);
        }
    }
}
