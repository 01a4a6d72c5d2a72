using Rg.FreshMvvm.PageModels;
using Xamarin.Forms;

namespace Rg.FreshMvvm.Pages
{
    /// <summary>
    /// Page of an RgFreshPageModel: its navigation bar follows IsToolbarShow and the back button
    /// goes to the model first.
    /// </summary>
    public class RgFreshContentPage : ContentPage
    {
        public RgFreshContentPage()
        {
            this.SetBinding(NavigationPage.HasNavigationBarProperty, nameof(RgFreshPageModel.IsToolbarShow));
        }

        protected override bool OnBackButtonPressed()
        {
            if (BindingContext is RgFreshPageModel pageModel && pageModel.OnBackButtonPressed())
                return true;

            return base.OnBackButtonPressed();
        }
    }
}
