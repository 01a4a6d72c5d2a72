using System;

namespace Rg.Forms.Enumerables.Device
{
    /// <summary>
    /// Particular binds that lock the screen orientation.
    /// Requires that these values be <c>&lt;&lt; 1</c> for each subsequent value.
    /// <see href="http://developer.android.com/reference/android/content/pm/ActivityInfo.html#SCREEN_ORIENTATION_LANDSCAPE"/>
    /// </summary>
    [Flags]
    public enum RequestScreenOrientation
    {
        /// <summary>
        /// Each member is a single bit, so values combine with |; Locked is bit 0 and stays
        /// separate from the orientation bits.
        /// </summary>
        Locked = 1 << 0,
        Landscape = 1 << 1,
        Portrait = 1 << 2,
        ReverseLandscape = 1 << 3,
        ReversePortrait = 1 << 4,
        /// <summary>
        /// UserLandscape is 2 | 8 = 10, and FullUser below is 2 | 4 | 8 | 16 = 30.
        /// </summary>
        UserLandscape = Landscape | ReverseLandscape,
        UserPortrait = Portrait | ReversePortrait,
        User = Landscape | Portrait | ReverseLandscape,
        FullUser = UserLandscape | UserPortrait,
    }
}
