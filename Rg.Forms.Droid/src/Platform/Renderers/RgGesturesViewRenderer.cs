/*
 * Reports touches on an RgGesturesView to the element as MotionEventArgs, with positions converted
 * from pixels. With IsDelegation set, each event is caught in DispatchTouchEvent before child
 * views see it; otherwise it arrives through this view's Touch event. CancelsTouchesInView makes
 * dispatch claim the event and report it directly. When the element asks for it, a hit test finds
 * the deepest native view under the finger and maps it to its Forms element. The element found
 * when a gesture starts is remembered for the events that follow.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.Views;
using Android.Views.InputMethods;

using Rg.Forms.Droid.Helpers;
using Rg.Forms.Enumerables.Gestures;
using Rg.Forms.Events.Gestures;
using Rg.Forms.Extensions.Gestures;
using Rg.Forms.Views.Controls.Gestures;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using View = Android.Views.View;

[assembly: ExportRenderer(typeof(RgGesturesView), typeof(Rg.Forms.Platform.Renderers.RgGesturesViewRenderer))]

namespace Rg.Forms.Platform.Renderers
{
    public class RgGesturesViewRenderer : ViewRenderer
    {
        /// <summary>
        /// Set on each event for which IsStarted() is true, and reported as OriginElement on later
        /// events of the same gesture.
        /// </summary>
        private VisualElement _originTouchedElement;

        private RgGesturesView _element => (RgGesturesView)Element;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement is not null)
            {
                Destroy();
            }

            if (e.NewElement is not null)
            {
                // Destroy has already removed any earlier handler, so a renderer reused for a new
                // element keeps a single subscription.
                Touch += OnTouchEv;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removing the handler again after an element change does no harm, because removing a
            // handler that is not attached does nothing.
            Destroy();

            base.Dispose(disposing);
        }

        protected virtual void Destroy()
        {
            Touch -= OnTouchEv;
        }

        private void OnTouchEv(object sender, Android.Views.View.TouchEventArgs e)
        {
            // In delegation mode DispatchTouchEvent has already reported the event, so this check
            // keeps it from being reported twice.
            if (!_element.IsDelegation)
            {
                SendTouch(e.Event);
            }
        }

        public override bool DispatchTouchEvent(Android.Views.MotionEvent e)
        {
            // In delegation mode every event that reaches this view is reported here, before any
            // child can consume it.
            if (_element.IsDelegation)
            {
                SendTouch(e);
            }

            // Returning true claims the event without passing it to the children, and then to this
            // view's own Touch handler, so the touch is reported here.
            if (_element.CancelsTouchesInView)
            {
                if (!_element.IsDelegation)
                {
                    SendTouch(e);
                }
                return true;
            }

            return base.DispatchTouchEvent(e);
        }

        private void SendTouch(Android.Views.MotionEvent e)
        {
            MotionActions? action = null;

            // Any other action value, such as a second finger going down, matches no case and is
            // not reported.
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    action = MotionActions.Down;
                    break;
                case MotionEventActions.Up:
                    // Up also hides the soft keyboard after a short delay; HideKeyboard is not
                    // awaited, so the event is reported first.
                    HideKeyboard();
                    action = MotionActions.Up;
                    break;
                case MotionEventActions.Move:
                    action = MotionActions.Move;
                    break;
                case MotionEventActions.Cancel:
                    action = MotionActions.Cancel;
                    break;
            }

            if (action.HasValue)
            {
                VisualElement originElement = null;
                MotionEventArgs args = new MotionEventArgs();
                args.Action = action.Value;
                // GetX and GetY are relative to this view, while RawX and RawY are relative to the
                // screen; both pairs are converted with ScreenHelper.FromPixel.
                args.Position = new Point(ScreenHelper.FromPixel(e.GetX()), ScreenHelper.FromPixel(e.GetY()));
                args.ScreenPosition = new Point(ScreenHelper.FromPixel(e.RawX), ScreenHelper.FromPixel(e.RawY));

                // Operator precedence groups this as (started && (origin || notify)) || target. A
                // wanted target runs the hit test on every event, while a wanted origin alone runs
                // it only when a gesture starts.
                if (args.Action.IsStarted() && (_element.CalculateOriginElement || _element.NotifyChildrenViews) || _element.CalculateTargetElement)
                {
                    View childView = FindChildAtMotionEvent(e, this);
                    originElement = GetElementFromNativeView(childView);
                }

                if (args.Action.IsStarted())
                {
                    // A starting event always replaces the stored origin, with null when no hit
                    // test ran or nothing was found.
                    _originTouchedElement = originElement;
                }

                if (_element.CalculateTargetElement)
                {
                    args.TargetElement = originElement;
                }

                if (_element.CalculateOriginElement || _element.NotifyChildrenViews)
                {
                    // This can be the element stored at an earlier event, not the one under the
                    // finger now.
                    args.OriginElement = _originTouchedElement;
                }

                _element.SendTouch(args);
            }
        }

        private async void HideKeyboard()
        {
            await Task.Delay(50);

            Xamarin.Forms.Forms.Context.HideKeyboard(((Android.App.Activity)Xamarin.Forms.Forms.Context).Window.DecorView);
        }

        /// <summary>
        /// Descends to the deepest visible view under the raw screen point. Children are checked
        /// from last to first, so the one drawn on top wins. The method returns null when the point
        /// lies outside parent, and parent itself when no child contains the point. A matching
        /// ViewGroup with children is searched in turn, and its result is returned even if none of
        /// its own children match.
        /// </summary>
        private View FindChildAtMotionEvent(Android.Views.MotionEvent e, ViewGroup parent)
        {
            int childCount = parent.ChildCount;

            float rawX = e.RawX;
            float rawY = e.RawY;

            if (!IsPointInsideView(rawX, rawY, parent))
            {
                return null; // touch doesn't fall into this parent
            }

            for (int index = childCount - 1; index >= 0; index--)
            {
                View child = parent.GetChildAt(index);

                if (child.Visibility != ViewStates.Visible || !IsPointInsideView(rawX, rawY, child))
                {
                    continue;
                }

                ViewGroup group = child as ViewGroup;
                if (group is not null && group.ChildCount > 0)
                {
                    return FindChildAtMotionEvent(e, group);
                }

                return child;
            }

            return parent;
        }

        /// <summary>
        /// For example, an unscrolled 100x40 view at screen position (20,300) gives the rect
        /// (20,300)-(120,340). Rect.Contains excludes the right and bottom edges, so x=120 counts
        /// as outside.
        /// </summary>
        private bool IsPointInsideView(double x, double y, View view)
        {
            Android.Graphics.Rect rect = new Android.Graphics.Rect();

            int[] location = new int[2];
            view.GetDrawingRect(rect);
            view.GetLocationOnScreen(location);
            // The drawing rect starts at the view's scroll offset, which the screen location
            // already holds.
            rect.Offset(location[0] - view.ScrollX, location[1] - view.ScrollY);

            return rect.Contains((int)x, (int)y);
        }

        /// <summary>
        /// Walks up the parents until it reaches a view that is a Forms renderer and returns that
        /// renderer's element. Views from FindChildAtMotionEvent lie inside this renderer, which is
        /// a renderer itself, so the walk ends here at the latest. A plain native child therefore
        /// maps to its nearest enclosing Forms element, and a null view gives null.
        /// </summary>
        private VisualElement GetElementFromNativeView(View view)
        {
            View v = view;
            Xamarin.Forms.Platform.Android.IVisualElementRenderer renderer = null;

            while (renderer is null)
            {
                if (v is null)
                {
                    break;
                }

                if (v is Xamarin.Forms.Platform.Android.IVisualElementRenderer)
                {
                    renderer = v as Xamarin.Forms.Platform.Android.IVisualElementRenderer;
                }
                else
                {
                    v = ((View)v.Parent);
                }
            }

            return renderer?.Element;
        }
    }
}
