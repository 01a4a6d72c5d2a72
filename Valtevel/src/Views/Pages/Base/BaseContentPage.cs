/*
 * Works out whether the page is taller than it is wide each time it is given a size, and publishes
 * the result through a bindable property that pushes the value out to whatever is bound to it.
 */
using Valtevel.Enums.Screen;
using Xamarin.Forms;
using Rg.FreshMvvm.Pages;

namespace Valtevel.Views.Pages.Base
{
    public class BaseContentPage : RgFreshContentPage
    {   public static readonly BindableProperty PageOrientationProperty = BindableProperty.Create(
           nameof(PageOrientation),
           typeof(Orientation),
           typeof(BaseContentPage),
           Orientation.Portrait,
           BindingMode.OneWayToSource);

        public Orientation PageOrientation
        {
            get { return (Orientation)GetValue(PageOrientationProperty); }
            // Only the page's own sizing sets this.
            private set
            {
                SetValue(PageOrientationProperty, value);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A square size, such as 400 by 400, counts as Landscape.
            PageOrientation = height > width
                ? Orientation.Portrait
                : Orientation.Landscape;
        }


    }
}
