namespace Rg.Forms.Enumerables.Gestures
{
    /// <summary>
    /// Is used to specify the direction in which a gesture occurred.
    /// </summary>
    public enum MotionDirection
    {
        /// <summary>
        /// None is 0, so default(MotionDirection) means no direction; Left to Bottom take 1 to 4
        /// implicitly, and inserting a member renumbers them.
        /// </summary>
        None = 0,
        /// <summary>
        /// Motion direction from right to left
        /// </summary>
        Left,
        /// <summary>
        /// Motion direction from bottom to top
        /// </summary>
        Top,
        /// <summary>
        /// Motion direction from left to right
        /// </summary>
        Right,
        /// <summary>
        /// Motion direction from top to bottom
        /// </summary>
        Bottom
    }
}
