/*
 * Scrolls the list each time ScrollToItem is set to a new value. The change callback finds the
 * item in ItemsSource, shifts its index by ScrollToItemOffset, clamps the result to the list's
 * bounds, and calls RgListView's ScrollTo with the chosen position and animation flag. Setting the
 * same item again raises no property change, so the list does not scroll again.
 */
using System;
using System.Linq;
using Rg.Forms.Views.Controls.Lists;
using Xamarin.Forms;

namespace Valtevel.Views.Controls.ListView
{
    /// <summary>
    /// Rg's list view that scrolls to ScrollToItem whenever that changes.
    /// </summary>
    public class CustomListView : RgListView
    {
        public static readonly BindableProperty ScrollToItemProperty =
            BindableProperty.Create(nameof(ScrollToItem), typeof(object), typeof(CustomListView), propertyChanged: OnScrollToItemChanged);

        public static readonly BindableProperty ScrollToItemPositionProperty =
            BindableProperty.Create(nameof(ScrollToItemPosition), typeof(ScrollToPosition), typeof(CustomListView), ScrollToPosition.MakeVisible);

        /// <summary>
        /// Rows before (negative) or after the item to scroll to instead of the item itself.
        /// </summary>
        public static readonly BindableProperty ScrollToItemOffsetProperty =
            BindableProperty.Create(nameof(ScrollToItemOffset), typeof(int), typeof(CustomListView), 0);

        public static readonly BindableProperty IsScrollToItemAnimationEnableProperty =
            BindableProperty.Create(nameof(IsScrollToItemAnimationEnable), typeof(bool), typeof(CustomListView), true);

        public object ScrollToItem
        {
            get { return GetValue(ScrollToItemProperty); }
            set { SetValue(ScrollToItemProperty, value); }
        }

        public ScrollToPosition ScrollToItemPosition
        {
            get { return (ScrollToPosition)GetValue(ScrollToItemPositionProperty); }
            set { SetValue(ScrollToItemPositionProperty, value); }
        }

        public int ScrollToItemOffset
        {
            get { return (int)GetValue(ScrollToItemOffsetProperty); }
            set { SetValue(ScrollToItemOffsetProperty, value); }
        }

        public bool IsScrollToItemAnimationEnable
        {
            get { return (bool)GetValue(IsScrollToItemAnimationEnableProperty); }
            set { SetValue(IsScrollToItemAnimationEnableProperty, value); }
        }

        /// <summary>
        /// Runs only when ScrollToItem changes. Later changes to the offset, the position or
        /// ItemsSource do not scroll again.
        /// </summary>
        private static void OnScrollToItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomListView)bindable).ScrollToCurrentItem();
        }

        private void ScrollToCurrentItem()
        {
            var item = ScrollToItem;

            // Stops when the item is null or ItemsSource is not yet set. Nothing runs the scroll
            // again when items arrive later.
            if (item == null || ItemsSource == null)
                return;

            // Copies the whole source into a list to use IndexOf. IndexOf compares with Equals and
            // returns the first match.
            var items = ItemsSource.Cast<object>().ToList();
            var index = items.IndexOf(item);

            if (index < 0)
                return;

            // For example, index 3 with offset -2 scrolls to row 1, and offset -5 is clamped to 0.
            // With 10 items, index 8 with offset 4 is clamped to 9.
            index = Math.Max(0, Math.Min(items.Count - 1, index + ScrollToItemOffset));

            ScrollTo(items[index], ScrollToItemPosition, IsScrollToItemAnimationEnable);
        }
    }
}
