using Rg.Forms.Events.Gestures;
using Rg.Forms.Views.Controls.Gestures;

namespace Rg.Forms.Interfaces.Gestures
{
    /// <summary>
    /// It provides additional information about methodsplatform.
    /// </summary>
    public interface IGesturesViewObserver
    {
        /// <summary>
        /// Invoked when the screen was touched.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="RgGesturesView"/> instance that fired the event.
        /// </param>
        /// <param name="e">
        /// Motion arguments
        /// </param>
        void OnTouched(RgGesturesView sender, MotionEventArgs e);

        /// <summary>
        /// Invoked when the screen was tapped.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="RgGesturesView"/> instance that fired the event.
        /// </param>
        /// <param name="e">
        /// Motion arguments
        /// </param>
        void OnTapped(RgGesturesView sender, MotionEventArgs e);

        /// <summary>
        /// Invoked when the screen was pressed.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="RgGesturesView"/> instance that fired the event.
        /// </param>
        /// <param name="e">
        /// Motion arguments
        /// </param>
        void OnLongTapped(RgGesturesView sender, MotionEventArgs e);

        /// <summary>
        /// Invoked when the user taps on the screen and releases.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="RgGesturesView"/> instance that fired the event.
        /// </param>
        /// <param name="e">
        /// Motion arguments
        /// </param>
        void OnClicked(RgGesturesView sender, MotionEventArgs e);
    }
}
