using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valtevel.Views.Pages
{
    /// <summary>
    /// The sign-up form of LoginPage. Its template finds its static resources in the page's
    /// resources, so they are given before the XAML loads.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationView : ContentView
    {
        public RegistrationView(ResourceDictionary resources)
        {
            Resources = resources;
            InitializeComponent();
        }
    }
}
