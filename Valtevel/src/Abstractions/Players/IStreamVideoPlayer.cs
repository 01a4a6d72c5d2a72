/*
 * Declares a stream player's source, loading flag and playing flag, which can be observed through
 * property-change notifications.
 */
using System.ComponentModel;

namespace Valtevel.Abstractions.Players
{
    public interface IStreamVideoPlayer : INotifyPropertyChanged
    {
        string Source { get; set; }
        bool IsLoading { get; }
        bool IsPlaying { get; set; }
    }
}
