using System;
using FreshMvvm;
using Valtevel.Abstractions.Contracts;
using Rg.Forms.Enumerables.Device;
using Rg.Forms.FreshMvvm.Abstractions.Pages;
using Rg.FreshMvvm.PageModels;

namespace Valtevel.ViewModels.Pages.Base
{
    /// <summary>
    /// Base page model. On every appearance it re-applies element visibility and then orientation,
    /// and subclasses override those two hooks.
    /// </summary>
    public abstract class BasePageModel : RgFreshPageModel
    {
        #region Abstractions

        private readonly IFreshRgOrientationService _freshRgOrientationService;
        private readonly IStatusBarVisibilityHelper _statusBarVisibilityHelper;

        // ReSharper disable once ConvertToAutoProperty
        public IFreshRgOrientationService OrientationService => _freshRgOrientationService;

        #endregion

        #region Constructors

        protected BasePageModel()
        {
            // Resolved from the FreshMvvm container, so both services must be registered before
            // any page model is constructed.
            _freshRgOrientationService = FreshIOC.Container.Resolve<IFreshRgOrientationService>();
            _statusBarVisibilityHelper = FreshIOC.Container.Resolve<IStatusBarVisibilityHelper>();
        }

        #endregion

        #region Methods

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Visibility is applied before orientation, so overrides that set the status bar from
            // orientation are not undone by the default visibility hook.
            UpdateElementsVisible();
            UpdateScreenOrientation();
        }

        protected virtual void UpdateElementsVisible()
        {
            _statusBarVisibilityHelper.ShowStatusBar();
        }

        protected virtual void UpdateScreenOrientation()
        {
            // Pages default to free rotation. Subclasses that lock orientation override this
            // method.
            _freshRgOrientationService.RequestOrientation = RequestScreenOrientation.User;
        }

        #endregion
    }
}
