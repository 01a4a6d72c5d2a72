using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Base
{
    /// <summary>
    /// Base of the library's content controls.
    /// </summary>
    public class RgControlView : ContentView
    {
    }
}
