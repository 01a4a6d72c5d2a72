/*
 * Each page registers itself in the FreshMvvm container as the orientation service when
 * constructed, so code that resolves that interface can request a screen orientation, which is
 * forwarded to this page's base orientation property.
 */
using FreshMvvm;
using Rg.Forms.FreshMvvm.Abstractions.Pages;
using Rg.Forms.Enumerables.Device;

namespace Rg.Forms.FreshMvvm.Views.Pages
{
    /// <summary>
    /// Base class of Fresh implementation of RgOrientationPage.
    /// </summary>
    public class FreshRgOrientationPage: Rg.Forms.Views.Pages.OrientationPage.RgOrientationPage, IFreshRgOrientationService
    {
        public FreshRgOrientationPage():base()
        {
            RegisterService();
        }

        /// <summary>
        /// Registers the service.
        /// </summary>
        private void RegisterService()
        {
            // Registers this page instance itself, so resolving the interface returns this page.
            FreshIOC.Container.Register<IFreshRgOrientationService>(this);
        }

        #region IFreshRgOrientationService

        /// <summary>
        /// The interface exposes only a setter, so orientation can be requested but not read back
        /// through the service.
        /// </summary>
        RequestScreenOrientation IFreshRgOrientationService.RequestOrientation
        {
            set 
            {
                base.RequestOrientation = value;
            }
        }
        #endregion
    }
}
