using Rg.Forms.Events.Gestures;
using Rg.Forms.Interfaces.Gestures;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Gestures
{
    /// <summary>
    /// Passes a gestures view's events on to the elements inside it that implement
    /// <see cref="IGesturesViewObserver"/>. The attached flags let an element keep the events from
    /// its ancestors or from the gestures view itself.
    /// </summary>
    public static class RgGesturesNotifier
    {
        /// <summary>
        /// False keeps the gestures view from raising its own events for touches that start
        /// inside this element.
        /// </summary>
        public static readonly BindableProperty ShouldNotifySenderProperty =
            BindableProperty.CreateAttached("ShouldNotifySender", typeof(bool), typeof(RgGesturesNotifier), true);

        /// <summary>
        /// False keeps the ancestors of the touched element from being notified.
        /// </summary>
        public static readonly BindableProperty ShouldNotifyParentsProperty =
            BindableProperty.CreateAttached("ShouldNotifyParents", typeof(bool), typeof(RgGesturesNotifier), true);

        public static bool GetShouldNotifySender(BindableObject view)
        {
            return (bool)view.GetValue(ShouldNotifySenderProperty);
        }

        public static void SetShouldNotifySender(BindableObject view, bool value)
        {
            view.SetValue(ShouldNotifySenderProperty, value);
        }

        public static bool GetShouldNotifyParents(BindableObject view)
        {
            return (bool)view.GetValue(ShouldNotifyParentsProperty);
        }

        public static void SetShouldNotifyParents(BindableObject view, bool value)
        {
            view.SetValue(ShouldNotifyParentsProperty, value);
        }

        internal static void SendTouched(RgGesturesView sender, Element element, MotionEventArgs e)
        {
            (element as IGesturesViewObserver)?.OnTouched(sender, e);
        }

        internal static void SendTapped(RgGesturesView sender, Element element, MotionEventArgs e)
        {
            (element as IGesturesViewObserver)?.OnTapped(sender, e);
        }

        internal static void SendClicked(RgGesturesView sender, Element element, MotionEventArgs e)
        {
            (element as IGesturesViewObserver)?.OnClicked(sender, e);
        }

        internal static void SendLongTapped(RgGesturesView sender, Element element, MotionEventArgs e)
        {
            (element as IGesturesViewObserver)?.OnLongTapped(sender, e);
        }
    }
}
