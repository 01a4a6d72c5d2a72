/*
 * Turns platform touch events into gesture events. SendTouch receives each Down, Move, Up or
 * Cancel, measures it against the Down point and the previous point, fills in distance, deltas and
 * directions, and hands it to OnTouch. OnTouch derives a Tapped sequence (Down, then either Cancel
 * or Up), a Click on Up when no long tap fired, and a LongTap from a delay started at Down. Each
 * event goes first through RgGesturesNotifier to the elements between the touched element and this
 * view, and then, if they allow it, to this view's hook, event and command. Position and direction
 * state is reset on Up or Cancel.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Forms.Enumerables.Gestures;
using Rg.Forms.Events.Gestures;
using Rg.Forms.Extensions.Forms;
using Rg.Forms.Platform.Renderers;
using Rg.Forms.Views.Controls.Base;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace Rg.Forms.Views.Controls.Gestures
{
    /// <summary>
    /// The RenderWith attribute makes Xamarin.Forms draw this view with _RgGesturesViewRenderer.
    /// </summary>
    [RenderWith(typeof(_RgGesturesViewRenderer))]
    public class RgGesturesView : RgControlView
    {
        public static readonly BindableProperty TouchedCommandProperty =
            BindableProperty.Create(nameof(TouchedCommand), typeof(ICommand), typeof(RgGesturesView), null);

        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(RgGesturesView), null);

        public static readonly BindableProperty ClickedCommandProperty =
            BindableProperty.Create(nameof(ClickedCommand), typeof(ICommand), typeof(RgGesturesView), null);

        public static readonly BindableProperty LongTappedCommandProperty =
            BindableProperty.Create(nameof(LongTappedCommand), typeof(ICommand), typeof(RgGesturesView), null);

        public static readonly BindableProperty TouchedCommandParameterProperty =
            BindableProperty.Create(nameof(TouchedCommandParameter), typeof(object), typeof(RgGesturesView), null);

        public static readonly BindableProperty TappedCommandParameterProperty =
            BindableProperty.Create(nameof(TappedCommandParameter), typeof(object), typeof(RgGesturesView), null);

        public static readonly BindableProperty ClickedCommandParameterProperty =
            BindableProperty.Create(nameof(ClickedCommandParameter), typeof(object), typeof(RgGesturesView), null);

        public static readonly BindableProperty LongTappedCommandParameterProperty =
            BindableProperty.Create(nameof(LongTappedCommandParameter), typeof(object), typeof(RgGesturesView), null);

        public static readonly BindableProperty CancelsTouchesInViewProperty =
            BindableProperty.Create(nameof(CancelsTouchesInView), typeof(bool), typeof(RgGesturesView), false);

        public static readonly BindableProperty IsDelegationProperty =
            BindableProperty.Create(nameof(IsDelegation), typeof(bool), typeof(RgGesturesView), true);

        public static readonly BindableProperty LongTapDelayProperty =
            BindableProperty.Create(nameof(LongTapDelay), typeof(int), typeof(RgGesturesView), DefaultLongTapDelay);

        public static readonly BindableProperty CalculateTargetElementProperty =
            BindableProperty.Create(nameof(CalculateTargetElement), typeof(bool), typeof(RgGesturesView), false);

        public static readonly BindableProperty CalculateOriginElementProperty =
            BindableProperty.Create(nameof(CalculateOriginElement), typeof(bool), typeof(RgGesturesView), false);

        public static readonly BindableProperty NotifyChildrenViewsProperty =
            BindableProperty.Create(nameof(NotifyChildrenViews), typeof(bool), typeof(RgGesturesView), false);

        public static readonly BindableProperty MinStartDistanceProperty =
            BindableProperty.Create(nameof(MinStartDistance), typeof(double), typeof(RgGesturesView),
                DefaultMinStartDistance);

        /// <summary>
        /// Milliseconds a press must last before LongTap fires; the value is passed to Task.Delay.
        /// </summary>
        private const int DefaultLongTapDelay = 700;
        /// <summary>
        /// Distance from the Down point, in ScreenPosition units, beyond which a press stops being
        /// a tap and its start direction is fixed.
        /// </summary>
        private const double DefaultMinStartDistance = 20;
        /// <summary>
        /// Point.Zero in these fields means no gesture is in progress. SendTouch sets them on Down
        /// and clears them on Up or Cancel.
        /// </summary>
        private Point _downScreenPoint = Point.Zero;
        private Point _downPoint = Point.Zero;
        private Point _previousPoint = Point.Zero;

        /// <summary>
        /// Holds the Down args that started the latest long-tap wait. A newer Down replaces them,
        /// so any older wait sees a different reference and does nothing.
        /// </summary>
        private MotionEventArgs _lastLongTapEventArgs;
        private MotionDirection _startDirection;
        /// <summary>
        /// True from Down until the tap is cancelled by movement or Cancel, or completed by Up.
        /// </summary>
        private bool _tapped;
        /// <summary>
        /// Set when LongTap fired for the current press, which suppresses the Click on Up. It is
        /// reset at each Down.
        /// </summary>
        private bool _isLongTap;

        public bool CalculateTargetElement
        {
            get { return (bool) GetValue(CalculateTargetElementProperty); }
            set { SetValue(CalculateTargetElementProperty, value); }
        }

        public bool CalculateOriginElement
        {
            get { return (bool) GetValue(CalculateOriginElementProperty); }
            set { SetValue(CalculateOriginElementProperty, value); }
        }

        public bool NotifyChildrenViews
        {
            get { return (bool) GetValue(NotifyChildrenViewsProperty); }
            set { SetValue(NotifyChildrenViewsProperty, value); }
        }

        public event EventHandler<MotionEventArgs> Touched;
        public event EventHandler<MotionEventArgs> Tapped;
        public event EventHandler<MotionEventArgs> Clicked;
        public event EventHandler<MotionEventArgs> LongTapped;

        public ICommand TouchedCommand
        {
            get { return (ICommand) GetValue(TouchedCommandProperty); }
            set { SetValue(TouchedCommandProperty, value); }
        }

        public ICommand TappedCommand
        {
            get { return (ICommand) GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }

        public ICommand ClickedCommand
        {
            get { return (ICommand) GetValue(ClickedCommandProperty); }
            set { SetValue(ClickedCommandProperty, value); }
        }

        public ICommand LongTappedCommand
        {
            get { return (ICommand) GetValue(LongTappedCommandProperty); }
            set { SetValue(LongTappedCommandProperty, value); }
        }

        public object TouchedCommandParameter
        {
            get { return GetValue(TouchedCommandParameterProperty); }
            set { SetValue(TouchedCommandParameterProperty, value); }
        }

        public object TappedCommandParameter
        {
            get { return GetValue(TappedCommandParameterProperty); }
            set { SetValue(TappedCommandParameterProperty, value); }
        }

        public object ClickedCommandParameter
        {
            get { return GetValue(ClickedCommandParameterProperty); }
            set { SetValue(ClickedCommandParameterProperty, value); }
        }

        public object LongTappedCommandParameter
        {
            get { return GetValue(LongTappedCommandParameterProperty); }
            set { SetValue(LongTappedCommandParameterProperty, value); }
        }

        public bool CancelsTouchesInView
        {
            get { return (bool) GetValue(CancelsTouchesInViewProperty); }
            set { SetValue(CancelsTouchesInViewProperty, value); }
        }

        public bool IsDelegation
        {
            get { return (bool) GetValue(IsDelegationProperty); }
            set { SetValue(IsDelegationProperty, value); }
        }

        public int LongTapDelay
        {
            get { return (int) GetValue(LongTapDelayProperty); }
            set { SetValue(LongTapDelayProperty, value); }
        }

        public double MinStartDistance
        {
            get { return (double) GetValue(MinStartDistanceProperty); }
            set { SetValue(MinStartDistanceProperty, value); }
        }

        internal void SendTouch(MotionEventArgs e)
        {
            if (e.Action == MotionActions.Down)
            {
                _downScreenPoint = e.ScreenPosition;
                _downPoint = e.Position;
                _previousPoint = e.ScreenPosition;
            }

            // A Move, Up or Cancel with no Down before it leaves these fields at zero and is
            // rejected here.
            if (_downScreenPoint == Point.Zero || _previousPoint == Point.Zero)
                throw new NullReferenceException("DownPoint or PreviousPoint can not be null");

            var distance = _downScreenPoint.Distance(e.ScreenPosition);
            // DeltaPosition is measured from the Down point and OffsetPosition from the previous
            // event, so OffsetPosition is the step since the last Move.
            var deltaPosition = Rg.Forms.Extensions.Forms.Point.Subtraction(e.ScreenPosition, _downScreenPoint);
            var offsetPosition = Rg.Forms.Extensions.Forms.Point.Subtraction(e.ScreenPosition, _previousPoint);

            // The start direction comes from the first event past MinStartDistance and is kept
            // until the gesture ends. Example: Down at (100,100), then a Move to (125,100) at
            // distance 25, which is over 20. The delta is (25,0), so StartDirection is Right even
            // if the finger later turns down.
            if (distance > MinStartDistance)
            {
                _startDirection = _startDirection == MotionDirection.None
                    ? GetDirection(deltaPosition)
                    : _startDirection;
            }

            e.StartPosition = _downPoint;
            e.StartScreenPosition = _downScreenPoint;
            e.Distance = distance;
            e.DeltaPosition = deltaPosition;
            e.OffsetPosition = offsetPosition;

            e.StartDirection = _startDirection;
            e.Direction = GetDirection(offsetPosition);
            e.DirectionFromStart = GetDirection(deltaPosition);

            OnTouch(e);

            // The previous point advances only after OnTouch, so handlers see the offset from the
            // last Move. Up and Cancel clear the state so the next Down starts fresh.
            if (e.Action == MotionActions.Move)
            {
                _previousPoint = e.ScreenPosition;
            }
            else if (e.Action == MotionActions.Up ||
                     e.Action == MotionActions.Cancel)
            {
                _downPoint = Point.Zero;
                _downScreenPoint = Point.Zero;
                _previousPoint = Point.Zero;
                _startDirection = MotionDirection.None;
            }
        }

        private void OnTouch(MotionEventArgs e)
        {
            SendTouchedEvent(e);

            if (e.Action == MotionActions.Down)
            {
                // _tapped is set before the Down Tapped event and before the long-tap wait, so the
                // handlers and the later delay check both see an active tap.
                _tapped = true;

                SendTappedEvent(e);
                LongTapTimerStart(e);
            }

            // Moving past MinStartDistance, or a Cancel, ends an active tap with a Tapped Cancel,
            // and _tapped makes this happen once per press. Example: at the default of 20, a Move
            // at distance 20 keeps the tap, while a Move at distance 21 cancels it.
            if (e.Distance > MinStartDistance ||
                e.Action == MotionActions.Cancel)
            {
                if (_tapped)
                {
                    _tapped = false;

                    // Cancel and Click go out on clones, so the Action of the e that other
                    // handlers already received stays unchanged.
                    var cancelArgs = e.Clone();

                    cancelArgs.Action = MotionActions.Cancel;

                    SendTappedEvent(cancelArgs);
                }
            }

            // Up completes only a tap that is still active; a press cancelled by movement gets no
            // Up Tapped and no Click.
            if (e.Action == MotionActions.Up &&
                _tapped)
            {
                _tapped = false;

                SendTappedEvent(e);

                // Click fires only for a press released before LongTapDelay, because a fired
                // LongTap has set _isLongTap.
                if (_isLongTap == false)
                {
                    var clickArgs = e.Clone();

                    clickArgs.Action = MotionActions.Click;

                    SendClickedEvent(clickArgs);
                }
            }
        }

        /// <summary>
        /// This method is async void and waits LongTapDelay without blocking the caller. Example:
        /// with 700, a press released at 500 ms has cleared _tapped, so nothing fires at 700. A
        /// second Down within 700 ms replaces _lastLongTapEventArgs, so only the newest wait can
        /// fire.
        /// </summary>
        private async void LongTapTimerStart(MotionEventArgs e)
        {
            _isLongTap = false;
            _lastLongTapEventArgs = e;

            await Task.Delay(LongTapDelay);

            if (ReferenceEquals(_lastLongTapEventArgs, e) &&
                _tapped)
            {
                _isLongTap = true;

                var longTapArgs = e.Clone();

                longTapArgs.Action = MotionActions.LongTap;

                SendLongTapEvent(longTapArgs);
            }
        }

        /// <summary>
        /// All four Send methods use the same order. The elements between the origin and this view
        /// come first. Then, if IsNeedsToNotifySender allows, come the virtual hook, the C# event
        /// and the command, which gets its parameter or, when that is null, the event args.
        /// </summary>
        private void SendTouchedEvent(MotionEventArgs e)
        {
            SendTouchEventToChildren(e);

            // Elements in between are notified even when this view itself is not.
            if (!IsNeedsToNotifySender(this, e)) return;

            OnTouched(e);

            Touched?.Invoke(this, e);

            TouchedCommand?.ExecuteIfCan(TouchedCommandParameter ?? e);
        }

        private void SendTappedEvent(MotionEventArgs e)
        {
            SendTapEventToChildren(e);

            if (!IsNeedsToNotifySender(this, e)) return;

            OnTapped(e);

            Tapped?.Invoke(this, e);

            TappedCommand?.ExecuteIfCan(TappedCommandParameter ?? e);
        }

        private void SendClickedEvent(MotionEventArgs e)
        {
            SendClickEventToChildren(e);

            if (!IsNeedsToNotifySender(this, e)) return;

            OnClicked(e);

            Clicked?.Invoke(this, e);

            ClickedCommand?.ExecuteIfCan(ClickedCommandParameter ?? e);
        }

        private void SendLongTapEvent(MotionEventArgs e)
        {
            SendLongTapEventToChildren(e);

            if (!IsNeedsToNotifySender(this, e)) return;

            OnLongTapped(e);

            LongTapped?.Invoke(this, e);

            LongTappedCommand?.ExecuteIfCan(LongTappedCommandParameter ?? e);
        }

        private void SendTouchEventToChildren(MotionEventArgs e)
        {
            ForEachWatchingParents(this, e.OriginElement, parent => RgGesturesNotifier.SendTouched(this, parent, e));
        }

        private void SendTapEventToChildren(MotionEventArgs e)
        {
            ForEachWatchingParents(this, e.OriginElement, parent => RgGesturesNotifier.SendTapped(this, parent, e));
        }

        private void SendClickEventToChildren(MotionEventArgs e)
        {
            ForEachWatchingParents(this, e.OriginElement, parent => RgGesturesNotifier.SendClicked(this, parent, e));
        }

        private void SendLongTapEventToChildren(MotionEventArgs e)
        {
            ForEachWatchingParents(this, e.OriginElement, parent => RgGesturesNotifier.SendLongTapped(this, parent, e));
        }

        protected virtual void OnTouched(MotionEventArgs e)
        {
        }

        protected virtual void OnTapped(MotionEventArgs e)
        {
        }

        protected virtual void OnLongTapped(MotionEventArgs e)
        {
        }

        protected virtual void OnClicked(MotionEventArgs e)
        {
        }


        private MotionDirection GetDirection(Point deltaPosition)
        {
            // This reduces to Atan2 in degrees, wrapped into [0, 360). Examples: (0,10) gives 90,
            // so Bottom; (10,0) gives 0, so Right; (-10,0) gives 180, so Left; (0,-10) gives 270,
            // so Top. A zero vector gives 0, so Right. Each range includes its start, so exactly
            // 45 is Bottom and exactly 135 falls through to Left.
            var angle = ((Math.Atan2(deltaPosition.Y, deltaPosition.X) + Math.PI) * 180 / Math.PI + 180) % 360;

            if (DirectionInRange(angle, 45, 135)) return MotionDirection.Bottom;

            if (DirectionInRange(angle, 0, 45) ||
                DirectionInRange(angle, 315, 360)) return MotionDirection.Right;

            if (DirectionInRange(angle, 225, 315)) return MotionDirection.Top;

            return MotionDirection.Left;
        }

        private bool DirectionInRange(double angle, double start, double end)
        {
            return angle >= start && angle < end;
        }

        /// <summary>
        /// Walks up from the touched element toward this view, and reaching this view means nothing
        /// on the way objected. Any element on the way whose ShouldNotifySender is false stops this
        /// view's own handlers. A null origin, or a chain that never reaches this view, also gives
        /// true.
        /// </summary>
        private bool IsNeedsToNotifySender(RgGesturesView sender, MotionEventArgs e)
        {
            var element = e.OriginElement;

            if (element == null) return true;

            foreach (var parent in element.GetParents())
            {
                if (ReferenceEquals(parent, sender)) return true;

                if (RgGesturesNotifier.GetShouldNotifySender(parent) == false) return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the action to the origin element and then to its parents, stopping before this
        /// view. Nested RgGesturesView instances get no call, but the walk goes on past them.
        /// </summary>
        private void ForEachWatchingParents(RgGesturesView sender, VisualElement element, Action<Element> action)
        {
            // A missing origin, or a touch on this view itself, leaves no elements in between to
            // notify.
            if (element == null ||
                ReferenceEquals(element, sender))
            {
                return;
            }

            if ((element is RgGesturesView) == false) action(element);

            // An origin whose ShouldNotifyParents is false is the only element that receives the
            // event.
            if (RgGesturesNotifier.GetShouldNotifyParents(element) == false) return;

            foreach (var parent in element.GetParents())
            {
                if (ReferenceEquals(parent, sender)) return;

                if ((parent is RgGesturesView) == false) action(parent);
            }
        }
    }
}
