namespace Rg.Forms.Enumerables.ListViews
{
    /// <summary>
    /// To force or not use the default value of the colors.
    /// </summary>
    public enum RgViewCallBackgroundType
    {
        /// <summary>
        /// Supports standard colors.
        /// </summary>
        Soft = 0,

        /// <summary>
        /// Overload standard colors.
        /// </summary>
        Force = 1
    }
}
