/*
 * Event data that carries a volume level together with its lower and upper bounds, all fixed when
 * the object is built.
 */
using System;

namespace Valtevel.Views.Controls.Players.StreamVideoPlayer
{
    public class VolumeChangedEventArgs : EventArgs
    {
        public double MinVolume { get; private set; }
        public double MaxVolume { get; private set; }
        public double Volume { get; private set; }

        /// <summary>
        /// The volume comes first in the arguments, ahead of the minimum and the maximum.
        /// </summary>
        public VolumeChangedEventArgs(double volume, double minVolume, double maxVolume)
        {
            MinVolume = minVolume;
            MaxVolume = maxVolume;
            Volume = volume;
        }
    }
}
