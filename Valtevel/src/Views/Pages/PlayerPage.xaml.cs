/*
 * Code-behind for a XAML-compiled page whose constructor only builds its declared markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valtevel.Views.Pages {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class PlayerPage : Base.BaseContentPage {
        public PlayerPage () {
            // Creates the XAML-declared controls; named elements are unset before this call.
            InitializeComponent ();
        }
    }
}
