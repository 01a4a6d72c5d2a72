using Rg.Forms.Enumerables.Device;

namespace Rg.Forms.FreshMvvm.Abstractions.Pages
{
    /// <summary>
    /// Requests the screen orientation from page models; FreshRgOrientationPage registers itself as it.
    /// </summary>
    public interface IFreshRgOrientationService
    {
        RequestScreenOrientation RequestOrientation { set; }
    }
}
