/*
 * Code-behind for a compiled XAML page that adds no logic beyond loading its markup.
 */
using Valtevel.Markups;
using Valtevel.Views.Pages.Base;
using Rg.Forms.Effects.ViewsEffects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valtevel.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesPage : BaseContentPage
    {
        public CategoriesPage()
        {
            // Builds the elements declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
