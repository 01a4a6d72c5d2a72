using Rg.Forms.Enumerables.Gestures;

namespace Rg.Forms.Extensions.Gestures
{
    public static class MotionExtensions
    {
        /// <summary>
        /// The finger touched the screen.
        /// </summary>
        public static bool IsStarted(this MotionActions action)
        {
            return action == MotionActions.Down;
        }

        /// <summary>
        /// The finger left the screen or the gesture was cancelled.
        /// </summary>
        public static bool IsFinished(this MotionActions action)
        {
            return action == MotionActions.Up || action == MotionActions.Cancel;
        }

        public static bool IsHorizontal(this MotionDirection direction)
        {
            return direction == MotionDirection.Left || direction == MotionDirection.Right;
        }

        public static bool IsVertical(this MotionDirection direction)
        {
            return direction == MotionDirection.Top || direction == MotionDirection.Bottom;
        }
    }
}
