/*
 * Code-behind for a circular slider whose layout comes from its XAML when it is built.
 */
using Rg.Forms.Views.Controls.Sliders;
using Xamarin.Forms;

namespace Valtevel.Views.Controls.Sliders
{
    public partial class VolumeSlider : RgCircleSlider
    {
        public VolumeSlider()
        {
            InitializeComponent();
        }
    }
}
