/*
 * Wraps a stream video player view in an overlay made of a title bar, playback controls, a
 * progress bar and two slide-in panels (programs and description), and arranges them differently
 * for portrait and landscape. Bindable properties carry state in and out, and OnPropertyChanged is
 * the hub: changes to orientation, panel flags, volume and play state relay out the view, animate
 * the panels and restart the auto-hide timer. Touch handlers feed the same paths. Taps toggle play
 * or reveal the controls, and in landscape, drags on the main container slide a panel that snaps
 * open or closed at the halfway mark when the gesture ends. Layout bounds are applied through a
 * callback posted to the main thread, so they take effect after the triggering call returns. The
 * auto-hide timer keeps one cancellation source in a field, and each restart cancels the previous
 * wait before starting a new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Image = Xamarin.Forms.Image;

using Valtevel.Abstractions.Players;
using Valtevel.Enums.Screen;
using Rg.Forms.Events.Gestures;
using Rg.Forms.Extensions.Gestures;
using Rg.Forms.Enumerables.Gestures;
using Rg.Forms.Extensions.Forms;

namespace Valtevel.Views.Controls.Players.StreamVideoPlayerWrapper
{
    [ContentProperty("Player")]
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class StreamVideoPlayerWrapper : ContentView
    {
        /// <summary>
        /// In portrait the player takes this fraction of the height, and the panels fill the
        /// remaining 1 - 0.5 = 0.5 below it.
        /// </summary>
        private const double PlayerPortraitHeightScale = 0.5d;
        private const double ProgramsLandscapeHeightScale = 1d;
        private const double ProgramsLandscapeWidthScale = 0.6d; // Shows 60% of content and 40% of the player
        /// <summary>
        /// In landscape the description panel is anchored to the bottom and takes 35% of the
        /// height.
        /// </summary>
        private const double DescriptionLandscapeHeightScale = 0.35d; 
        /// <summary>
        /// These heights are absolute layout units, not fractions, because the layout flags set in
        /// UpdateConstraints leave height non-proportional for these elements.
        /// </summary>
        private const double ProgressBarHeight = 2d;
        private const double ControlsContainerHeight = 35d;
        private const double TitleContainerHeight = 35d;

        /// <summary>
        /// 3 × 1000 = 3000 ms, the default wait that StartAutoHideTimer passes to Task.Delay before
        /// hiding the controls.
        /// </summary>
        private const int DefaultControlsAutoHideDelay = 3 /* sec */ * 1000 /* ms */;
        /// <summary>
        /// Fade duration in ms for the title, controls and progress bar. It is used only when
        /// IsControlsAnimationsEnabled is true.
        /// </summary>
        private const uint DefaultControlsAnimationsLength = 200;
        private const uint DefaultContainersAnimationLength = 200;

        /// <summary>
        /// Holds the pending auto-hide wait. StartAutoHideTimer replaces it and StopAutoHideTimer
        /// cancels and clears it, so only one wait is reachable through this field at a time.
        /// </summary>
        private CancellationTokenSource _autoHideCancellationTokenSource;
        private double _programsContainerVisibility;
        private double _descriptionContainerVisibility;

        /// <summary>
        /// Sticky for one gesture: once ShouldPreventMainLayoutGestures sets it, every later event
        /// of that gesture is kept from dragging panels, and the finishing event clears it.
        /// </summary>
        private bool _preventGestures;

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            propertyName: "Title",
            returnType: typeof(string),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: null
        );
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Stored values are first clamped to 0..1 by OnProgressCoerce.
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            propertyName: "Progress",
            returnType: typeof(double),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: 0d,
            coerceValue: OnProgressCoerce
        );
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public static readonly BindableProperty IsLiveProperty = BindableProperty.Create(
            propertyName: "IsLive",
            returnType: typeof(bool),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: false
        );

        public bool IsLive
        {
            get { return (bool)GetValue(IsLiveProperty); }
            set { SetValue(IsLiveProperty, value); }
        }

        public static readonly BindableProperty IsArchiveProperty = BindableProperty.Create(
            propertyName: "IsArchive",
            returnType: typeof(bool),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: false
        );

        public bool IsArchive
        {
            get { return (bool)GetValue(IsArchiveProperty); }
            set { SetValue(IsArchiveProperty, value); }
        }

        public static readonly BindableProperty ProgramsContentProperty = BindableProperty.Create(
            propertyName: "ProgramsContent",
            returnType: typeof(View),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: default(View)
        );
        public View ProgramsContent
        {
            get { return (View)GetValue(ProgramsContentProperty); }
            set { SetValue(ProgramsContentProperty, value); }
        }

        public static readonly BindableProperty DescriptionContentProperty = BindableProperty.Create(
            propertyName: "DescriptionContent",
            returnType: typeof(View),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: default(View)
        );
        public View DescriptionContent
        {
            get { return (View)GetValue(DescriptionContentProperty); }
            set { SetValue(DescriptionContentProperty, value); }
        }

        /// <summary>
        /// TwoWay, so a toggle or a drag snap made inside the control flows back to the bound
        /// source. Each change re-animates the programs panel through OnPropertyChanged.
        /// </summary>
        public static readonly BindableProperty IsProgramsVisibleProperty = BindableProperty.Create(
            propertyName: "IsProgramsVisible",
            returnType: typeof(bool),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay
        );
        public bool IsProgramsVisible
        {
            get { return (bool)GetValue(IsProgramsVisibleProperty); }
            set { SetValue(IsProgramsVisibleProperty, value); }
        }

        public static readonly BindableProperty IsDescriptionVisibleProperty = BindableProperty.Create(
            propertyName: "IsDescriptionVisible",
            returnType: typeof(bool),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay
        );
        public bool IsDescriptionVisible
        {
            get { return (bool)GetValue(IsDescriptionVisibleProperty); }
            set { SetValue(IsDescriptionVisibleProperty, value); }
        }

        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(
            propertyName: "Orientation",
            returnType: typeof(Orientation),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: Orientation.Portrait
        );
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }


        public static readonly BindableProperty ControllerContentProperty = BindableProperty.Create(
            propertyName: "ControllerContent",
            returnType: typeof(View),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: null
        );
        public View ControllerContent
        {
            get { return (View)GetValue(ControllerContentProperty); }
            set { SetValue(ControllerContentProperty, value); }
        }

        /// <summary>
        /// TwoWay. ShowControls and HideControls write it, and OnPlayerClicked reads it to choose
        /// between toggling play and revealing the controls.
        /// </summary>
        public static readonly BindableProperty IsControlsVisibleProperty = BindableProperty.Create(
            propertyName: "IsControlsVisible",
            returnType: typeof(bool),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay
        );
        public bool IsControlsVisible
        {
            get { return (bool)GetValue(IsControlsVisibleProperty); }
            set { SetValue(IsControlsVisibleProperty, value); }
        }


        /// <summary>
        /// Defaults to false, so StartAutoHideTimer returns without waiting unless a caller enables
        /// it.
        /// </summary>
        public static readonly BindableProperty IsControlsAutoHideEnabledProperty = BindableProperty.Create(
            propertyName: "IsControlsAutoHideEnabled",
            returnType: typeof(bool),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: false
        );
        public bool IsControlsAutoHideEnabled
        {
            get { return (bool)GetValue(IsControlsAutoHideEnabledProperty); }
            set { SetValue(IsControlsAutoHideEnabledProperty, value); }
        }

        /// <summary>
        /// Milliseconds, passed straight to Task.Delay, which treats -1 as waiting until cancelled
        /// and throws for any other negative value.
        /// </summary>
        public static readonly BindableProperty ControlsAutoHideDelayProperty = BindableProperty.Create(
            propertyName: "ControlsAutoHideDelay",
            returnType: typeof(int),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: DefaultControlsAutoHideDelay
        );
        public int ControlsAutoHideDelay
        {
            get { return (int)GetValue(ControlsAutoHideDelayProperty); }
            set { SetValue(ControlsAutoHideDelayProperty, value); }
        }

        public static readonly BindableProperty ControlsAnimationsLengthProperty = BindableProperty.Create(
            propertyName: "ControlsAnimationsLength",
            returnType: typeof(uint),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: DefaultControlsAnimationsLength
        );
        public uint ControlsAnimationsLength
        {
            get { return (uint)GetValue(ControlsAnimationsLengthProperty); }
            set { SetValue(ControlsAnimationsLengthProperty, value); }
        }


        /// <summary>
        /// Defaults to false, so even ShowControls(false) switches opacity instantly until this is
        /// set.
        /// </summary>
        public static readonly BindableProperty IsControlsAnimationsEnabledProperty = BindableProperty.Create(
            propertyName: "IsControlsAnimationsEnabled",
            returnType: typeof(bool),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: false
        );
        public bool IsControlsAnimationsEnabled
        {
            get { return (bool)GetValue(IsControlsAnimationsEnabledProperty); }
            set { SetValue(IsControlsAnimationsEnabledProperty, value); }
        }


        public static readonly BindableProperty ContainersAnimationLengthProperty = BindableProperty.Create(
            propertyName: "ContainersAnimationLength",
            returnType: typeof(uint),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: DefaultContainersAnimationLength
        );
        public uint ContainersAnimationLength
        {
            get { return (uint)GetValue(ContainersAnimationLengthProperty); }
            set { SetValue(ContainersAnimationLengthProperty, value); }
        }

        public static readonly BindableProperty IsAutoHideContainersEnabledProperty = BindableProperty.Create(
            propertyName: "IsAutoHideContainersEnabled",
            returnType: typeof(bool),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: true
        );
        public bool IsAutoHideContainersEnabled
        {
            get { return (bool)GetValue(IsAutoHideContainersEnabledProperty); }
            set { SetValue(IsAutoHideContainersEnabledProperty, value); }
        }

        /// <summary>
        /// ContentProperty makes a child placed inside the wrapper in XAML land here.
        /// OnPlayerValidation requires the value to be a View, and OnPlayerChanged moves the
        /// PropertyChanged subscription to the new player.
        /// </summary>
        public static readonly BindableProperty PlayerProperty = BindableProperty.Create(
            propertyName: "Player",
            returnType: typeof(IStreamVideoPlayer),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: null,
            validateValue: OnPlayerValidation,
            propertyChanged: OnPlayerChanged
        );
        public IStreamVideoPlayer Player
        {
            get { return (IStreamVideoPlayer)GetValue(PlayerProperty); }
            set { SetValue(PlayerProperty, value); }
        }

        /// <summary>
        /// TwoWay. Any change reveals the controls and restarts auto-hide through
        /// OnPropertyChanged.
        /// </summary>
        public static readonly BindableProperty VolumeProperty = BindableProperty.Create(
           propertyName: "Volume",
           returnType: typeof(double),
           declaringType: typeof(StreamVideoPlayerWrapper),
           defaultValue: 0d,
           defaultBindingMode: BindingMode.TwoWay
        );
	    public double Volume
	    {
	        get { return (double)GetValue(VolumeProperty); }
	        set { SetValue(VolumeProperty, value); }
	    }

        public static readonly BindableProperty BackwardCommandProperty = BindableProperty.Create(
            propertyName: "BackwardCommand",
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: null
        );
        public System.Windows.Input.ICommand BackwardCommand
	    {
            get { return (System.Windows.Input.ICommand)GetValue(BackwardCommandProperty); }
            set { SetValue(BackwardCommandProperty, value); }
        }

        public static readonly BindableProperty ForwardCommandProperty = BindableProperty.Create(
            propertyName: "ForwardCommand",
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: null
        );
        public System.Windows.Input.ICommand ForwardCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(ForwardCommandProperty); }
            set { SetValue(ForwardCommandProperty, value); }
        }

        public static readonly BindableProperty ChangeOrientationCommandProperty = BindableProperty.Create(
            propertyName: "ChangeOrientationCommand",
            returnType: typeof(System.Windows.Input.ICommand),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: null
        );
        public System.Windows.Input.ICommand ChangeOrientationCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(ChangeOrientationCommandProperty); }
            set { SetValue(ChangeOrientationCommandProperty, value); }
        }

        /// <summary>
        /// Toggled by player taps and the play button. While it is false, UpdateAutoHideTimer keeps
        /// the controls shown and starts no timer.
        /// </summary>
        public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create(
            propertyName: "IsPlaying",
            returnType: typeof(bool),
            declaringType: typeof(StreamVideoPlayerWrapper),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay
        );
        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        public StreamVideoPlayerWrapper()
        {
            // Layout flags are fixed once, right after the XAML elements exist. Only the bounds
            // change with orientation, in UpdateLayout.
            InitializeComponent();

            UpdateConstraints();
        }

        /// <summary>
        /// IsControlsVisible has no case in this switch, so the ShowControls and HideControls calls
        /// made here and by the timer never loop back into UpdateAutoHideTimer.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case "Orientation":
                    UpdateStyles();
                    UpdateLayout();

                    // Styles and layout are applied first, then panel positions are reset, and
                    // only then are the controls shown and the timer re-evaluated against the new
                    // orientation.
                    ResetsExpandedContainersPositions();
                    // Passing disableAnimation: false still fades only when
                    // IsControlsAnimationsEnabled is true.
                    ShowControls(disableAnimation: false);
                    UpdateAutoHideTimer();
                    break;

                case "IsControlsAutoHideEnabled":
                case "ControlsAutoHideDelay":
                    UpdateAutoHideTimer();
                    break;

                case "IsProgramsVisible":
                    // The timer update runs after the flag change, so opening a panel in landscape
                    // keeps the controls pinned on screen.
                    AnimateProgramContainerVisibility(IsProgramsVisible);
                    UpdateAutoHideTimer();
                    break;

                case "IsDescriptionVisible":
                    AnimateDescriptionContainerVisibility(IsDescriptionVisible);
                    UpdateAutoHideTimer();
                    break;

                case "Volume":
                    // Volume changes count as user activity: the controls reappear and the hide
                    // countdown starts over.
                    ShowControls(false);
                    UpdateAutoHideTimer();
                    break;

                case "IsPlaying":
                    UpdateAutoHideTimer();
                    break;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // UpdateLayout only posts its work, so the new bounds are applied after
            // base.OnSizeAllocated has finished.
            UpdateLayout();

            base.OnSizeAllocated(width, height);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The batch covers UpdateStyles directly. The layout bounds arrive later, inside
            // UpdateLayout's own batch, because that work is posted.
            BatchBegin();

            UpdateStyles();
            UpdateLayout();

            UpdateAutoHideTimer();

            BatchCommit();
        }

        /// <summary>
        /// Panel IsVisible follows the flags here. Animations and drags set it from the shown
        /// fraction, in Set*ContainerVisibility.
        /// </summary>
        private void UpdateStyles()
        {
            ProgramsContainer.IsVisible = IsProgramsVisible;
            DescriptionContainer.IsVisible = IsDescriptionVisible;
        }

        private void UpdateConstraints()
        {
            // With SizeProportional, width and height are fractions while x and y stay absolute,
            // so bounds (0,0,1,1) fill the parent.
            AbsoluteLayout.SetLayoutFlags(MainContainer, AbsoluteLayoutFlags.SizeProportional);
            AbsoluteLayout.SetLayoutFlags(PlayerContainer, AbsoluteLayoutFlags.SizeProportional);

            // With only width proportional, bounds (0,0,1,35) give a full-width bar 35 units tall
            // at the top.
            AbsoluteLayout.SetLayoutFlags(TitleContainer, AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutFlags(TitleLabel, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutFlags(BadgesContainer, AbsoluteLayoutFlags.PositionProportional);

            // AbsoluteLayout places a proportional y at y × (parent height − child height). The
            // TranslationY values in UpdateLayout correct for that.
            AbsoluteLayout.SetLayoutFlags(ProgressBar, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            AbsoluteLayout.SetLayoutFlags(ControlsContainer, AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

            // With All, every bound is a fraction. For example, (1,0,0.6,1) right-aligns a panel
            // that is 60% wide and full height.
            AbsoluteLayout.SetLayoutFlags(ProgramsContainer, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutFlags(DescriptionContainer, AbsoluteLayoutFlags.All);
        }

        private void UpdateLayout()
        {
            // Posting to the main thread lets OnSizeAllocated and property handlers call this from
            // anywhere, but it means the bounds apply only after the caller returns.
            Device.BeginInvokeOnMainThread(
                () =>
                {
                    const double playerPortraitHeightScale = PlayerPortraitHeightScale;
                    const double playerLandscapeHeightScale = 1d;

                    BatchBegin();

                    AbsoluteLayout.SetLayoutBounds(MainContainer, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutBounds(TitleContainer, new Rectangle(0, 0, 1, TitleContainerHeight));

                    if (Orientation == Orientation.Portrait)
                    {
                        // A y of 1 with height 0.5 anchors the panels to the bottom half, directly
                        // under the player.
                        var contentRectangle = new Rectangle(0, 1, 1, 1 - playerPortraitHeightScale);

                        AbsoluteLayout.SetLayoutBounds(TitleLabel, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                        AbsoluteLayout.SetLayoutBounds(BadgesContainer, new Rectangle(1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

                        AbsoluteLayout.SetLayoutBounds(PlayerContainer, new Rectangle(0, 0, 1, playerPortraitHeightScale));
                        // With parent height H, a y of 0.5 puts the top at 0.5 × (H − 35) = H/2 −
                        // 17.5. Shifting up by 17.5 moves it to H/2 − 35, so the strip's bottom
                        // meets the player's bottom at H/2.
                        ControlsContainer.TranslationY = -ControlsContainerHeight / 2;
                        AbsoluteLayout.SetLayoutBounds(ControlsContainer, new Rectangle(0, playerPortraitHeightScale, 1, ControlsContainerHeight));
                        // 0.5 × (H − 2) = H/2 − 1, and shifting up 35 gives H/2 − 36, so the
                        // 2-unit bar sits on the upper edge of the controls strip, which starts at
                        // H/2 − 35.
                        ProgressBar.TranslationY = -ControlsContainerHeight;
                        AbsoluteLayout.SetLayoutBounds(ProgressBar, new Rectangle(0, playerPortraitHeightScale, 1, ProgressBarHeight));

                        // Margins are cleared so that the landscape insets set in the other branch
                        // do not carry over into portrait.
                        ProgramsContainer.Margin = default(Thickness);
                        AbsoluteLayout.SetLayoutBounds(ProgramsContainer, contentRectangle);
                        DescriptionContainer.Margin = default(Thickness);
                        AbsoluteLayout.SetLayoutBounds(DescriptionContainer, contentRectangle);
                    }
                    else
                    {
                        AbsoluteLayout.SetLayoutBounds(TitleLabel, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                        AbsoluteLayout.SetLayoutBounds(BadgesContainer, new Rectangle(0, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

                        AbsoluteLayout.SetLayoutBounds(PlayerContainer, new Rectangle(0, 0, 1, playerLandscapeHeightScale));
                        // A y of 1 puts the top at H − 35, already bottom-aligned, so no shift is
                        // needed. The reset also removes the portrait offset.
                        ControlsContainer.TranslationY = 0;
                        AbsoluteLayout.SetLayoutBounds(ControlsContainer, new Rectangle(0, 1, 1, ControlsContainerHeight));
                        // (H − 2) − 35 = H − 37, so the bar ends at H − 35, exactly where the
                        // controls strip begins.
                        ProgressBar.TranslationY = -ControlsContainerHeight;
                        AbsoluteLayout.SetLayoutBounds(ProgressBar, new Rectangle(0, 1, 1, ProgressBarHeight));

                        // The bottom margin of 35 keeps the full-height programs panel from
                        // covering the controls strip at the bottom.
                        ProgramsContainer.Margin = new Thickness(0, ProgressBarHeight, 0, ControlsContainerHeight);
                        AbsoluteLayout.SetLayoutBounds(
                            ProgramsContainer,
                            new Rectangle(1, 0, ProgramsLandscapeWidthScale, ProgramsLandscapeHeightScale));

                        // The bottom margin equals the controls height, so the bottom-anchored
                        // description panel ends just above the controls strip.
                        DescriptionContainer.Margin = new Thickness(0, 0, 0, ControlsContainerHeight);
                        AbsoluteLayout.SetLayoutBounds(
                            DescriptionContainer,
                            new Rectangle(0, 1, 1, DescriptionLandscapeHeightScale));
                    }

                    BatchCommit();
                }
            );
        }

        /// <summary>
        /// Clamps to the 0..1 range: 1.4 becomes 1, −0.3 becomes 0, and 0.25 is kept.
        /// </summary>
        private static object OnProgressCoerce(BindableObject bindable, object value)
        {
            return Math.Max(0d, Math.Min(1d, (double)value));
        }

        /// <summary>
        /// Any value that is not a View, including null, throws ArgumentException instead of
        /// returning false, so the error names the required type.
        /// </summary>
        private static bool OnPlayerValidation(BindableObject bindable, object value)
        {
            if (value is View)
                return true;

            throw new ArgumentException(string.Format("{0} must be {1}", "Player", typeof(View).FullName));
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old player to the new one, skipping
        /// whichever side is null, so a replaced player stops calling into this wrapper.
        /// </summary>
        private static void OnPlayerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var wrapper = (StreamVideoPlayerWrapper)bindable;
            var oldPlayer = oldValue as IStreamVideoPlayer;
            var newPlayer = newValue as IStreamVideoPlayer;

            if (oldPlayer != null)
                oldPlayer.PropertyChanged -= wrapper.OnPlayerPropertyChanged;

            if (newPlayer != null)
                newPlayer.PropertyChanged += wrapper.OnPlayerPropertyChanged;
        }

        private void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Writing through the bindable property makes both the TwoWay binding and the IsPlaying
        /// case of OnPropertyChanged run.
        /// </summary>
        private void SetIsPlaying(bool isPlaying)
        {
            IsPlaying = isPlaying;
        }

        private void ReverseIsPlaying()
        {
            SetIsPlaying(!IsPlaying);
        }

        /// <summary>
        /// This is async void, so callers continue before the fade ends. The flag is set first, so
        /// code such as OnPlayerClicked sees the new state at once.
        /// </summary>
        private async void ShowControls(bool disableAnimation = false)
        {
            IsControlsVisible = true;
            await ChangeControlsVisibilityAsync(true, disableAnimation);
        }

        private async void HideControls(bool disableAnimation = false)
        {
            IsControlsVisible = false;
            await ChangeControlsVisibilityAsync(false, disableAnimation);
        }

        /// <summary>
        /// Drives the title, controls and progress bar together, either as parallel fades lasting
        /// ControlsAnimationsLength ms or as an instant opacity switch.
        /// </summary>
        private async Task ChangeControlsVisibilityAsync(bool isVisible, bool disableAnimation = false)
        {
            var length = ControlsAnimationsLength;
            var isAnimated = !disableAnimation && IsControlsAnimationsEnabled;
            var opacity = isVisible ? 1 : 0;

            // Pending fades on all three elements are cancelled first, so a quick hide-then-show
            // does not leave two fades running on the same element.
            TitleContainer.CancelAnimations();
            ControlsContainer.CancelAnimations();
            ProgressBar.CancelAnimations();

            // When showing, IsVisible goes true before the fade so the fade-in can be seen. When
            // hiding, IsVisible goes false only after the fade-out completes.
            if (isVisible)
            {
                TitleContainer.IsVisible = true;
                ControlsContainer.IsVisible = true;
                ProgressBar.IsVisible = true;
            }

            if (isAnimated)
            {
                var titleTask = TitleContainer.FadeTo(opacity, length);
                var controlsTask = ControlsContainer.FadeTo(opacity, length);
                var progressTask = ProgressBar.FadeTo(opacity, length);

                await Task.WhenAll(titleTask, controlsTask, progressTask);
            }
            else
            {
                TitleContainer.Opacity = opacity;
                ControlsContainer.Opacity = opacity;
                ProgressBar.Opacity = opacity;
            }

            if (!isVisible)
            {
                TitleContainer.IsVisible = false;
                ControlsContainer.IsVisible = false;
                ProgressBar.IsVisible = false;
            }
        }

        /// <summary>
        /// For example, while playing in landscape with the programs panel open, the controls stay
        /// shown and no timer runs. Closing the panel starts the timer, and the controls hide after
        /// ControlsAutoHideDelay.
        /// </summary>
        private void UpdateAutoHideTimer()
        {
            StopAutoHideTimer();

            if (!IsPlaying || ((IsProgramsVisible || IsDescriptionVisible) && Orientation == Orientation.Landscape))
            {
                ShowControls(false);
                return;
            }

            StartAutoHideTimer();
        }

        private async void StartAutoHideTimer()
        {
            // Stopping again here means this method by itself guarantees that any earlier wait is
            // cancelled before a new source replaces the field.
            StopAutoHideTimer();

            if (!IsControlsAutoHideEnabled)
                return;

            _autoHideCancellationTokenSource = new CancellationTokenSource();

            try
            {
                // A cancel from StopAutoHideTimer raises OperationCanceledException, which is
                // swallowed below, so HideControls runs only after a full, uncancelled wait.
                await Task.Delay(ControlsAutoHideDelay, _autoHideCancellationTokenSource.Token);
                HideControls(false);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void StopAutoHideTimer()
        {
            // Clearing the field after Cancel turns repeated calls into no-ops through this null
            // check.
            if (_autoHideCancellationTokenSource != null)
            {
                _autoHideCancellationTokenSource.Cancel();
                _autoHideCancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Handles every motion event on the main container in order: timer pause and resume, a
        /// gesture-exclusion check, then panel dragging in landscape and a snap on release.
        /// </summary>
        private void OnMainContainerTouched(object sender, MotionEventArgs e)
        {
            // Pausing on touch start keeps the controls from hiding mid-touch. Release
            // re-evaluates through UpdateAutoHideTimer, which may restart the countdown.
            if (e.Action.IsStarted())
                StopAutoHideTimer();
            else if (e.Action.IsFinished())
                UpdateAutoHideTimer();

            if (ShouldPreventMainLayoutGestures(e))
                return;

            // Panels are dragged only in landscape. In portrait they open and close only through
            // their flags.
            if (Orientation == Orientation.Portrait)
                return;

            // Once a drag has a direction, running panel animations are cancelled so they cannot
            // overwrite the dragged position.
            if (e.StartDirection != default(MotionDirection))
                StopAllExpandedContainersAnimations();

            // The direction fixed at the gesture's start picks a single panel, so a diagonal drag
            // moves only one of them.
            if (e.StartDirection.IsHorizontal())
                MoveProgramsContainer(e.OffsetPosition.X);
            else if (e.StartDirection.IsVertical())
                MoveDescriptionContainer(e.OffsetPosition.Y);

            if (e.Action.IsFinished())
            {
                if (e.StartDirection.IsHorizontal())
                {
                    // A horizontal gesture only concerns the programs panel, so returning here
                    // skips the description snap.
                    UpdateProgramContainerVisibleFromCurrentVisibility();
                    return;
                }

                if (e.StartDirection.IsVertical())
                    UpdateDescriptionContainerVisibleFromCurrentVisibility();
            }
        }

        private void OnPlayerTouched(object sender, MotionEventArgs e)
        {
            // Only a move of Distance 30 or more while the controls are hidden reveals them, so
            // small jitters during a touch are ignored.
            if (e.Action == MotionActions.Move && !IsControlsVisible && e.Distance >= 30d)
                ShowControls(false);
        }

        private void OnPlayerClicked(object sender, MotionEventArgs e)
        {
            // Tapping works in two steps: with the controls hidden, the first tap only reveals
            // them, and a tap while they are visible toggles playback.
            if (IsControlsVisible)
            {
                ReverseIsPlaying();
                return;
            }

            ShowControls(false);
        }

        /// <summary>
        /// Returns true when the event must not drag panels: for a gesture that began inside
        /// ControllerContent, or a vertical one that began inside either panel.
        /// </summary>
        private bool ShouldPreventMainLayoutGestures(MotionEventArgs e)
        {
            var originElement = e.OriginElement;

            // The finishing event of a blocked gesture is still blocked, and it resets the flag
            // for the next gesture.
            if (e.Action.IsFinished() && _preventGestures)
            {
                _preventGestures = false;
                return true;
            }

            if (_preventGestures)
                return true;

            // At this point the flag is false, so an event without an origin element is never
            // blocked.
            if (originElement == null)
                return _preventGestures;

            // Vertical drags that start inside a panel are left to the panel's own content.
            // Horizontal drags there still reach the programs panel.
            if (EqualsElementOrParents(originElement, ControllerContent))
                _preventGestures = true;
            else if (EqualsElementOrParents(originElement, ProgramsContainer) && e.StartDirection.IsVertical())
                _preventGestures = true;
            else if (EqualsElementOrParents(originElement, DescriptionContainer) && e.StartDirection.IsVertical())
                _preventGestures = true;

            return _preventGestures;
        }

        private void OnPlayButtonClicked(object sender, MotionEventArgs e)
        {
            ReverseIsPlaying();
        }

        private void OnBackwardTapped(object sender, MotionEventArgs e)
        {
            // The command receives true when the press starts and false when it ends, and null
            // commands are skipped.
            if (e.Action.IsStarted())
                BackwardCommand?.ExecuteIfCan(true);
            else if (e.Action.IsFinished())
                BackwardCommand?.ExecuteIfCan(false);
        }

        private void OnForwardTapped(object sender, MotionEventArgs e)
        {
            if (e.Action.IsStarted())
                ForwardCommand?.ExecuteIfCan(true);
            else if (e.Action.IsFinished())
                ForwardCommand?.ExecuteIfCan(false);
        }

        private void OnProgramsButtonClicked(object sender, MotionEventArgs e)
        {
            // Only the flag is toggled here. The panel animation and timer update follow from
            // OnPropertyChanged.
            IsProgramsVisible = !IsProgramsVisible;
        }

        private void OnDescriptionButtonClicked(object sender, MotionEventArgs e)
        {
            IsDescriptionVisible = !IsDescriptionVisible;
        }

        /// <summary>
        /// Snaps at the halfway mark: a drag left at 0.7 opens the panel and one at 0.4 closes it.
        /// A changed flag animates through OnPropertyChanged. An unchanged flag raises no change,
        /// so AnimateExpandedContainersToCurrentState finishes the partial drag instead.
        /// </summary>
        private void UpdateProgramContainerVisibleFromCurrentVisibility()
        {
            var visibility = GetProgramsContainerVisibility();
            var wasVisible = IsProgramsVisible;
            var isVisible = visibility >= 0.5;

            IsProgramsVisible = isVisible;

            if (wasVisible == isVisible)
                AnimateExpandedContainersToCurrentState();
        }

        private void UpdateDescriptionContainerVisibleFromCurrentVisibility()
        {
            var visibility = GetDescriptionContainerVisibility();
            var wasVisible = IsDescriptionVisible;
            var isVisible = visibility >= 0.5;

            // The flag is written inside a layout batch. The equal-value case below is handled the
            // same way as for programs.
            BatchBegin();
            IsDescriptionVisible = isVisible;
            BatchCommit();

            if (wasVisible == isVisible)
                AnimateExpandedContainersToCurrentState();
        }

        private void StopAllExpandedContainersAnimations()
        {
            ProgramsContainer.CancelAnimations();
            DescriptionContainer.CancelAnimations();
        }

        /// <summary>
        /// Each panel left part-way (between 0 and 1) is animated toward its current flag, and the
        /// method waits for them.
        /// </summary>
        private async void AnimateExpandedContainersToCurrentState()
        {
            var tasks = new List<Task>();
            var programsVisibility = GetProgramsContainerVisibility();
            var descriptionVisibility = GetDescriptionContainerVisibility();

            if (programsVisibility > 0d && programsVisibility < 1d)
                tasks.Add(AnimateProgramContainerVisibility(IsProgramsVisible));

            if (descriptionVisibility > 0d && descriptionVisibility < 1d)
                tasks.Add(AnimateDescriptionContainerVisibility(IsDescriptionVisible));

            // An empty list, as when both panels rest at exactly 0 or 1, completes immediately.
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Returns a task that completes when the programs animation ends or is cancelled. Starting
        /// from the current fraction lets a reversal continue from where the panel is: going from
        /// 0.3 to 1 covers only that span, over ContainersAnimationLength ms.
        /// </summary>
        private Task AnimateProgramContainerVisibility(bool isVisible)
        {
            var container = ProgramsContainer;
            var taskCompletionSource = new TaskCompletionSource<int>();

            // Opening calls HideDescriptionContainerIfNeed before the animation starts. Closing
            // leaves the description panel alone.
            if (isVisible)
                HideDescriptionContainerIfNeed();

            container.CancelAnimations();

            var start = GetProgramsContainerVisibility();
            var end = isVisible ? 1 : 0;

            // Frames come every 16 ms with CubicOut easing. The finished callback sets the result
            // whether or not the animation was cancelled, so awaiting callers never hang on an
            // interrupted animation.
            container.Animate(
                "Visibility",
                value => SetProgramsContainerVisibility(value),
                start,
                end,
                16,
                ContainersAnimationLength,
                Easing.CubicOut,
                (value, cancelled) => taskCompletionSource.TrySetResult(0));

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Mirrors AnimateProgramContainerVisibility with the two panels' roles swapped: opening
        /// the description panel calls HideProgramsContainerIfNeed first.
        /// </summary>
        private Task AnimateDescriptionContainerVisibility(bool isVisible)
        {
            var container = DescriptionContainer;
            var taskCompletionSource = new TaskCompletionSource<int>();

            if (isVisible)
                HideProgramsContainerIfNeed();

            container.CancelAnimations();

            var start = GetDescriptionContainerVisibility();
            var end = isVisible ? 1 : 0;

            container.Animate(
                "Visibility",
                value => SetDescriptionContainerVisibility(value),
                start,
                end,
                16,
                ContainersAnimationLength,
                Easing.CubicOut,
                (value, cancelled) => taskCompletionSource.TrySetResult(0));

            return taskCompletionSource.Task;
        }
    }
}
