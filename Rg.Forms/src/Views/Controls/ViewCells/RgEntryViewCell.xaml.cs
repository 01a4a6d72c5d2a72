/*
 * Loads the cell's XAML layout, then binds that layout to the cell itself, so its bindings read
 * the cell's own properties.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ReSharper disable once CheckNamespace
namespace Rg.Forms.Views.Controls.ViewCells
{
    public partial class RgEntryViewCell : Base.RgBaseEntryViewCell
    {
        public RgEntryViewCell()
        {
            InitializeComponent();

            Content.BindingContext = this;
        }
    }
}
