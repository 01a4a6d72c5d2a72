namespace Rg.Forms.Droid.Helpers
{
    /// <summary>
    /// Converts between device-independent units and pixels with the screen density.
    /// </summary>
    public static class ScreenHelper
    {
        private static float Density => Android.App.Application.Context.Resources.DisplayMetrics.Density;

        public static double ToPixel(double dp)
        {
            return dp * Density;
        }

        public static double FromPixel(double px)
        {
            return px / Density;
        }
    }
}
