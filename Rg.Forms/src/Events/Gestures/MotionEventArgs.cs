using System;
using Rg.Forms.Enumerables.Gestures;
using Xamarin.Forms;

namespace Rg.Forms.Events.Gestures
{
    /// <summary>
    /// One touch event of a <see cref="Rg.Forms.Views.Controls.Gestures.RgGesturesView"/>. The
    /// platform fills Action, the positions and the elements; the view fills the values derived
    /// from the gesture's start and its previous event.
    /// </summary>
    public class MotionEventArgs : EventArgs
    {
        public MotionActions Action { get; set; }

        /// <summary>
        /// Position inside the gestures view.
        /// </summary>
        public Point Position { get; set; }

        public Point ScreenPosition { get; set; }

        public Point StartPosition { get; set; }

        public Point StartScreenPosition { get; set; }

        /// <summary>
        /// Shift on screen since the gesture started.
        /// </summary>
        public Point DeltaPosition { get; set; }

        /// <summary>
        /// Shift on screen since the previous event.
        /// </summary>
        public Point OffsetPosition { get; set; }

        /// <summary>
        /// Distance on screen from the gesture's start.
        /// </summary>
        public double Distance { get; set; }

        public MotionDirection Direction { get; set; }

        public MotionDirection DirectionFromStart { get; set; }

        public MotionDirection StartDirection { get; set; }

        /// <summary>
        /// The element the gesture started on.
        /// </summary>
        public VisualElement OriginElement { get; set; }

        /// <summary>
        /// The element under the finger now.
        /// </summary>
        public VisualElement TargetElement { get; set; }

        public MotionEventArgs Clone()
        {
            return (MotionEventArgs)MemberwiseClone();
        }
    }
}
