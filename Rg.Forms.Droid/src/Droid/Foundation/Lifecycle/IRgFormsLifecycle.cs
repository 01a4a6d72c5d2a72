using Android.App;

namespace Rg.Forms.Droid.Foundation.Lifecycle
{
    public interface IRgFormsLifecycle
    {
        /// <summary>
        /// The activity created or resumed last; null once it is destroyed.
        /// </summary>
        Activity CurrentActivity { get; }
    }
}
