namespace Rg.Forms.Enumerables.Gestures
{
    /// <summary>
    /// The type of gesture event a user, interacting with a <see cref="Rg.Forms.Views.Controls.Gestures.RgGesturesView"/> instance.
    /// </summary>
    public enum MotionActions
    {
        /// <summary>
        /// Finger off screen
        /// </summary>
        Up,

        /// <summary>
        /// Finger on screen
        /// </summary>
        Down,

        /// <summary>
        /// Touch a finger to the interface, fixing its move mode.
        /// </summary>
        Move,

        /// <summary>
        /// <see cref="Move"/> completed with only one touch
        /// </summary>
        Click,

        /// <summary>
        /// <see cref="Click"/> retention of the exchange
        /// </summary>
        LongTap,

        /// <summary>
        /// Gesture canceled
        /// </summary>
        Cancel,
    }
}
