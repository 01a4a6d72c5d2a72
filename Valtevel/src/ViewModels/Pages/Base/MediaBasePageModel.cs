/*
 * Base page model that loads the playlist and media list through MediaRestService and exposes a
 * single MediaState for the views. The two lists are static, so a load by any page is seen by
 * every instance. UpdateMediaAsync drives the busy and error flags, whose setters also announce
 * MediaState. After a successful replace it calls OnMediaChanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using Valtevel.Models.Media;
using Valtevel.Models.Rest.Media;
using Valtevel.Models.RestRpc;
using Valtevel.Services.Rest;
using Rg.Forms.Enumerables.StateContainer;
using Xamarin.Forms;

namespace Valtevel.ViewModels.Pages.Base
{
    public abstract class MediaBasePageModel : BasePageModel
    {
        readonly MediaRestService _mediaRestService;
        /// <summary>
        /// Shared by all instances; a failed refresh keeps the previous lists.
        /// </summary>
        static List<PlaylistModel> _playlist;
        static List<MedialistModel> _medialist;
        bool _isMediaUpdating;
        bool _isMediaUpdatingError;

        public ICommand UpdateCommand { get; }

        /// <summary>
        /// Checked in order: an error wins even when data is loaded, and Loading shows only before
        /// any data has arrived, so a refresh over existing data stays Normal.
        /// </summary>
        public States MediaState
		{
			get
			{
				if (IsMediaUpdatingError)
				{
					return States.Error;
				}

				if (!IsMediaLoaded && IsMediaUpdating)
				{
					return States.Loading;
				}

				if (!IsMediaLoaded && !IsMediaUpdating)
				{
					return States.NoData;
				}

				if (IsMediaLoaded)
				{
					return States.Normal;
				}

				return States.Unknown;
			}
		}

        public bool IsMediaLoaded => Playlist != null || Medialist != null;

        public bool IsMediaUpdating
        {
            get => _isMediaUpdating;

	        private set
            {
                if (_isMediaUpdating == value)
                {
                    return;
                }

                _isMediaUpdating = value;
                RaisePropertyChanged(nameof(MediaState));
                RaisePropertyChanged(nameof(IsMediaUpdating));
            }
        }

        public bool IsMediaUpdatingError
        {
            get => _isMediaUpdatingError;

	        private set
            {
                if (_isMediaUpdatingError == value)
                {
                    return;
                }

                _isMediaUpdatingError = value;
                RaisePropertyChanged(nameof(MediaState));
                RaisePropertyChanged(nameof(IsMediaUpdatingError));
            }
        }

        public List<PlaylistModel> Playlist => _playlist;

        public List<MedialistModel> Medialist => _medialist;

     
		protected MediaBasePageModel()
        {
            _mediaRestService = FreshIOC.Container.Resolve<MediaRestService>();
            UpdateCommand = new Command(UpdateMedia);
        }

        protected async void UpdateMedia()
        {
            await UpdateMediaAsync();
        }

        protected async Task UpdateMediaAsync()
        {
            // Guards against overlapping loads; a second call while busy returns at once without
            // waiting for the first.
            if (IsMediaUpdating)
            {
                return;
            }

            IsMediaUpdating = true;
            // Clearing the error first lets MediaState leave Error during a retry, showing Loading
            // or Normal depending on whether data exists.
            IsMediaUpdatingError = false;
            var response = await _mediaRestService.GetPlaylist();

            if (response.IsSuccess)
            {
                var playlistsRestResponse = response.Response.Result;
                _playlist = playlistsRestResponse.Playlists;
                _medialist =  playlistsRestResponse.Medialist;
                RaisePropertyChanged(nameof(Playlist));
                // The hook runs while IsMediaUpdating is still true.
                OnMediaChanged();
            } else
            {
                IsMediaUpdatingError = true;
            }

            IsMediaUpdating = false;
        }

        protected virtual void OnMediaChanged()
        {

        }
    }

}
