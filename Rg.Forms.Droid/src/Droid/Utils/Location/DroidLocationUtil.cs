using Android.Content;
using Android.Locations;
using Rg.Forms.Utils.Location;
using Xamarin.Forms;

[assembly: Dependency(typeof(Rg.Forms.Droid.Utils.Location.DroidLocationUtil))]

namespace Rg.Forms.Droid.Utils.Location
{
    /// <summary>
    /// Android half of <see cref="LocationUtil"/>: whether the GPS provider is switched on.
    /// </summary>
    public class DroidLocationUtil : ILocationUtil
    {
        public bool IsGpsEnabled()
        {
            var locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider);
        }
    }
}
