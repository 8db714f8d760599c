// Stand-in for the DLToolkit.Forms.Controls.FlowListView package (not served by the NuGet
// registry here): a ListView that lays FlowItemsSource out in rows of as many columns as
// fit FlowColumnMinWidth, each column made from FlowColumnTemplate and tappable; a tap sets
// FlowLastTappedItem and runs FlowItemTappedCommand with the item.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        // Width assumed while nothing has laid the list out (a phone in portrait).
        private const double UnknownWidth = 360;

        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).OnFlowItemsSourceChanged((IList)o, (IList)n));

        public static readonly BindableProperty FlowLastTappedItemProperty =
            BindableProperty.Create(nameof(FlowLastTappedItem), typeof(object), typeof(FlowListView), null,
                BindingMode.TwoWay);

        public static readonly BindableProperty FlowItemTappedCommandProperty =
            BindableProperty.Create(nameof(FlowItemTappedCommand), typeof(ICommand), typeof(FlowListView), null);

        public static readonly BindableProperty FlowColumnMinWidthProperty =
            BindableProperty.Create(nameof(FlowColumnMinWidth), typeof(double), typeof(FlowListView), 50.0,
                propertyChanged: (b, o, n) => ((FlowListView)b).Relayout());

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).Relayout());

        private int laidColumnCount;

        public FlowListView()
        {
            SelectionMode = ListViewSelectionMode.None;
        }

        public static void Init()
        {
        }

        public IList FlowItemsSource
        {
            get { return (IList)GetValue(FlowItemsSourceProperty); }
            set { SetValue(FlowItemsSourceProperty, value); }
        }

        public object FlowLastTappedItem
        {
            get { return GetValue(FlowLastTappedItemProperty); }
            set { SetValue(FlowLastTappedItemProperty, value); }
        }

        public ICommand FlowItemTappedCommand
        {
            get { return (ICommand)GetValue(FlowItemTappedCommandProperty); }
            set { SetValue(FlowItemTappedCommandProperty, value); }
        }

        public double FlowColumnMinWidth
        {
            get { return (double)GetValue(FlowColumnMinWidthProperty); }
            set { SetValue(FlowColumnMinWidthProperty, value); }
        }

        public DataTemplate FlowColumnTemplate
        {
            get { return (DataTemplate)GetValue(FlowColumnTemplateProperty); }
            set { SetValue(FlowColumnTemplateProperty, value); }
        }

        public int FlowDesiredColumnCount
        {
            get
            {
                double width = Width > 0 ? Width : UnknownWidth;
                double minWidth = FlowColumnMinWidth;
                if (minWidth <= 0 || double.IsNaN(minWidth))
                {
                    return 1;
                }

                double count = Math.Floor(width / minWidth);
                return count < 1 ? 1 : (int)Math.Min(count, int.MaxValue);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (FlowDesiredColumnCount != laidColumnCount)
            {
                Relayout();
            }
        }

        private void OnFlowItemsSourceChanged(IList oldItems, IList newItems)
        {
            if (oldItems is INotifyCollectionChanged oldObservable)
            {
                oldObservable.CollectionChanged -= OnFlowItemsCollectionChanged;
            }

            if (newItems is INotifyCollectionChanged newObservable)
            {
                newObservable.CollectionChanged += OnFlowItemsCollectionChanged;
            }

            Relayout();
        }

        private void OnFlowItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Relayout();
        }

        private void Relayout()
        {
            int columns = FlowDesiredColumnCount;
            laidColumnCount = columns;

            var rows = new List<IList<object>>();
            IList items = FlowItemsSource;
            if (items != null)
            {
                List<object> row = null;
                foreach (object item in items)
                {
                    if (row == null || row.Count == columns)
                    {
                        row = new List<object>(columns);
                        rows.Add(row);
                    }

                    row.Add(item);
                }
            }

            ItemTemplate = new DataTemplate(() => new FlowRowCell(this, columns));
            ItemsSource = rows;
        }

        private View CreateColumnView(object item)
        {
            DataTemplate template = FlowColumnTemplate;
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
            }

            object content = template?.CreateContent();
            View view = content as View ?? (content as ViewCell)?.View ?? new ContentView();
            view.BindingContext = item;

            var tap = new TapGestureRecognizer
            {
                Command = new Command(OnItemTapped),
                CommandParameter = item
            };
            view.GestureRecognizers.Add(tap);
            return view;
        }

        /// <summary>
        /// This stub raises no FlowItemTapped event, unlike the library, so only FlowLastTappedItem
        /// and FlowItemTappedCommand see a tap.
        /// </summary>
        private void OnItemTapped(object item)
        {
            FlowLastTappedItem = item;
            ICommand command = FlowItemTappedCommand;
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }

        // One list row: a grid of the owner's column count holding a view per item of the row.
        private sealed class FlowRowCell : ViewCell
        {
            private readonly FlowListView owner;
            private readonly int columns;

            public FlowRowCell(FlowListView owner, int columns)
            {
                this.owner = owner;
                this.columns = columns;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
                for (int i = 0; i < columns; i++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }

                if (BindingContext is IList<object> row)
                {
                    for (int i = 0; i < row.Count && i < columns; i++)
                    {
                        grid.Children.Add(owner.CreateColumnView(row[i]), i, 0);
                    }
                }

                View = grid;
            }
        }
    }
}
