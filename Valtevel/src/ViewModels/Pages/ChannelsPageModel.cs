/*
 * Shows a list of channels in one of three modes and expands a chosen channel into its programme
 * guide. Category mode is used when CategoryId is zero or more and neither flag is set; search
 * mode filters every channel by name; favourites mode uses the ids kept in user storage. The list
 * is rebuilt when the view appears, when media changes and when the search text changes; SetItems
 * keeps the current collection if the channel order is unchanged. Choosing a channel fetches its
 * guide and inserts programme rows under it, and a one-minute timer seeded with the server's time
 * keeps those rows current. Choosing a programme opens the player, asking for a PIN first on
 * channels with an age limit of 18 or more.
 */
using Valtevel.Abstractions.Ui;
using Valtevel.Events.Timers;
using Valtevel.Extensions.List;
using Valtevel.Extensions.Popup;
using Valtevel.Models.Lists.Channels;
using Valtevel.Services.Storages;
using Valtevel.Services.Timers;
using Valtevel.ViewModels.Pages.Base;
using Valtevel.ViewModels.PopupPages;
using Rg.Forms.Data;
using Rg.Forms.Enumerables;
using Rg.FreshMvvm.Extensions;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using Valtevel.Models.RestRpc;
using Valtevel.Models.Rest.Media;
using Valtevel.Models.Media;
using Newtonsoft.Json;
using Valtevel.Resources;
using Valtevel.Services.Rest;

namespace Valtevel.ViewModels.Pages
{
    public class ChannelsPageModel : TabbedChildPageModel
    {
        /// <summary>
        /// Timer interval in milliseconds: 60 * 1000 = 60000, so programme rows refresh once a
        /// minute.
        /// </summary>
        private const int UpdateProgramsPropertiesDelay = 60 * 1000;

        private readonly MediaRestService _mediaRestService;
        private readonly IDialogs _dialogs;
        private readonly UserInfoStorage _userInfoStorage;
        /// <summary>
        /// Its base time is set in StartTimer from the server's reply, and each tick's NewDateTime
        /// is passed to the programme rows; it is paused while the view is hidden.
        /// </summary>
        private readonly RealOffsetTimer _timer;

        /// <summary>
        /// -1 means no category; LoadChannels uses category mode only for values of zero or more.
        /// </summary>
        private int _categoryId = -1;

