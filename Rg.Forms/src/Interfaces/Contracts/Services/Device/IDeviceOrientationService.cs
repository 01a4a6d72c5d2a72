/*
 * Contract for a disposable service that monitors device orientation: StartListening and
 * StopListening toggle monitoring, shown by IsListening, while OrientationChanged and
 * LastOrientation expose readings that IsLandscape, IsPortrait and IsFace classify.
 */
using System;

using Rg.Forms.Enumerables.Device;
using Rg.Forms.Events.Device;

namespace Rg.Forms.Interfaces.Contracts.Services.Device
{
    public interface IDeviceOrientationService : IDisposable
    {
        event EventHandler<DeviceOrientationChangedEventArgs> OrientationChanged;

        /// <summary>
        /// Checks whether a orientation is currently being monitored..
        /// </summary>
        bool IsListening { get; }

        bool IsUpdatedIfUnknown { get; set; }

        int UpdatingDelay { get; set; }

        DeviceOrientation LastOrientation { get; }

        bool IsLandscape { get; }

        bool IsPortrait { get; }

        bool IsFace { get; }

        void StartListening();
        
        void StopListening();
    }
}
