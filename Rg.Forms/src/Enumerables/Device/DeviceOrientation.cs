namespace Rg.Forms.Enumerables.Device
{
    /// <summary>
    /// Holds the possible values for the device orientation.
    /// </summary>
    public enum DeviceOrientation
    {
        /// <summary>
        /// The orientation of the device cannot be determined.
        /// </summary>
        Unknown,

        /// <summary>
        /// The device is held in portrait mode, with its buttons at the bottom in the normal position.
        /// </summary>
        Portrait,

        /// <summary>
        /// The device is held in portrait mode, with its buttons at the top.
        /// </summary>
        PortraitUpsideDown,

        /// <summary>
        /// The device is held in landscape mode, with its buttons on the right.
        /// </summary>
        LandscapeLeft,

        /// <summary>
        /// The device is held in landscape mode, with its buttons on the left.
        /// </summary>
        LandscapeRight,

        /// <summary>
        /// The device is lying on its back, with its screen facing upward.
        /// </summary>
        FaceUp,

        /// <summary>
        /// The device is lying on its front, with its screen facing downward.
        /// </summary>
        FaceDown
    }
}
