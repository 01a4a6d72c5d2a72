/*
 * Wraps a single child page and exposes orientation settings as bindable properties. Assigning
 * CurrentPage through the property, the constructor or XAML content swaps the page held in the
 * internal children. Back-button presses go to that page first. RequestOrientation defaults to
 * User and UseDeviceSensorOrientation to false; nothing in this class reads them, so any effect
 * depends on code that reads these bindable values.
 */
using Rg.Forms.Enumerables.Device;
using Xamarin.Forms;

namespace Rg.Forms.Views.Pages.OrientationPage
{
    /// <summary>
    /// The ContentProperty attribute makes a page nested in XAML become CurrentPage.
    /// </summary>
    [ContentProperty("CurrentPage")]
    public class RgOrientationPage : Page, IPageContainer<Page>
    {
        public static readonly BindableProperty CurrentPageProperty =
            BindableProperty.Create("CurrentPage", typeof(Page), typeof(RgOrientationPage), default(Page), BindingMode.OneWay,
                propertyChanged: OnPageChanged);

        public static readonly BindableProperty RequestOrientationProperty =
            BindableProperty.Create("RequestOrientation", typeof(RequestScreenOrientation), typeof(RgOrientationPage), RequestScreenOrientation.User, BindingMode.OneWay);

        public static readonly BindableProperty UseDeviceSensorOrientationProperty =
            BindableProperty.Create("UseDeviceSensorOrientation", typeof(bool), typeof(RgOrientationPage), false, BindingMode.OneWay);

        public Page CurrentPage
        {
            get { return (Page) GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        public RequestScreenOrientation RequestOrientation
        {
            get { return (RequestScreenOrientation) GetValue(RequestOrientationProperty); }
            set { SetValue(RequestOrientationProperty, value); }
        }

        public bool UseDeviceSensorOrientation
        {
            get { return (bool) GetValue(UseDeviceSensorOrientationProperty); }
            set { SetValue(UseDeviceSensorOrientationProperty, value); }
        }

        /// <summary>
        /// Exposes the explicit IPageController members, such as InternalChildren, on this page.
        /// </summary>
        private IPageController PageController
        {
            get { return this; }
        }

        public RgOrientationPage()
        {
        }

        public RgOrientationPage(Page page)
        {
            CurrentPage = page;
        }

        private static void OnPageChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var orientationPage = (RgOrientationPage)bindable;
            // The previous page is removed, so the wrapped page, if any, is the only internal child.
            orientationPage.PageController.InternalChildren.Clear();
            if (newvalue != null)
                orientationPage.PageController.InternalChildren.Add((Page)newvalue);
        }

        /// <summary>
        /// Gives the wrapped page the first chance to handle back; the base page handling runs only
        /// when there is no page or that page returns false.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage == null)
                return base.OnBackButtonPressed();
            return CurrentPage.SendBackButtonPressed() || base.OnBackButtonPressed();
        }
    }
}
