/*
 * Defines a Xamarin.Forms view for a stream video player through bindable properties. Source flows
 * in from the binding context, IsPlaying can be read and set from either side, and IsLoading only
 * flows out to the bound property, changed through SetLoading.
 */
using Valtevel.Abstractions.Players;
using Xamarin.Forms;

namespace Valtevel.Views.Controls.Players.StreamVideoPlayer
{
    public class StreamVideoPlayer : View, IStreamVideoPlayer
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(string), typeof(StreamVideoPlayer), default(string), BindingMode.OneWay);
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Starts as true and binds OneWayToSource, so the view pushes its loading state out to the
        /// bound property and does not take it from there.
        /// </summary>
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create("IsLoading", typeof(bool), typeof(StreamVideoPlayer), true, BindingMode.OneWayToSource);
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            private set { SetValue(IsLoadingProperty, value); }
        }

        public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create("IsPlaying", typeof(bool), typeof(StreamVideoPlayer), false, BindingMode.TwoWay);
        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        /// <summary>
        /// The only public way to change IsLoading, whose setter is private.
        /// </summary>
        public void SetLoading(bool isLoading)
        {
            IsLoading = isLoading;
        }
    }
}
