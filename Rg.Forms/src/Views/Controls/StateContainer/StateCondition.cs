/*
 * Wraps one child view, which XAML element content assigns to Content.
 */
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.StateContainer
{
    [ContentProperty("Content")]
    public class StateCondition : View
    {
        public View Content { get; set; }
    }
}
