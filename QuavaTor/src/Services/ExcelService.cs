/*
 * Provides DataGrid helpers; GetDataGridRows walks the grid's ItemsSource and yields the row
 * container generated for each item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.Services {
    public class ExcelService {
        public static string ExportFromDataGrid(DataGrid grid, string filename = null) {
            return filename;
        }
        private static IEnumerable<DataGridRow> GetDataGridRows(DataGrid grid) {
            var itemsSource = grid.ItemsSource as IEnumerable;
            // With no enumerable source a single null is yielded rather than an empty sequence, so
            // callers must check entries for null.
            if (null == itemsSource) {
                yield return null;
                yield break;
            } foreach (var item in itemsSource) {
                var row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                // Items whose row container has not been generated, for example rows virtualized
                // off screen, are skipped.
                if (null != row) {
                    yield return row;
                }
            }
        }
    }
}
