using System;
using System.Linq;
using System.Windows.Input;
using Rg.Forms.Views.Controls.Lists;
using Xamarin.Forms;

namespace Valtevel.Views.Controls.ListView
{
    /// <summary>
    /// Rg's list view that runs ItemSelectedCommand with the selected item (also when selection is
    /// not allowed) and scrolls to ScrollToItem whenever that changes.
    /// </summary>
    public class CustomListView : RgListView
    {
        public new static readonly BindableProperty ItemSelectedCommandProperty =
            BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(CustomListView));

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

        public new ICommand ItemSelectedCommand
        {
            get { return (ICommand)GetValue(ItemSelectedCommandProperty); }
            set { SetValue(ItemSelectedCommandProperty, value); }
        }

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

        public CustomListView()
        {
            ItemSelected += OnItemSelected;
        }

        /// <summary>
        /// The base clears the selection inside its own handler when selection is not allowed,
        /// which raises this again with no item; only the raise with an item runs the command.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            var command = ItemSelectedCommand;

            if (command != null && command.CanExecute(e.SelectedItem))
                command.Execute(e.SelectedItem);
        }

        private static void OnScrollToItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomListView)bindable).ScrollToCurrentItem();
        }

        private void ScrollToCurrentItem()
        {
            var item = ScrollToItem;

            if (item == null || ItemsSource == null)
                return;

            var items = ItemsSource.Cast<object>().ToList();
            var index = items.IndexOf(item);

            if (index < 0)
                return;

            index = Math.Max(0, Math.Min(items.Count - 1, index + ScrollToItemOffset));

            ScrollTo(items[index], ScrollToItemPosition, IsScrollToItemAnimationEnable);
        }
    }
}
