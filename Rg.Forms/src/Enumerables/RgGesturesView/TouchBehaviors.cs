namespace Rg.Forms.Enumerables.RgGesturesView
{
    /// <summary>
    /// By default behaviors used when implementing both <see cref="Rg.Forms.Views.Controls.Gestures.RgGesturesView"/>.
    /// </summary>
    public enum TouchBehaviors
    {
        /// <summary>
        /// Disables the defined behaviors.
        /// </summary>
        None = 0,

        /// <summary>
        /// Use the standard given by the platform.
        /// </summary>
        PlatformSpecific = 1,

        /// <summary>
        /// Changes the background color.
        /// </summary>
        Background = 2,

        /// <summary>
        /// Changes the opacity.
        /// </summary>
        Opacity = 3
    }
}
