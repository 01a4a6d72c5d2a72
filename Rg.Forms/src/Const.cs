namespace Rg.Forms
{
    /// <summary>
    /// Library Constants
    /// </summary>
    internal static class Const
    {
        /// <summary>
        /// A const, so its value is compiled into each place that uses it.
        /// </summary>
        public const string EffectsGroupName = @"Rg.Forms.Effects";
    }
}
