// Stand-in for the DLToolkit.Forms.Controls.FlowListView package (not served here): a ListView that
// lays FlowItemsSource out in rows of FlowColumnCount items. Each row is a ViewCell whose View is a
// Grid holding one FlowColumnTemplate view per item (its BindingContext the item). Refresh is
// ListView's own (IsPullToRefreshEnabled, RefreshCommand, IsRefreshing).
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).OnFlowItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1,
                propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).UpdateRows());

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).UpdateRows());

        /// <summary>
        /// This stub stores the value but never reads it, whereas DLToolkit's FlowListView uses
        /// this minimum width to work out the column count when FlowColumnCount is not set.
        /// </summary>
        public static readonly BindableProperty FlowColumnMinWidthProperty =
            BindableProperty.Create(nameof(FlowColumnMinWidth), typeof(double), typeof(FlowListView), 50d);

        public static readonly BindableProperty FlowTappedBackgroundDelayProperty =
            BindableProperty.Create(nameof(FlowTappedBackgroundDelay), typeof(int), typeof(FlowListView), 0);

        /// <summary>
        /// Nothing to set up here; kept for the app's start-up call.
        /// </summary>
        public static void Init()
        {
        }

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new FlowRowCell(this));
        }

        public IEnumerable FlowItemsSource
        {
            get => (IEnumerable)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        public double FlowColumnMinWidth
        {
            get => (double)GetValue(FlowColumnMinWidthProperty);
            set => SetValue(FlowColumnMinWidthProperty, value);
        }

        public int FlowTappedBackgroundDelay
        {
            get => (int)GetValue(FlowTappedBackgroundDelayProperty);
            set => SetValue(FlowTappedBackgroundDelayProperty, value);
        }

        private void OnFlowItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnFlowItemsCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnFlowItemsCollectionChanged;
            }
            UpdateRows();
        }

        private void OnFlowItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateRows();
        }

        /// <summary>
        /// Splits the items into rows of FlowColumnCount; the rows are the ListView's items.
        /// </summary>
        private void UpdateRows()
        {
            var columnCount = System.Math.Max(1, FlowColumnCount);
            var items = FlowItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var rows = new List<IList<object>>();

            for (var i = 0; i < items.Count; i += columnCount)
            {
                rows.Add(items.Skip(i).Take(columnCount).ToList());
            }

            ItemsSource = rows;
        }

        /// <summary>
        /// One row: a Grid of FlowColumnCount equal columns, one FlowColumnTemplate view per item.
        /// </summary>
        private class FlowRowCell : ViewCell
        {
            private readonly FlowListView _flowListView;

            public FlowRowCell(FlowListView flowListView)
            {
                _flowListView = flowListView;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                var columnCount = System.Math.Max(1, _flowListView.FlowColumnCount);

                for (var i = 0; i < columnCount; i++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }

                if (BindingContext is IList<object> row && _flowListView.FlowColumnTemplate != null)
                {
                    for (var i = 0; i < row.Count; i++)
                    {
                        var template = _flowListView.FlowColumnTemplate is DataTemplateSelector selector
                            ? selector.SelectTemplate(row[i], _flowListView)
                            : _flowListView.FlowColumnTemplate;
                        var view = (View)template.CreateContent();

                        view.BindingContext = row[i];
                        Grid.SetColumn(view, i);
                        grid.Children.Add(view);
                    }
                }

                View = grid;
            }
        }
    }
}
