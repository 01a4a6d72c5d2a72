using Rg.Forms.Utils.App;
using Xamarin.Forms;

[assembly: Dependency(typeof(Rg.Forms.Droid.Utils.App.DroidAppUtil))]

namespace Rg.Forms.Droid.Utils.App
{
    /// <summary>
    /// Android half of <see cref="AppUtil"/>: finishes the current activity and those below it.
    /// </summary>
    public class DroidAppUtil : IAppUtil
    {
        public void CloseApp()
        {
            Rg.Forms.Forms.Lifecycle?.CurrentActivity?.FinishAffinity();
        }
    }
}
