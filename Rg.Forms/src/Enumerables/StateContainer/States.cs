namespace Rg.Forms.Enumerables.StateContainer
{
    /// <summary>
    /// The state to show.
    /// </summary>
    public enum States
    {
        /// <summary>
        /// If loading is shown.
        /// </summary>
        Loading = 0,

        /// <summary>
        /// When the no state is displayed.
        /// </summary>
        Normal = 1,

        /// <summary>
        /// When an exception is displayed.
        /// </summary>
        Error = 2,

        /// <summary>
        /// When the internet fails.
        /// </summary>
        NoInternet = 3,

        /// <summary>
        /// When data is not found.
        /// </summary>
        NoData = 4,

        /// <summary>
        /// When the state cannot be told; no view is shown.
        /// </summary>
        Unknown = 5
    }
}
