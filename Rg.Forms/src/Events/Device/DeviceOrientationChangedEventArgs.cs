/*
 * Carries the device's new orientation to handlers of an orientation change; the value is fixed
 * when the event args are built.
 */
using System;
using Rg.Forms.Enumerables.Device;

namespace Rg.Forms.Events.Device
{
    public class DeviceOrientationChangedEventArgs : EventArgs
    {
        public DeviceOrientation Orientation { get; }

        public DeviceOrientationChangedEventArgs(DeviceOrientation orientation)
        {
            Orientation = orientation;
        }
    }
}
