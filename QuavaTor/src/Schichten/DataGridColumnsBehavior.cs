/*
 * Binds a DataGrid's columns to an ObservableCollection of DataGridColumn through an attached
 * property. Setting the property runs BindableColumnsPropertyChanged, which stops listening to the
 * old collection, clears the grid, copies the new columns in, and subscribes to the new
 * collection. SyncColumns then applies each later change of the collection to dataGrid.Columns.
 * The handler for each grid is kept in a second, private attached property, so the same delegate
 * instance can be removed again.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.Schichten
{
    /// <summary>
    /// Binds the columns of a DataGrid to a collection (attached property BindableColumns): the
    /// grid shows the collection's columns and follows its changes. The shift overviews build
    /// their day columns this way.
    /// </summary>
    public static class DataGridColumnsBehavior
    {
        /// <summary>
        /// Registered with a change callback, so every new value runs
        /// BindableColumnsPropertyChanged, whether it is set by a XAML binding or by
        /// SetBindableColumns.
        /// </summary>
        public static readonly DependencyProperty BindableColumnsProperty =
            DependencyProperty.RegisterAttached("BindableColumns", typeof(ObservableCollection<DataGridColumn>),
                typeof(DataGridColumnsBehavior), new UIPropertyMetadata(null, BindableColumnsPropertyChanged));

        public static void SetBindableColumns(DependencyObject element, ObservableCollection<DataGridColumn> value)
        {
            element.SetValue(BindableColumnsProperty, value);
        }

        public static ObservableCollection<DataGridColumn> GetBindableColumns(DependencyObject element)
        {
            return (ObservableCollection<DataGridColumn>)element.GetValue(BindableColumnsProperty);
        }

        private static void BindableColumnsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // On any element that is not a DataGrid, the property is stored but has no effect.
            DataGrid dataGrid = source as DataGrid;
            if (dataGrid == null)
            {
                return;
            }
            ObservableCollection<DataGridColumn> oldColumns = e.OldValue as ObservableCollection<DataGridColumn>;
            if (oldColumns != null)
            {
                // GetHandler returns the delegate stored on this grid, which is the one added
                // below; a newly created lambda would not match, and the old collection would go
                // on driving the grid.
                oldColumns.CollectionChanged -= GetHandler(dataGrid);
            }
            // The grid is cleared before the new value is checked, so setting the property to null
            // leaves the grid with no columns.
            dataGrid.Columns.Clear();
            ObservableCollection<DataGridColumn> columns = e.NewValue as ObservableCollection<DataGridColumn>;
            if (columns == null)
            {
                return;
            }
            foreach (DataGridColumn column in columns)
            {
                dataGrid.Columns.Add(column);
            }
            // The grid subscribes only after the columns are copied, so the copy loop cannot
            // trigger SyncColumns.
            columns.CollectionChanged += GetHandler(dataGrid);
        }

        /// <summary>
        /// Holds each grid's handler so that grid can unsubscribe later; it has no default value,
        /// so the first GetHandler call creates the handler.
        /// </summary>
        private static readonly DependencyProperty HandlerProperty =
            DependencyProperty.RegisterAttached("BindableColumnsHandler", typeof(NotifyCollectionChangedEventHandler), typeof(DataGridColumnsBehavior));

        /// <summary>
        /// One handler per grid, so it can be taken off again when the collection is replaced.
        /// </summary>
        private static NotifyCollectionChangedEventHandler GetHandler(DataGrid dataGrid)
        {
            NotifyCollectionChangedEventHandler handler = (NotifyCollectionChangedEventHandler)dataGrid.GetValue(HandlerProperty);
            if (handler == null)
            {
                // The lambda captures dataGrid, so the one handler always updates the grid it was
                // made for, whichever collection raises the event.
                handler = (sender, args) => SyncColumns(dataGrid, args);
                dataGrid.SetValue(HandlerProperty, handler);
            }
            return handler;
        }

        private static void SyncColumns(DataGrid dataGrid, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New columns go in at consecutive positions from NewStartingIndex: two
                    // columns added at index 2 land at 2 and 3, matching their places in the
                    // collection.
                    int index = args.NewStartingIndex;
                    foreach (DataGridColumn column in args.NewItems)
                    {
                        dataGrid.Columns.Insert(index++, column);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (DataGridColumn column in args.OldItems)
                    {
                        // Columns are removed by instance, not by index, so the grid's order does
                        // not have to match the collection's for this to work.
                        dataGrid.Columns.Remove(column);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Only NewItems[0] is placed; setting one item through ObservableCollection's
                    // indexer raises Replace with a single item.
                    dataGrid.Columns[args.NewStartingIndex] = (DataGridColumn)args.NewItems[0];
                    break;
                case NotifyCollectionChangedAction.Move:
                    dataGrid.Columns.Move(args.OldStartingIndex, args.NewStartingIndex);
                    break;
                // Reset has no item list, so the grid is rebuilt from the collection still
                // attached to it; after Clear on the collection that is empty, so the grid ends up
                // empty.
                case NotifyCollectionChangedAction.Reset:
                    dataGrid.Columns.Clear();
                    foreach (DataGridColumn column in GetBindableColumns(dataGrid))
                    {
                        dataGrid.Columns.Add(column);
                    }
                    break;
            }
        }
    }
}