        private string _searchText;
        private bool _isFavorites;
        private bool _isSearch;
        private PlaylistModel _category;
        private ObservableCollection<RgListData> _items;
        private ChannelListModel _selectedChannelModel;
        private ChannelListModel _scrollToItem;
        private string _title;

       
        /// <summary>
        /// Setting this does not reload by itself; the new id is used the next time LoadChannels
        /// runs.
        /// </summary>
        public int CategoryId
        {
            get { return _categoryId; }
            set
            {
                if (_categoryId == value)
                    return;

                _categoryId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Init reads this flag after base.Init to pick the title, and LoadChannels reads it to
        /// pick the mode.
        /// </summary>
        public bool IsFavorites
        {
            get { return _isFavorites; }
            set
            {
                if (_isFavorites == value)
                    return;

                _isFavorites = value;
                RaisePropertyChanged();
            }
        }


        public bool IsSearch
        {
            get { return _isSearch; }
            set
            {
                if (_isSearch == value)
                    return;

                _isSearch = value;
                RaisePropertyChanged();
            }
        }


        public PlaylistModel Category
        {
            get { return _category; }
            set
            {
                if (Equals(_category, value))
                    return;

                _category = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Holds ChannelListModel rows and, for the one expanded channel, ProgramListModel rows
        /// placed directly after that channel.
        /// </summary>
        public ObservableCollection<RgListData> Items
        {
            get { return _items; }
            set
            {
                if (Equals(_items, value))
                    return;

                _items = value;
                RaisePropertyChanged();
            }
        }


        public ChannelListModel SelectedChannelModel
        {
            get { return _selectedChannelModel; }
            set
            {
                if (Equals(_selectedChannelModel, value))
                    return;

                _selectedChannelModel = value;
                RaisePropertyChanged();
            }
        }


        public ChannelListModel ScrollToItem
        {
            get { return _scrollToItem; }
            set
            {
                if (Equals(_scrollToItem, value))
                    return;

                _scrollToItem = value;
                RaisePropertyChanged();
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Each change reloads the list, even outside search mode; the comparison is ordinal, so a
        /// change of letter case alone also reloads.
        /// </summary>
        public String SearchText
        {
            get { return _searchText; }
            set
            {
                if (string.Equals(_searchText, value, StringComparison.Ordinal))
                    return;

                _searchText = value;
                RaisePropertyChanged();

                LoadChannels();
            }
        }


        #region ItemSelectedCommand

        public ICommand ItemSelectedCommand { get; }

        #endregion


		public ChannelsPageModel(MediaRestService mediaRestService, IDialogs dialogs, UserInfoStorage userInfoStorage)
		{
            _mediaRestService = mediaRestService;
            _dialogs = dialogs;
		    _userInfoStorage = userInfoStorage;

            // Rows of either type arrive here; OnItemSelected sorts them by type.
            ItemSelectedCommand = new Command<RgListData>(OnItemSelected);

            _timer = new RealOffsetTimer();
            _timer.TimerUpdated += OnTimerChanged;
		}

		/// <summary>
		/// Favourites wins if both flags are set; category mode gets its title later, from
		/// LoadChannels.
		/// </summary>
		public override void Init(object initData)
		{
			base.Init(initData);

			if (IsFavorites)
			{
				Title = AppResources.Favorites;
				return;
			}

			if (IsSearch)
			{
				Title = AppResources.Search;
				return;
			}
		}


        /// <summary>
        /// The timer resumes here because ViewIsDisappearing paused it.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            LoadChannels();
            _timer.ResumeTimerUpdating();
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            _timer.PauseTimerUpdating();
        }

        protected override void OnMediaChanged()
        {
            base.OnMediaChanged();

            LoadChannels();
        }

        protected override void UpdateScreenOrientation()
        {
            // Lets the device rotate as the user holds it.
            OrientationService.RequestOrientation = Rg.Forms.Enumerables.Device.RequestScreenOrientation.User;
        }


        /// <summary>
        /// Checks run in this order: category first, then search, then favourites. With no flag set
        /// and a negative CategoryId, nothing changes and Items keeps its old value.
        /// GetCategoryById throws if the id is not in Playlist.
        /// </summary>
        private void LoadChannels()
        {
            if (CategoryId >= 0 && !IsFavorites && !IsSearch)
            {
                Category = GetCategoryById(CategoryId);

                SetItems(GetChannelsByCategory(Category));

                Title = Category.Name;
                return;
            }

            if (IsSearch)
            {
                SetItems(GetAllChannelsFromSearchText(SearchText));
                return;
            }

            if (IsFavorites)
            {
                SetItems(GetAllFavoritesChannel());
                return;
            }
        }

        /// <summary>
        /// Works as a toggle. An expanded channel is collapsed and the timer stopped. Otherwise the
        /// guide is fetched while a loading dialog shows. The channel is captured before the await
        /// so the rows go under the channel that was tapped.
        /// </summary>
        private async void LoadProgramsForSelectedChannel()
        {
            var channel = SelectedChannelModel;

            if (SelectedChannelModel.IsExpand)
            {
                StopTimer();
                RemoveAllProgramsAndCollapseChannel();
            }
            else
            {
                _dialogs.ShowLoading(AppResources.Loading);
                // The guide window spans twelve hours either side of the device clock; the
                // server's own "now" (epgResponse.Now) is what later drives the timer.
                var result = await _mediaRestService.GetEpg(channel.Channel.Id, DateTime.Now.AddHours(-12), DateTime.Now.AddHours(12), null);

                // Clears the rows of any channel expanded earlier, so at most one channel is open
                // and Items holds only channel rows before the insert below.
                RemoveAllProgramsAndCollapseChannel();

                // A reply without the server time opens nothing, because the timer and the live
                // flags both need it.
                if (result.IsSuccess && result.Response.Result.Now != null)
                {
                    channel.IsExpand = true;
                    var epgResponse = result.Response.Result;
                    var epgPrograms = epgResponse.Programs;

                    // With more than five programmes and one airing by the device clock, GetOffset
                    // narrows the list around it with offsets 2 and 2. With five or fewer, or none
                    // airing now, the full list is kept.
                    if (epgPrograms.Count > 5)
                    {
                        var dateTimeNow = DateTime.Now;
                        var currentProgram = epgPrograms.FirstOrDefault(model => model.Start <= dateTimeNow && model.Stop > dateTimeNow);
                        if (currentProgram != null)
                        {
                            epgPrograms = epgPrograms.GetOffset(currentProgram, 2, 2);
                        }
                    }

                    var programs = epgPrograms.Select(model => new ProgramListModel(model)).Cast<RgListData>();

                    // An empty guide opens the player for the channel at once, then clears the
                    // selection and collapses the list. Execution goes on, but with no programmes
                    // the insertion loop below runs zero times.
                    if (programs == null || !programs.Any())
                    {
                        await OpenPlayerPage();
                        SelectedChannelModel = null;

                        RemoveAllProgramsAndCollapseChannel();
                    }

                    // The search runs over channel rows only, which matches positions in Items
                    // because the earlier removal left no programme rows. Example: a channel at
                    // index 3 gets its programmes at 4, 5, 6 and so on.
                    var index = Items.Where(data => data is ChannelListModel).Cast<ChannelListModel>()
                                     .ToList().FindIndex(data => data.Channel.Id == channel.Channel.Id);

                    // programs is a lazy query, so Count and ElementAt run the Select again on
                    // each call.
                    for (var i = 0; i < programs.Count(); i++)
                    {
                        Items.Insert(index + i + 1, programs.ElementAt(i));
                    }

                    // Updates the rows with the server time right away, since the first timer tick
                    // comes a full interval later.
                    SendNeedUpdateProgramsProperties(epgResponse.Now.Value);
                    StartTimer(epgResponse.Now.Value);
                }

                _dialogs.HideLoading();
            }
        }

        /// <summary>
        /// Iterates over a ToList copy because removing from Items while enumerating it would
        /// throw.
        /// </summary>
        private void RemoveAllProgramsAndCollapseChannel()
        {
            foreach (var data in Items.ToList())
            {
                if (data is ProgramListModel)
                    Items.Remove(data);

                if (data is ChannelListModel)
                    ((ChannelListModel)data).IsExpand = false;
            }
        }

        /// <summary>
        /// Passes the time to each programme row's Update; channel rows fail the as-cast and are
        /// skipped.
        /// </summary>
        private void SendNeedUpdateProgramsProperties(DateTime newDateTime)
        {
            foreach (var data in Items)
            {
                (data as ProgramListModel)?.Update(newDateTime);
            }
        }

        /// <summary>
        /// Restarts the timer from the server's time, ticking every UpdateProgramsPropertiesDelay
        /// milliseconds.
        /// </summary>
        private void StartTimer(DateTime currentDateTime)
        {
            StopTimer();

            _timer.StopTimerUpdating();
            _timer.SetBaseDateTime(currentDateTime);
            _timer.StartTimerUpdating(TimeSpan.FromMilliseconds(UpdateProgramsPropertiesDelay));
        }

        private void StopTimer()
        {
            _timer.StopTimerUpdating();
        }


        /// <summary>
        /// Runs on each timer tick and refreshes the programme rows with the tick's time.
        /// </summary>
        private void OnTimerChanged(object sender, TimerUpdatedEventArgs e)
        {
            SendNeedUpdateProgramsProperties(e.NewDateTime);

            var items = Items;
            if (items == null)
                return;

            var hasLiveProgram = items.Any(data => (data as ProgramListModel)?.IsLive ?? false);
        }


		/// <summary>
		/// Throws when Playlist has no category with this id, and the exception propagates out of
		/// LoadChannels.
		/// </summary>
		private PlaylistModel GetCategoryById(int categoryId)
		{
            var category = Playlist.FirstOrDefault(model => model.Id == categoryId);
            if (category == null)
                throw new NullReferenceException($"Playlist is not contain category where id is {categoryId}");

            return category;
		}

        /// <summary>
        /// Returns null while either list is unset, and SetItems then sets Items to null. Channels
        /// come out in Medialist order, not in the order of category.Items.
        /// </summary>
        private ObservableCollection<RgListData> GetChannelsByCategory(PlaylistModel category)
        {
            if (Playlist == null || Medialist == null)
                return null;

            return new ObservableCollection<RgListData>(Medialist
                                                        .Where(channel => category.Items.Any(channelId => channelId == channel.Id))
                                                        .Select(model => new ChannelListModel(model))
                                                        .Cast<RgListData>());
        }

	    /// <summary>
	    /// Matching ignores case through ToLower on both sides. Null or empty text matches every
	    /// channel; otherwise a channel with a null Name never matches.
	    /// </summary>
	    private ObservableCollection<RgListData> GetAllChannelsFromSearchText(string searchText)
	    {
            if (Playlist == null || Medialist == null)
                return null;

	        return new ObservableCollection<RgListData>(Medialist
                                                        .Where(model => string.IsNullOrEmpty(searchText) ||
                                                                        model.Name?.ToLower().Contains(searchText.ToLower()) == true)
                                                        .Select(model => new ChannelListModel(model))
                                                        .Cast<RgListData>());
	    }

        /// <summary>
        /// Keeps Medialist order; the stored favourite ids only decide which channels are included.
        /// </summary>
        private ObservableCollection<RgListData> GetAllFavoritesChannel()
        {
            if (Playlist == null || Medialist == null)
                return null;

            var favorites = _userInfoStorage.FavoritesChannelsIds;

            return new ObservableCollection<RgListData>(Medialist
                                                        .Where(model => favorites.Any(id => model.Id == id))
                                                        .Select(model => new ChannelListModel(model))
                                                        .Cast<RgListData>());
        }


        /// <summary>
        /// Keeps the current collection when both lists hold channels with the same ids in the same
        /// order, which also keeps any expanded programme rows. Otherwise it replaces the
        /// collection, and a null argument always replaces it.
        /// </summary>
        private void SetItems(ObservableCollection<RgListData> items)
        {
            if (Items != null && items != null)
            {
                var old = Items.Where(data => data is ChannelListModel).Cast<ChannelListModel>().ToList();
                var current = items.Where(data => data is ChannelListModel).Cast<ChannelListModel>().ToList();

                // Compares channels position by position; the early return fires only when every
                // position matches, so a list that grows or shrinks at the end is replaced.
                var maxCount = Math.Max(current.Count, old.Count);
                for (var i = 0; i < maxCount; i++)
                {
                    var oldItem = old.ElementAtOrDefault(i);
                    var currentItem = current.ElementAtOrDefault(i);

                    if (currentItem != null && oldItem != null)
                    {
                        if (oldItem.Channel.Id != currentItem.Channel.Id)
                            break;

                        // Example: old ids [1,2,3] and new ids [1,2,3] return at i = 2. Old [1,2]
                        // and new [1,2,3] give maxCount 3, and i = 2 has no old item, so the list
                        // is replaced. Old [1,5] and new [1,2] break at i = 1.
                        if (i == maxCount - 1)
                            return;
                    }
                }
            }

            // Two empty lists give maxCount 0, so they also reach this line and are replaced.
            Items = items;
        }


        /// <summary>
        /// Items that are neither a channel nor a programme are ignored.
        /// </summary>
        private void OnItemSelected(RgListData item)
        {
            var channel = item as ChannelListModel;
            var program = item as ProgramListModel;

            if (channel != null)
            {
                OnChannelSelected(channel);
            }
            else if(program != null)
            {
                OnProgramSelected(program);
            }
        }

        /// <summary>
        /// Tapping the channel that is already expanded collapses it, through the toggle in
        /// LoadProgramsForSelectedChannel.
        /// </summary>
        private void OnChannelSelected(ChannelListModel channel)
        {
            SelectedChannelModel = channel;

            LoadProgramsForSelectedChannel();
        }

        /// <summary>
        /// A programme row can only be tapped after its channel was selected, so
        /// SelectedChannelModel supplies the channel id. A cancelled or failed PIN prompt returns
        /// false and stops the call.
        /// </summary>
        private async void OnProgramSelected(ProgramListModel program)
        {
            if (SelectedChannelModel == null)
                return;


            var isOk = true;
            if (SelectedChannelModel.Channel.AgeLimit >= 18)
                isOk = await (await CoreMethods.PushPopupAsync<RequestPinPopupPageModel>()).GetResult();

            if (!isOk)
                return;

            await CoreMethods.RgPushPageModel<PlayerPageModel>(initModel:
                                                              (model) =>
                                                              {
                                                                  // Live programmes, and those neither live nor
                                                                  // archived, get DateTime.MaxValue, the same value
                                                                  // OpenPlayerPage passes. An archived programme that
                                                                  // is not live starts five seconds after its start
                                                                  // time. SelectedChannelModel is read when this
                                                                  // lambda runs.
                                                                  var playerDateTime = (program.IsLive || (!program.InArchive && !program.IsLive)) ? (DateTime.MaxValue) :
                                                                                     (program.Program.Start.AddSeconds(5));
                                                                  model.ChannelId = SelectedChannelModel.Channel.Id;
                                                                  model.PlayerDateTime = playerDateTime;
                                                              });
        }

        /// <summary>
        /// Opens the player for the selected channel with DateTime.MaxValue; it does nothing if no
        /// channel is selected.
        /// </summary>
        public async Task OpenPlayerPage()
        {
            if (SelectedChannelModel == null)
                return;

            await CoreMethods.RgPushPageModel<PlayerPageModel>(initModel:(model) =>
                                                              {
                                                                  model.ChannelId = SelectedChannelModel.Channel.Id;
                                                                  model.PlayerDateTime = DateTime.MaxValue;
                                                              });
        }
	}
}
