using Xamarin.Forms;

namespace Valtevel.Views.Controls.Indicators
{
    /// <summary>
    /// A thin progress line; Progress (0..1) and ProgressColor come from Xamarin.Forms' ProgressBar.
    /// </summary>
    public class CustomProgressBar : ProgressBar
    {
    }
}
