namespace Rg.Forms.Enumerables.Buttons.RgButton
{
    /// <summary>
    /// Indicates the text state.
    /// </summary>
    public enum TextUpper
    {
        /// <summary>
        /// Defined in each platform.
        /// </summary>
        DefaultInPlatform = 0,

        /// <summary>
        /// Select the get value of property default action.
        /// </summary>
        Default = 1,

        /// <summary>
        /// Overrides the get value of property and convert to upper.
        /// </summary>
        Upper = 2
    }
}
