/*
 * Asks the platform ILocationUtil service, resolved through DependencyService, whether GPS is
 * enabled.
 */
using Xamarin.Forms;

namespace Rg.Forms.Utils.Location
{
    public static class LocationUtil
    {
        public static bool IsGpsEnabled()
        {
            return DependencyService.Get<ILocationUtil>().IsGpsEnabled();
        }
    }
}
