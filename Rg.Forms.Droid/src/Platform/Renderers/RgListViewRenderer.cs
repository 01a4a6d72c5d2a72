/*
 * Android renderer for RgListView that turns raw touches on the native list into press feedback on
 * the row's RgListData item. CreateNativeControl makes the renderer the list's touch listener, and
 * OnTouch follows one gesture through _isCanceled and _startPosition, reporting Down, Cancel or Up
 * to OnTap. OnTap finds the row under the finger and sets, clears or blinks its tapped state. The
 * last touched row is kept in _tappedItem so its highlight can be cleared when the finger reaches
 * another row or the element is disabled.
 */
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using RgListData = Rg.Forms.Data.RgListData;
using ScreenHelper = Rg.Forms.Droid.Helpers.ScreenHelper;
using ObjectTypeHelper = Rg.Forms.Droid.Helpers.ObjectTypeHelper;
using MotionActions = Rg.Forms.Enumerables.Gestures.MotionActions;

[assembly: ExportRenderer(typeof(Rg.Forms.Views.Controls.Lists.RgListView), typeof(Rg.Forms.Platform.Renderers.RgListViewRenderer))]

namespace Rg.Forms.Platform.Renderers
{
    public class RgListViewRenderer : ListViewRenderer, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Drift limit in pixels: once the finger moves farther than this from the Down point, the
        /// press is cancelled.
        /// </summary>
        private readonly double _maxMoveDistance = ScreenHelper.ToPixel(20);

        /// <summary>
        /// Starts true so Move or Up events seen before any Down report nothing.
        /// </summary>
        private bool _isCanceled = true;
        private RgListData _tappedItem;
        private Point _startPosition;
        private bool _isTapped;

        private Rg.Forms.Views.Controls.Lists.RgListView _Element => (Rg.Forms.Views.Controls.Lists.RgListView)Element;

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Clears the highlight when the element is disabled, so a row cannot stay pressed.
            if (e.PropertyName == nameof(Element.IsEnabled) && !Element.IsEnabled && _tappedItem != null)
            {
                _tappedItem.SetTapped(false, false);
            }
        }

        protected override Android.Widget.ListView CreateNativeControl()
        {
            var result = base.CreateNativeControl();

            result.SetOnTouchListener(this);
            // A transparent selector hides the native row highlight, leaving the item's own tapped
            // state as the only feedback.
            result.Selector = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);

            return result;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // With scrolling off, Move events skip the list so it cannot scroll, but each child
            // row still receives them.
            if (e.Action != MotionEventActions.Move || _Element.IsScrollEnabled)
            {
                return base.DispatchTouchEvent(e);
            }
            else
            {
                for (int i = 0; i < Control.ChildCount; i++)
                {
                    Control.GetChildAt(i).DispatchTouchEvent(e);
                }
                return false;
            }
        }

        public bool OnTouch(Android.Views.View view, MotionEvent e)
        {
            Point position = new Point(e.GetX(), e.GetY());
            if (e.Action == MotionEventActions.Down)
            {
                _isCanceled = false;
                _startPosition = position;
                OnTap(MotionActions.Down, position);
            }
            else if (e.Action == MotionEventActions.Move)
            {
                // For example, with a 40 px limit, Down at (100,100) then Move to (100,130) keeps
                // the press, while (100,150) cancels it once.
                if (_startPosition.Distance(position) > _maxMoveDistance && !_isCanceled)
                {
                    _isCanceled = true;
                    OnTap(MotionActions.Cancel, position);
                }
            }
            else if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
            {
                // A system Cancel takes this same path, so an unfinished press still ends as Up.
                if (!_isCanceled)
                {
                    _isCanceled = true;
                    OnTap(MotionActions.Up, position);
                }
            }
            // Returning false leaves the event to the list as well, so its own scrolling and
            // clicks continue.
            return false;
        }

        private void OnTap(MotionActions action, Point position)
        {
            int itemPosition = Control.PointToPosition((int)position.X, (int)position.Y);
            var item = ObjectTypeHelper.Cast<RgListData>(Control.GetItemAtPosition(itemPosition));
            // Moving onto a different row clears the previous row's highlight first.
            if (_tappedItem != item)
            {
                _tappedItem?.SetTapped(false, false);
                _tappedItem = item;
            }

            if (item == null)
            {
                return;
            }
            // On API 21 and above, unselected rows with the Soft background type are left
            // without the highlight from this method.
            if (item.BackgroundType == Rg.Forms.Enumerables.ListViews.RgViewCallBackgroundType.Soft && !item.Selected && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                return;
            }

            if (action == MotionActions.Down)
            {
                item.SetTapped(true, false);
            }
            else if (action == MotionActions.Up)
            {
                item.BlinkTapped();
            }
            else if (action == MotionActions.Cancel)
            {
                item.SetTapped(false, false);
            }
        }
    }
}
