/*
 * Drives a TV channel player page that switches between live playback and a time-shifted archive,
 * using the server's schedule to track which program is on. PlayerDateTime is the shared state:
 * DateTime.MaxValue means live, and any other value is the archive position. UpdateProperties,
 * UpdateVideoSource, the seek loop and the program commands all branch on it. UpdateProgram
 * fetches the schedule and the server clock in Init and whenever the media list changes. After
 * that, an OffsetTimer built with a five-second interval advances an archive position and
 * refreshes program progress. Pausing, seeking and program selection rebase that timer, while
 * device rotation and the full-screen command set the requested screen orientation and the status
 * bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Valtevel.Abstractions.Contracts;
using Valtevel.Abstractions.Ui;
using Valtevel.Enums.Screen;
using Valtevel.Events.Timers;
using Valtevel.Models.Analytics.Playlog;
using Valtevel.Models.Lists.Channels;
using Valtevel.Models.Media;
using Valtevel.Models.Rest.Media;
using Valtevel.Resources;
using Valtevel.Services.Analytics;
using Valtevel.Services.Rest;
using Valtevel.Services.Storages;
using Valtevel.Services.Time;
using Valtevel.Services.Timers;
using Valtevel.Services.Url;
using Valtevel.ViewModels.Pages.Base;
using Rg.Forms.Enumerables.Device;
using Rg.Forms.Events.Device;
using Rg.Forms.Extensions.Device;
using Rg.Forms.Extensions.System;
using Rg.Forms.Interfaces.Contracts.Services.Device;
using Rg.Forms.Services.Base;
using Xamarin.Forms;

namespace Valtevel.ViewModels.Pages
{
    public class PlayerPageModel : TabbedChildPageModel
    {
        #region Constants

        /// <summary>
        /// Period given to the OffsetTimer. Each TimerUpdated refreshes both clocks and the program
        /// progress.
        /// </summary>
        private const double TimerInterval = 5000;
        /// <summary>
        /// Delay between seek steps while a backward or fast-forward button is held.
        /// </summary>
        private const double RewindLooperInterval = 500;
        /// <summary>
        /// Seek step of five minutes in milliseconds (300000). With one step every 500 ms, holding
        /// a button moves the position by ten minutes per second.
        /// </summary>
        private const double RewindOffset = 5 * 60 * 1000;

        #endregion

        #region Abstractions

        private readonly MediaRestService _mediaRestService;
        private readonly IDialogs _dialogs;
        private readonly IDeviceOrientationService _deviceOrientationService;
        private readonly UserInfoStorage _userInfoStorage;
        private readonly IStatusBarVisibilityHelper _statusBarVisibilityHelper;
        private readonly ChannelStatisticsService _channelStatisticsService;

        #endregion

        #region Global properties

        /// <summary>
        /// Set through PageOrientation. A change toggles the tab bar and toolbar in
        /// OnPageOrientationChanged.
        /// </summary>
        private Orientation _pageOrientation;

        /// <summary>
        /// Orientation this page requests: User for free rotation, Landscape for full screen, or
        /// whatever the device rotation maps to. UpdateScreenOrientation applies it and derives
        /// status bar visibility from it.
        /// </summary>
        private RequestScreenOrientation _currentScreenOrientation;

        /// <summary>
        /// Server clock built from the schedule reply. It stays null until the first successful
        /// UpdateProgram, which is why timer ticks wait for Programs.
        /// </summary>
        private RealDateTime _realDateTime;
        /// <summary>
        /// Advances the archive position. Its base is reset whenever the position jumps: on seek
        /// release, pause and program selection.
        /// </summary>
        private readonly OffsetTimer _timer;
        /// <summary>
        /// Non-null only while a seek loop runs. StopRewindLooper cancels it and clears it.
        /// </summary>
        private CancellationTokenSource _rewindLooperCancellationTokenSource;

        /// <summary>
        /// Viewing record for the current appearance. ViewIsAppearing creates it, and
        /// ViewIsDisappearing hands it to the statistics service and then clears it.
        /// </summary>
        private PlaylogModel _playlog;

        #endregion

        #region Public properties

        /// <summary>
        /// Computed from the stored favorites list, so its value follows ChannelId rather than
        /// being held here.
        /// </summary>
        public bool IsFavorites
        {
            get { return _userInfoStorage.FavoritesChannelsIds.Contains(ChannelId); }
            set
            {
                if (IsFavorites == value)
                    return;
                // Toggles the channel's membership, then assigns the list back through the storage
                // setter instead of leaving only the in-place change.
                List<int> ids = _userInfoStorage.FavoritesChannelsIds;
                if (ids.Contains(ChannelId))
                {
                    ids.Remove(ChannelId);
                }
                else
                {
                    ids.Add(ChannelId);
                }
                _userInfoStorage.FavoritesChannelsIds = ids;
                RaisePropertyChanged();
            }
        }

        public Orientation PageOrientation
        {
            get { return _pageOrientation; }
            set
            {
                if (_pageOrientation == value)
                    return;
                _pageOrientation = value;
                RaisePropertyChanged();
                // Runs after the change notification, so bindings see the new orientation before
                // the tab bar and toolbar follow it.
                OnPageOrientationChanged();
            }
        }

        public bool IsLive
        {
            get { return _isLive; }
            set
            {
                if (_isLive == value)
                    return;
                _isLive = value;
                RaisePropertyChanged();
            }
        }

        public bool IsArchive
        {
            get { return _isArchive; }
            set
            {
                if (_isArchive == value)
                    return;
                _isArchive = value;
                RaisePropertyChanged();
            }
        }

        public bool IsVideoPlaying
        {
            get { return _isVideoPlaying; }
            set
            {
                if (_isVideoPlaying == value)
                    return;
                _isVideoPlaying = value;
                RaisePropertyChanged();
            }
        }

        public bool IsWrapperPlaying
        {
            get { return _isWrapperPlaying; }
            set
            {
                if (_isWrapperPlaying == value)
                    return;
                _isWrapperPlaying = value;
                RaisePropertyChanged();
                // The wrapper state also sets the video state, and OnWrapperPlayingChanged then
                // starts or freezes the timer.
                IsVideoPlaying = value;
                OnWrapperPlayingChanged();
            }
        }

        public bool IsProgramsVisible
        {
            get { return _isProgramsVisible; }
            set
            {
                if (_isProgramsVisible == value)
                    return;
                _isProgramsVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDescriptionVisible
        {
            get { return _isDescriptionVisible; }
            set
            {
                if (_isDescriptionVisible == value)
                    return;
                _isDescriptionVisible = value;
                RaisePropertyChanged();
            }
        }

        public string VideoSource
        {
            get { return _videoSource; }
            set
            {
                if (string.Equals(_videoSource, value, StringComparison.Ordinal))
                    return;
                _videoSource = value;
                RaisePropertyChanged();
            }
        }

        public int ChannelId
        {
            get { return _channelId; }
            set
            {
                if (_channelId == value)
                    return;
                _channelId = value;
                // IsFavorites is computed from ChannelId, so its binding must be notified as well.
                RaisePropertyChanged(nameof(IsFavorites));
                RaisePropertyChanged();
            }
        }

        public MedialistModel Channel
        {
            get { return _channel; }
            private set
            {
                if (Equals(_channel, value))
                    return;
                _channel = value;
                RaisePropertyChanged();
            }
        }

        public List<PlayerProgramListModel> Programs
        {
            get { return _programs; }
            set
            {
                if (Equals(_programs, value))
                    return;
                _programs = value;
                RaisePropertyChanged();
            }
        }

        public PlayerProgramListModel SelectedProgram
        {
            get { return _selectedProgram; }
            set
            {
                if (Equals(_selectedProgram, value))
                    return;
                _selectedProgram = value;
                RaisePropertyChanged();
            }
        }

        public PlayerProgramListModel ScrollToProgram
        {
            get { return _scrollToProgram; }
            set
            {
                if (Equals(_scrollToProgram, value))
                    return;
                _scrollToProgram = value;
                RaisePropertyChanged();
            }
        }

        public ICommand ProgramSelectedCommand
        {
            get { return _programSelectedCommand; }
            set
            {
                if (Equals(_programSelectedCommand, value))
                    return;
                _programSelectedCommand = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Commands

        public ICommand FullScreenCommand { get; }

        public ICommand BackwardCommand { get; }

        public ICommand FastForwardCommand { get; }

        public ICommand FavoritesCommand { get; }

        #endregion

        #region Time properties

        /// <summary>
        /// Server's current time as last read from _realDateTime, refreshed on each timer tick. It
        /// is the boundary between archive and live.
        /// </summary>
        public DateTime RealDateTime
        {
            get { return _realDateTimeValue; }
            set
            {
                if (Equals(_realDateTimeValue, value))
                    return;
                _realDateTimeValue = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Archive playback position. DateTime.MaxValue is the live marker that the rest of the
        /// class checks.
        /// </summary>
        public DateTime PlayerDateTime
        {
            get { return _playerDateTime; }
            set
            {
                if (Equals(_playerDateTime, value))
                    return;
                _playerDateTime = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Fields

        private bool _isLive;
        private bool _isArchive;
        private bool _isProgramsVisible;
        /// <summary>
        /// Playback starts out marked as playing, with the description shown.
        /// </summary>
        private bool _isWrapperPlaying = true;
        private bool _isVideoPlaying = true;
        private bool _isDescriptionVisible = true;
        private string _videoSource;
        private int _channelId;
        private MedialistModel _channel;
        private List<PlayerProgramListModel> _programs;
        private PlayerProgramListModel _selectedProgram;
        private PlayerProgramListModel _scrollToProgram;
        private ICommand _programSelectedCommand;
        private DateTime _realDateTimeValue;
        private DateTime _playerDateTime;

        #endregion

        #region Constructors

        /// <summary>
        /// Commands and the timer subscription are built once here. The device orientation service
        /// is created directly instead of being passed in.
        /// </summary>
        public PlayerPageModel(
            MediaRestService mediaRestService,
            IDialogs dialogs,
            UserInfoStorage userInfoStorage,
            IStatusBarVisibilityHelper statusBarVisibilityHelper,
            ChannelStatisticsService channelStatisticsService)
        {
            _mediaRestService = mediaRestService;
            _dialogs = dialogs;
            _deviceOrientationService = BaseDependencyInstanceService<IDeviceOrientationService>.CreateInstance();
            _userInfoStorage = userInfoStorage;
            _statusBarVisibilityHelper = statusBarVisibilityHelper;
            _channelStatisticsService = channelStatisticsService;

            FullScreenCommand = new Command(OnFullScreen);
            BackwardCommand = new Command<bool>(OnBackward);
            FastForwardCommand = new Command<bool>(OnFastForward);
            ProgramSelectedCommand = new Command<PlayerProgramListModel>(OnProgramSelected);
            FavoritesCommand = new Command(OnFavorites);

            // The timer is created here but is only started in Init.
            _timer = new OffsetTimer(TimeSpan.FromMilliseconds(TimerInterval));
            _timer.TimerUpdated += OnTimerUpdated;
        }

        #endregion

        #region Methods

        #region Initialization

        /// <summary>
        /// Orientation is reset to free rotation on every initialization. The timer is seeded from
        /// any existing archive position and started, then the channel and its schedule are loaded.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            _currentScreenOrientation = RequestScreenOrientation.User;

            // Only a real archive position becomes the timer's base; the live marker is not
            // passed.
            if (PlayerDateTime != DateTime.MaxValue)
            {
                _timer.SetBaseDateTime(PlayerDateTime);
            }
            StartTimer();

            UpdateChannel();
            UpdateProgram();
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Starts a new viewing record for this appearance and begins listening for device
        /// rotation. ViewIsDisappearing undoes both, so subscribing and unsubscribing stay paired.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            _playlog = new PlaylogModel
            {
                MediaId = ChannelId,
                StartTime = DateTime.Now.ToUnixTimestamp()
            };
            _deviceOrientationService.OrientationChanged += OnDeviceOrientationChanged;
            _deviceOrientationService.StartListening();
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            // The record is cleared after it is handed over, so a second disappearance cannot send
            // it twice.
            if (_playlog != null)
            {
                _playlog.EndTime = DateTime.Now.ToUnixTimestamp();
                _channelStatisticsService.AddPlaylog(_playlog);
                _playlog = null;
            }

            IsVideoPlaying = false;
            // Setting IsWrapperPlaying to false runs OnWrapperPlayingChanged. That freezes a live
            // position at the current server time and stops the timer.
            IsWrapperPlaying = false;
            _deviceOrientationService.StopListening();
            _deviceOrientationService.OrientationChanged -= OnDeviceOrientationChanged;
        }

        #endregion

        #region Orientation

        /// <summary>
        /// In landscape with the program list or description open, back closes both and consumes
        /// the press. In every other case the base handling applies.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            if (IsProgramsVisible || IsDescriptionVisible)
            {
                if (PageOrientation == Orientation.Landscape)
                {
                    IsProgramsVisible = IsDescriptionVisible = false;
                    return true;
                }
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// The base implementation would show the status bar. This page manages it in
        /// UpdateScreenOrientation, based on orientation.
        /// </summary>
        protected override void UpdateElementsVisible()
        {
            // NOP
        }

        /// <summary>
        /// Runs on each appearance through the base class and after every orientation change.
        /// Requests that allow portrait keep the status bar, and landscape-only requests hide it
        /// for full screen.
        /// </summary>
        protected override void UpdateScreenOrientation()
        {
            OrientationService.RequestOrientation = _currentScreenOrientation;
            if (_currentScreenOrientation.HasPortrait())
            {
                _statusBarVisibilityHelper.ShowStatusBar();
            }
            else
            {
                _statusBarVisibilityHelper.HideStatusBar();
            }
        }

        private void OnPageOrientationChanged()
        {
            // Tab bar and toolbar are shown only in portrait.
            IsTabBarVisible = IsToolbarShow = (PageOrientation == Orientation.Portrait);
        }

        /// <summary>
        /// Toggles full screen. User becomes Landscape, and any other request goes back to User,
        /// including ReverseLandscape set by rotation.
        /// </summary>
        private void OnFullScreen()
        {
            if (_currentScreenOrientation == RequestScreenOrientation.User)
            {
                _currentScreenOrientation = RequestScreenOrientation.Landscape;
            }
            else
            {
                _currentScreenOrientation = RequestScreenOrientation.User;
            }
            UpdateScreenOrientation();
        }

        private void OnDeviceOrientationChanged(object sender, DeviceOrientationChangedEventArgs e)
        {
            RequestScreenOrientation orientation = _currentScreenOrientation;
            var deviceOrientation = e.Orientation;
            // Face-up, face-down, upside-down and unknown readings leave the current request
            // unchanged, so laying the device flat does not leave full screen.
            if (deviceOrientation.IsFace() ||
                deviceOrientation == DeviceOrientation.PortraitUpsideDown ||
                deviceOrientation == DeviceOrientation.Unknown)
            {
                return;
            }
            switch (deviceOrientation)
            {
                case DeviceOrientation.Portrait:
                    // Turning the device back to portrait returns to User (free rotation), which
                    // also cancels full screen.
                    orientation = RequestScreenOrientation.User;
                    break;
                // Right and left device rotations map to reverse and normal landscape, so the
                // picture follows the way the device is held.
                case DeviceOrientation.LandscapeRight:
                    orientation = RequestScreenOrientation.ReverseLandscape;
                    break;
                case DeviceOrientation.LandscapeLeft:
                    orientation = RequestScreenOrientation.Landscape;
                    break;
            }
            _currentScreenOrientation = orientation;
            UpdateScreenOrientation();
        }

        #endregion

        #region Navigation

        /// <summary>
        /// A new media list can change the channel record and its schedule, so both are reloaded.
        /// </summary>
        protected override void OnMediaChanged()
        {
            base.OnMediaChanged();
            UpdateChannel();
            UpdateProgram();
        }

        private void UpdateChannel()
        {
            // Channel is null when the media list is missing or has no entry with this id.
            Channel = Medialist?.FirstOrDefault(model => model.Id == ChannelId);
        }

        #endregion

        #region EPG

        /// <summary>
        /// Fetches the schedule from seven days back to three days ahead and wraps each entry for
        /// the list. It then starts the server clock, marks the current program and picks the
        /// stream. The loading dialog is hidden whether or not the reply was usable.
        /// </summary>
        private async void UpdateProgram()
        {
            _dialogs.ShowLoading(AppResources.Loading);
            var response = await _mediaRestService.GetEpg(ChannelId, DateTime.Now.AddDays(-7), DateTime.Now.AddDays(3));
            // The server's current time is required. The local clock is never used for
            // RealDateTime, so a reply without it loads nothing.
            if (response.IsSuccess && response.Response.Result.Now.HasValue)
            {
                EpgRestResponse epgResponse = response.Response.Result;
                Programs = epgResponse.Programs.Select(model => new PlayerProgramListModel(model)).ToList();

                // From here on RealDateTime comes from the server clock, which timer ticks read
                // through _realDateTime.
                _realDateTime = new RealDateTime(epgResponse.Now.Value);
                RealDateTime = _realDateTime.Now;

                UpdateProperties();
                // Chooses the live or archive stream for the current position. This needs Channel
                // to have been set by UpdateChannel.
                UpdateVideoSource();
            }
            _dialogs.HideLoading();
        }

        private void StartTimer()
        {
            _timer.StartTimer();
        }

        private void StopTimer()
        {
            _timer.StopTimer();
        }

        /// <summary>
        /// Ignored until the first schedule arrives. Programs and _realDateTime are assigned
        /// together, so this check also keeps _realDateTime from being read while null.
        /// </summary>
        private void OnTimerUpdated(object sender, OffsetTimerUpdatedEvenArgs e)
        {
            if (Programs == null)
                return;
            // Only an archive position follows the timer; live stays at the marker.
            if (PlayerDateTime != DateTime.MaxValue)
            {
                PlayerDateTime = e.Now;
            }
            RealDateTime = _realDateTime.Now;

            UpdateProperties();
        }

        /// <summary>
        /// The argument is true while the button is held: video pauses and the seek loop steps
        /// back. On release the loop stops, and the timer is rebased and restarted.
        /// </summary>
        private void OnBackward(bool isEnabled)
        {
            IsVideoPlaying = !isEnabled;
            if (isEnabled)
            {
                _timer.StopTimer();
                StartRewindLooper(TimeSpan.FromMilliseconds(-RewindOffset),
                    TimeSpan.FromMilliseconds(RewindLooperInterval));
            }
            else
            {
                StopRewindLooper();
                // A position at or past the server time rebases with DateTime.MinValue. This
                // includes the live marker, which is larger than any time. Otherwise the timer
                // continues from the position reached.
                _timer.SetBaseDateTime(PlayerDateTime >= RealDateTime ? DateTime.MinValue : PlayerDateTime);
                _timer.StartTimer();
            }
        }

        /// <summary>
        /// Works like OnBackward but steps forward. Forward steps that reach the server time switch
        /// playback to live.
        /// </summary>
        private void OnFastForward(bool isEnabled)
        {
            IsVideoPlaying = !isEnabled;
            if (isEnabled)
            {
                _timer.StopTimer();
                StartRewindLooper(TimeSpan.FromMilliseconds(RewindOffset),
                    TimeSpan.FromMilliseconds(RewindLooperInterval));
            }
            else
            {
                StopRewindLooper();
                _timer.SetBaseDateTime(PlayerDateTime >= RealDateTime ? DateTime.MinValue : PlayerDateTime);
                _timer.StartTimer();
            }
        }

        /// <summary>
        /// Moves the position by offset, starting from the server time when live. A forward step
        /// while live does nothing, and any result at or past the server time becomes live.
        /// Example: with the server at 20:00 and the position at 19:58, +5 min gives 20:03, so
        /// playback goes live. From live, −5 min gives 19:55.
        /// </summary>
        public void RewindOffsetTo(TimeSpan offset)
        {
            if (offset > TimeSpan.Zero && PlayerDateTime == DateTime.MaxValue)
                return;
            DateTime dateTime = (PlayerDateTime == DateTime.MaxValue ? RealDateTime : PlayerDateTime) + offset;
            dateTime = dateTime >= RealDateTime ? DateTime.MaxValue : dateTime;
            // Properties and stream change only when the position actually moved, so repeated
            // steps at live don't reload the stream.
            if (PlayerDateTime != dateTime)
            {
                PlayerDateTime = dateTime;
                UpdateProperties();
                UpdateVideoSource();
            }
        }

        /// <summary>
        /// Applies one step at once, then one per interval until StopRewindLooper cancels the token
        /// or clears the field. Starting a new loop first stops any running one.
        /// </summary>
        public async void StartRewindLooper(TimeSpan offset, TimeSpan interval)
        {
            StopRewindLooper();
            _rewindLooperCancellationTokenSource = new CancellationTokenSource();

            RewindOffsetTo(offset);
            while (true)
            {
                try
                {
                    if (_rewindLooperCancellationTokenSource == null)
                        break;
                    // Cancellation during the delay throws TaskCanceledException, which ends the
                    // loop.
                    await Task.Delay(interval, _rewindLooperCancellationTokenSource.Token);
                    RewindOffsetTo(offset);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }
        }

        public void StopRewindLooper()
        {
            // Cancel ends a pending delay, and clearing the field ends the loop at its next null
            // check.
            _rewindLooperCancellationTokenSource?.Cancel();
            _rewindLooperCancellationTokenSource = null;
        }

        /// <summary>
        /// Sets the live and archive flags from PlayerDateTime. Then, for every program, it sets
        /// progress at the playhead and live or archive flags against the server time. The program
        /// under the playhead becomes selected and is scrolled to.
        /// </summary>
        private void UpdateProperties()
        {
            if (Programs == null)
                return;
            DateTime now;
            if (PlayerDateTime == DateTime.MaxValue)
            {
                IsLive = true;
                IsArchive = false;
                now = RealDateTime;
            }
            else
            {
                IsLive = false;
                IsArchive = true;
                now = PlayerDateTime;
            }
            foreach (PlayerProgramListModel model in Programs)
            {
                ProgramModel program = model.Program;
                // The range is half-open: a program ending exactly at now is not current. A
                // zero-length program never matches, so the division below never divides by zero.
                if (program.Start <= now && program.Stop > now)
                {
                    long duration = program.Stop.Ticks - program.Start.Ticks;
                    // Fraction of the program already played. Example: a program from 20:00 to
                    // 21:00 with now at 20:15 gives 15/60 = 0.25.
                    model.Progress = (now.Ticks - program.Start.Ticks) / (double)duration;
                    // Assigns only on a change, so ticks within the same program don't scroll the
                    // list again.
                    if (SelectedProgram != model)
                    {
                        SelectedProgram = ScrollToProgram = model;
                    }
                }
                else
                {
                    model.Progress = 0;
                }
                // These flags compare with the server time, not the playhead. A program airing now
                // is live, one that has ended is archive, and one not yet started is neither.
                if (program.Start <= RealDateTime && program.Stop > RealDateTime)
                {
                    model.IsLive = true;
                    model.InArchive = false;
                }
                else if (program.Start <= RealDateTime)
                {
                    model.IsLive = false;
                    model.InArchive = true;
                }
                else
                {
                    model.IsLive = false;
                    model.InArchive = false;
                }
            }
        }

        /// <summary>
        /// Live plays the channel's Mrl. Archive builds a timeshift URL from the position and the
        /// session id.
        /// </summary>
        private void UpdateVideoSource()
        {
            if (PlayerDateTime == DateTime.MaxValue)
            {
                VideoSource = Channel.Mrl;
            }
            else
            {
                VideoSource = VideoUrlService.GetUrlFromTimeshiftAndStartTime(
                    Channel.TimeshiftUrl,
                    PlayerDateTime,
                    _userInfoStorage.SessionId);
            }
        }

        /// <summary>
        /// Resuming restarts the timer. Pausing while live turns the current server time into an
        /// archive position, so playback resumes from where it stopped. The timer is rebased there
        /// and stopped.
        /// </summary>
        private void OnWrapperPlayingChanged()
        {
            if (IsWrapperPlaying)
            {
                StartTimer();
            }
            else
            {
                if (PlayerDateTime == DateTime.MaxValue)
                {
                    PlayerDateTime = RealDateTime;
                }
                _timer.SetBaseDateTime(PlayerDateTime);
                StopTimer();
            }
            UpdateProperties();
        }

        /// <summary>
        /// Only programs that have already started become selected. Airing and future programs
        /// switch to live, and finished ones play from their start. Example: with the server at
        /// 20:30, a 19:00–20:00 program plays archive from 19:00, and a 20:00–21:00 program goes
        /// live.
        /// </summary>
        private void OnProgramSelected(PlayerProgramListModel programModel)
        {
            if (programModel == null)
                return;

            DateTime currentDateTime = RealDateTime;
            ProgramModel program = programModel.Program;
            if (program.Start <= currentDateTime)
            {
                SelectedProgram = ScrollToProgram = programModel;
            }
            if (program.Stop > currentDateTime)
            {
                PlayerDateTime = DateTime.MaxValue;
                _timer.SetBaseDateTime(DateTime.MinValue);
            }
            else
            {
                PlayerDateTime = program.Start;
                _timer.SetBaseDateTime(PlayerDateTime);
            }
            UpdateVideoSource();
        }

        #endregion

        #region Favorites

        private void OnFavorites()
        {
            IsFavorites = !IsFavorites;
        }

        #endregion
        #endregion
    }
}
