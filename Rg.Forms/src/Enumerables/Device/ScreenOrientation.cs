namespace Rg.Forms.Enumerables.Device
{
    /// <summary>
    /// Screen orientation states.
    /// </summary>
    public enum ScreenOrientation
    {
        /// <summary>
        /// The orientation of the screen cannot be determined.
        /// </summary>
        Unknown,

        /// <summary>
        /// The screen is in portrait mode, with the buttons on the bottom.
        /// </summary>
        Portrait,

        /// <summary>
        /// The screen is in portrait mode, with the buttons on the top.
        /// </summary>
        PortraitUpsideDown,

        /// <summary>
        /// The screen is in landscape mode, with the buttons on the left.
        /// </summary>
        LandscapeLeft,

        /// <summary>
        /// The screen is in landscape mode, with the buttons on the right.
        /// </summary>
        LandscapeRight
    }
}
