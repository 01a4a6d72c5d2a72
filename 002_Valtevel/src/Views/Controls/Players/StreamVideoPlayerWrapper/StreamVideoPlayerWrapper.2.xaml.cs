namespace Valtevel.Views.Controls.Players.StreamVideoPlayerWrapper
{
    #region Usings

    using Enums.Screen;
    using Abstractions.Players;
    using System.Windows.Input;
    using Xamarin.Forms;

    #endregion

    /// <summary>
    /// Stream video player wrapper.
    /// </summary>
    public partial class StreamVideoPlayerWrapper : ContentView
    {
        #region Public fields

        /// <summary>
        /// The title property.
        /// </summary>
        public readonly static BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(StreamVideoPlayerWrapper));

        /// <summary>
        /// The progress property.
        /// </summary>
        public readonly static BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(StreamVideoPlayerWrapper), default(double), coerceValue: OnProgressCoerce);

        /// <summary>
        /// The is live property.
        /// </summary>
        public readonly static BindableProperty IsLiveProperty = BindableProperty.Create(nameof(IsLive), typeof(bool), typeof(StreamVideoPlayerWrapper), default(bool));

        /// <summary>
        /// The is archive property.
        /// </summary>
        public readonly static BindableProperty IsArchiveProperty = BindableProperty.Create(nameof(IsArchive), typeof(bool), typeof(StreamVideoPlayerWrapper), default(bool));

        /// <summary>
        /// The programs content property.
        /// </summary>
        public readonly static BindableProperty ProgramsContentProperty = BindableProperty.Create(nameof(ProgramsContent), typeof(View), typeof(StreamVideoPlayerWrapper));

        /// <summary>
        /// The description content property.
        /// </summary>
        public readonly static BindableProperty DescriptionContentProperty = BindableProperty.Create(nameof(DescriptionContent), typeof(View), typeof(StreamVideoPlayerWrapper));

        /// <summary>
        /// The is programs visible property.
        /// </summary>
        public readonly static BindableProperty IsProgramsVisibleProperty = BindableProperty.Create(nameof(IsProgramsVisible), typeof(bool), typeof(StreamVideoPlayerWrapper), default(bool), BindingMode.TwoWay);

        /// <summary>
        /// The is description visible property.
        /// </summary>
        public readonly static BindableProperty IsDescriptionVisibleProperty = BindableProperty.Create(nameof(IsDescriptionVisible), typeof(bool), typeof(StreamVideoPlayerWrapper), default(bool), BindingMode.TwoWay);

        /// <summary>
        /// The orientation property.
        /// </summary>
        public readonly static BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(Orientation), typeof(StreamVideoPlayerWrapper), Orientation.Portrait);

        /// <summary>
        /// The controller content property.
        /// </summary>
        public readonly static BindableProperty ControllerContentProperty = BindableProperty.Create(nameof(ControllerContent), typeof(View), typeof(StreamVideoPlayerWrapper));

        /// <summary>
        /// The is controls visible property.
        /// </summary>
        public readonly static BindableProperty IsControlsVisibleProperty = BindableProperty.Create(nameof(IsControlsVisible), typeof(bool), typeof(StreamVideoPlayerWrapper), true, BindingMode.TwoWay);

        /// <summary>
        /// The controls auto hide enabled property.
        /// </summary>
        public readonly static BindableProperty IsControlsAutoHideEnabledProperty = BindableProperty.Create(nameof(IsControlsAutoHideEnabled), typeof(bool), typeof(StreamVideoPlayerWrapper), true);

        /// <summary>
        /// The controls auto hide delay property.
        /// </summary>
        public readonly static BindableProperty ControlsAutoHideDelayProperty = BindableProperty.Create(nameof(ControlsAutoHideDelay), typeof(int), typeof(StreamVideoPlayerWrapper), 3000);

        /// <summary>
        /// The controls animation duration property.
        /// </summary>
        public readonly static BindableProperty ControlsAnimationsLengthProperty = BindableProperty.Create(nameof(ControlsAnimationsLength), typeof(uint), typeof(StreamVideoPlayerWrapper), (uint)200);

        /// <summary>
        /// The is controls animations enabled property.
        /// </summary>
        public readonly static BindableProperty IsControlsAnimationsEnabledProperty = BindableProperty.Create(nameof(IsControlsAnimationsEnabled), typeof(bool), typeof(StreamVideoPlayerWrapper), true);

        /// <summary>
        /// The containers animation length property.
        /// </summary>
        public readonly static BindableProperty ContainersAnimationLengthProperty = BindableProperty.Create(nameof(ContainersAnimationLength), typeof(uint), typeof(StreamVideoPlayerWrapper), (uint)200);

        /// <summary>
        /// The is auto hide containers enabled property.
        /// </summary>
        public readonly static BindableProperty IsAutoHideContainersEnabledProperty = BindableProperty.Create(nameof(IsAutoHideContainersEnabled), typeof(bool), typeof(StreamVideoPlayerWrapper), true);

        /// <summary>
        /// The player property.
        /// </summary>
        public readonly static BindableProperty PlayerProperty = BindableProperty.Create(nameof(Player), typeof(IStreamVideoPlayer), typeof(StreamVideoPlayerWrapper), validateValue: OnPlayerValidation, propertyChanged: OnPlayerChanged);

        /// <summary>
        /// The volume property.
        /// </summary>
        public readonly static BindableProperty VolumeProperty = BindableProperty.Create(nameof(Volume), typeof(double), typeof(StreamVideoPlayerWrapper), default(double), BindingMode.TwoWay);

        /// <summary>
        /// The backward command property.
        /// </summary>
        public readonly static BindableProperty BackwardCommandProperty = BindableProperty.Create(nameof(BackwardCommand), typeof(ICommand), typeof(StreamVideoPlayerWrapper));

        /// <summary>
        /// The forward command property.
        /// </summary>
        public readonly static BindableProperty ForwardCommandProperty = BindableProperty.Create(nameof(ForwardCommand), typeof(ICommand), typeof(StreamVideoPlayerWrapper));

        /// <summary>
        /// The change orientation command property.
        /// </summary>
        public readonly static BindableProperty ChangeOrientationCommandProperty = BindableProperty.Create(nameof(ChangeOrientationCommand), typeof(ICommand), typeof(StreamVideoPlayerWrapper));

        /// <summary>
        /// The is playing property.
        /// </summary>
        public readonly static BindableProperty IsPlayingProperty = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(StreamVideoPlayerWrapper), default(bool), BindingMode.TwoWay);

        #endregion
    }
}
