/*
 * Tracks the current activity by listening to the whole application's activity lifecycle. The
 * constructor sets the given activity as current and starts listening, so the value is set before
 * any callback arrives. Creation and resumption each replace the value, and destruction clears it
 * only when the destroyed activity is the one held.
 */
using Android.App;
using Android.OS;

namespace Rg.Forms.Droid.Foundation.Lifecycle
{
    /// <summary>
    /// Registered with the activity's application on creation and unregistered on dispose; keeps
    /// the current activity.
    /// </summary>
    public class RgFormsActivityLifecycleCallbacks : Java.Lang.Object, Application.IActivityLifecycleCallbacks, IRgFormsLifecycle
    {
        /// <summary>
        /// Kept so that Dispose unregisters from the same application object the constructor
        /// registered with.
        /// </summary>
        private readonly Application _application;

        public RgFormsActivityLifecycleCallbacks(Activity activity)
        {
            CurrentActivity = activity;
            _application = activity.Application;
            _application.RegisterActivityLifecycleCallbacks(this);
        }

        public Activity CurrentActivity { get; private set; }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CurrentActivity = activity;
        }

        public void OnActivityResumed(Activity activity)
        {
            CurrentActivity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
            // If A is destroyed after B has been resumed over it, B stays current.
            if (CurrentActivity == activity)
            {
                CurrentActivity = null;
            }
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        /// <summary>
        /// The application keeps calling back into this object until it is unregistered, and that
        /// happens only on an explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _application.UnregisterActivityLifecycleCallbacks(this);
            }

            base.Dispose(disposing);
        }
    }
}
