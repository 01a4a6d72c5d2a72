/*
 * Stores the Android activity that Init receives as Context, replaces the lifecycle callbacks
 * object that Lifecycle exposes, and then raises Initialized. Context and Lifecycle stay null
 * until Init has run once.
 */
using System;

using Android.Content;
using Android.OS;

using Rg.Forms.Droid.Foundation.Lifecycle;

namespace Rg.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Holds the callbacks object created by the latest Init and is returned by Lifecycle; it
        /// is null before the first Init.
        /// </summary>
        private static RgFormsActivityLifecycleCallbacks _lifecycleCallbacks;

        /// <summary>
        /// Raised at the end of each Init with a null sender, after Context and Lifecycle have been
        /// set.
        /// </summary>
        public static event EventHandler Initialized;

        /// <summary>
        /// Current Android application <see cref="Context"/>, set on initialization.
        /// </summary>
        public static Context Context { get; private set; }

        /// <summary>
        /// Current Android application activity lifecycle
        /// </summary>
        public static IRgFormsLifecycle Lifecycle => _lifecycleCallbacks;

        /// <summary>
        /// Initialize Rg.Forms component
        /// </summary>
        /// <param name="context">Activity context</param>
        /// <param name="bundle">Instance state bundle</param>
        public static void Init(Context context, Bundle bundle)
        {
            LinkRenderersAndServices();
            Context = context;
            // The context must be an Android Activity; any other Context makes this cast throw
            // InvalidCastException after Context has already been assigned.
            RegisterLifecycleCallbacks((Android.App.Activity)context);
            Initialized?.Invoke(null, EventArgs.Empty);
        }

        private static void LinkRenderersAndServices()
        {
            // Renderers
            if (false.Equals(true))
            {
                new Platform.Renderers.RgLabelRenderer();
                new Platform.Renderers.RgEntryRenderer();
                new Platform.Renderers.RgPickerRenderer();
                new Platform.Renderers.RgDatePickerRenderer();
                new Platform.Renderers.RgCheckBoxRenderer();
                new Platform.Renderers.ButtonBarRenderer();
                new Platform.Renderers.RgGesturesViewRenderer();
                new Platform.Renderers.RgListViewRenderer();

                // Effects
                new Platform.Effects.BorderEffect();

                // Services
                new Droid.Utils.App.DroidAppUtil();
                new Droid.Utils.Location.DroidLocationUtil();
            }
        }

        private static void RegisterLifecycleCallbacks(Android.App.Activity activity)
        {
            // On a repeated Init the previous callbacks object is disposed before it is replaced;
            // on the first call the field is null and nothing is disposed.
            _lifecycleCallbacks?.Dispose();

            _lifecycleCallbacks = new RgFormsActivityLifecycleCallbacks(activity);
        }
    }
}
