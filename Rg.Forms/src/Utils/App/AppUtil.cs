/*
 * Forwards an app-close request to the platform IAppUtil service resolved through
 * DependencyService.
 */
using Xamarin.Forms;

namespace Rg.Forms.Utils.App
{
    public static class AppUtil
    {
        public static void CloseApp()
        {
            DependencyService.Get<IAppUtil>().CloseApp();
        }
    }
}
