/*
 * Xamarin.Forms page whose constructor only builds the controls declared in its XAML.
 */
using Xamarin.Forms;

namespace Valtevel.Views.Pages
{
    public partial class ChannelsPage : Base.BaseContentPage
    {
        public ChannelsPage()
        {
            InitializeComponent();
        }
    }
}
