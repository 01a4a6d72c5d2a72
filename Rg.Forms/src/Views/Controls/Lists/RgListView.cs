/*
 * Extends ListView to keep per-item state in step with the list. It recomputes Index, IsFirst and
 * IsLast on IRgListData items whenever ItemsSource is replaced or any nested observable collection
 * changes. It also drives selection and tap state on RgListData items and runs ItemSelectedCommand
 * after a configurable delay. The constructor calls Init, which hooks ItemSelected and sets the
 * platform delay. OnPropertyChanging unsubscribes from the outgoing source before
 * OnPropertyChanged subscribes to the incoming one, so collection handlers do not pile up on old
 * sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Forms.Data;
using Rg.Forms.Interfaces.Data;
using Rg.Forms.Platform.Renderers;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.Lists
{
    [RenderWith(typeof(_RgListViewRenderer))]
    public class RgListView : ListView
    {
        internal const double MaxMoveDistance = 20d;

        /// <summary>
        /// When false, the list clears its selection right after each tap, so items act as click
        /// targets but never stay highlighted.
        /// </summary>
        public static readonly BindableProperty AllowsSelectionProperty =
            BindableProperty.Create(nameof(AllowsSelection), typeof(bool), typeof(RgListView), true);

        public static readonly BindableProperty ItemSelectedCommandProperty =
        BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(RgListView), null);

        public static readonly BindableProperty ItemSelectedCommandParameterProperty =
        BindableProperty.Create(nameof(ItemSelectedCommandParameter), typeof(object), typeof(RgListView), null);
        
        /// <summary>
        /// Delay in milliseconds awaited before ItemSelectedCommand runs.
        /// </summary>
        public static readonly BindableProperty ItemSelectedCommandDelayProperty =
            BindableProperty.Create(nameof(ItemSelectedCommandDelay), typeof(int), typeof(RgListView), 0);

        public static readonly BindableProperty IsScrollEnabledProperty =
            BindableProperty.Create(nameof(IsScrollEnabled), typeof(bool), typeof(RgListView), true);

        /// <summary>
        /// The RgListData last marked as selected; it is deselected when the next selection event
        /// arrives.
        /// </summary>
        RgListData _selectedItem;

        public bool AllowsSelection
        {
            get { return (bool)GetValue(AllowsSelectionProperty); }
            set { SetValue(AllowsSelectionProperty, value); }
        }

        public ICommand ItemSelectedCommand
        {
            get { return (ICommand)GetValue(ItemSelectedCommandProperty); }
            set { SetValue(ItemSelectedCommandProperty, value); }
        }

        public object ItemSelectedCommandParameter
        {
            get { return GetValue(ItemSelectedCommandParameterProperty); }
            set { SetValue(ItemSelectedCommandParameterProperty, value); }
        }

        public int ItemSelectedCommandDelay
        {
            get { return (int) GetValue(ItemSelectedCommandDelayProperty); }
            set { SetValue(ItemSelectedCommandDelayProperty, value); }
        }
        public bool IsScrollEnabled
        {
            get { return (bool)GetValue(IsScrollEnabledProperty); }
            set { SetValue(IsScrollEnabledProperty, value); }
        }

        private void Init()
        {
            // The implicit conversion yields 70 on iOS and the int default, 0, on any other
            // platform.
            ItemSelectedCommandDelay = new OnPlatform<int>
            {
                iOS = 70
            };
            ItemSelected += OnItemSelect;
        }

        #region Event Handle
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Runs after the new source is stored: indices are recomputed first, then its
            // collections are watched for later changes.
            if (propertyName == nameof(ItemsSource) && ItemsSource != null)
            {
                UpdateItemSources();
                SubscribeCollectionChanged(ItemsSource, true);
            }
        }

        protected override void OnPropertyChanging(string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);
            // Runs before the value changes, so ItemsSource here is still the old source being
            // released.
            if (propertyName == nameof(ItemsSource) && ItemsSource != null)
            {
                SubscribeCollectionChanged(ItemsSource, false);
            }
        }
        
        public RgListView() : this(ListViewCachingStrategy.RecycleElement)
        {
        }

        public RgListView(ListViewCachingStrategy strategy) : base(strategy)
        {
            Init();
        }
        #endregion

        private void OnItemSelect(object sender, SelectedItemChangedEventArgs e)
        {
            // The previous item is deselected first, so at most one RgListData holds the selected
            // state.
            _selectedItem?.SetSelected(false);
            if (SelectedItem is RgListData)
            {
                _selectedItem = (RgListData)SelectedItem;
                _selectedItem.SetTapped(false, false);
                if (AllowsSelection)
                {
                    _selectedItem.SetSelected(true);
                }
                _selectedItem.SendClicked();
            }
            // The item is captured before clearing, because setting SelectedItem to null raises
            // ItemSelected again and re-enters this handler with a null selection. When
            // AllowsSelection is false, that second pass skips the command through the check
            // below.
            var item = SelectedItem;
            if (!AllowsSelection)
            {
                SelectedItem = null;
            }
            if (AllowsSelection || item != null)
            {
                ExecuteItemSelectedCommand(item, ItemSelectedCommandParameter);
            }
        }

        private void OnItemSourcesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateItemSources();
        }

        private void SubscribeCollectionChanged(IEnumerable collection, bool isSubscribe)
        {
            INotifyCollectionChanged notify = collection as INotifyCollectionChanged;
            // Recurses into each element that is itself enumerable, such as groups, so changes to
            // nested observable collections are also tracked.
            foreach (var item in collection)
            {
                IEnumerable subCollection = item as IEnumerable;
                if (subCollection != null)
                {
                    SubscribeCollectionChanged(subCollection, isSubscribe);
                }
            }
            if (notify != null)
            {
                if (isSubscribe)
                {
                    notify.CollectionChanged += OnItemSourcesCollectionChanged;
                }
                else
                {
                    notify.CollectionChanged -= OnItemSourcesCollectionChanged;
                }
            }
        }

        private void UpdateItemSources()
        {
            if (ItemsSource == null)
            {
                return;
            }
            UpdateItems(ItemsSource);
            // With grouping on, the first pass numbers the groups themselves. The second pass
            // numbers the flattened items across all groups: for groups of 2 and 3 items, the
            // items get indices 0 to 4, and IsFirst is set only on index 0 and IsLast only on
            // index 4.
            if (IsGroupingEnabled)
            {
                List<object> items = new List<object>();
                foreach (var eachGroup in ItemsSource)
                {
                    var groupItems = eachGroup as IEnumerable;
                    if (groupItems != null)
                    {
                        foreach (var item in groupItems)
                        {
                            items.Add(item);
                        }
                    }
                }
                UpdateItems(items);
            }
        }

        private void UpdateItems(IEnumerable items)
        {
            // Elements that are not IRgListData still count toward the positions, so indices match
            // positions in the source.
            IEnumerable<object> collection = items.Cast<object>();
            int count = collection.Count();
            for (int i = 0; i < count; i++)
            {
                IRgListData data = collection.ElementAt(i) as IRgListData;
                if (data != null)
                {
                    data.Index = i;
                    data.IsFirst = i == 0;
                    data.IsLast = i == count - 1;
                }
            }
        }

        private async void ExecuteItemSelectedCommand(object item, object parameter)
        {
            // With a delay of 0 the awaited task is already complete, so the command runs without
            // waiting.
            await Task.Delay(ItemSelectedCommandDelay);
            // ItemSelectedCommandParameter takes precedence, and the selected item is passed only
            // when no parameter is set.
            ItemSelectedCommand?.Execute(parameter ?? item);
        }
    }
}
