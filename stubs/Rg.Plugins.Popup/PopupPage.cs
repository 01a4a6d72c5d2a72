// Stand-in for the Rg.Plugins.Popup package (not served here): a page shown over the current page
// through PopupNavigation. The platform (here the host) draws PopupNavigation.Instance.PopupStack
// over the main page, sends a tap outside the popup to SendBackgroundClick and the back button to
// the top popup's SendBackButtonPressed (popping it when that returns false).
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>
        /// A tap outside the popup: true closes it.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        /// <summary>
        /// Not handled by default, so the back button closes the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        /// <summary>
        /// Called by the platform when the area outside the popup is tapped.
        /// </summary>
        public Task SendBackgroundClick()
        {
            return OnBackgroundClicked() ? PopupNavigation.Instance.RemovePageAsync(this) : Task.CompletedTask;
        }
    }
}
