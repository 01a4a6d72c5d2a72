/*
 * Shows the media categories: on init it loads media through the base class, and picking a
 * category opens the channels page for that category's id. Screen orientation is left to the user
 * rather than fixed.
 */
using System.Windows.Input;
using Valtevel.Models.Media;
using Valtevel.ViewModels.Pages.Base;
using Rg.FreshMvvm.Extensions;
using Rg.Forms.Enumerables;
using Xamarin.Forms;

namespace Valtevel.ViewModels.Pages
{
    public class CategoriesPageModel : MediaBasePageModel
    {
        public ICommand CategorySelectedCommand { get; }

        public CategoriesPageModel()
        {
            CategorySelectedCommand = new Command<PlaylistModel>(OnCategorySelected);
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            UpdateMedia();
        }

        private async void OnCategorySelected(PlaylistModel item)
        {
            // A null selection is ignored, so no page is pushed.
            if (item == null)
                return;

            await CoreMethods.RgPushPageModel<ChannelsPageModel>(model => model.CategoryId = item.Id);
        }

        protected override void UpdateScreenOrientation()
        {
            OrientationService.RequestOrientation = Rg.Forms.Enumerables.Device.RequestScreenOrientation.User;
        }
    }
}
