/*
 * Turns parsed AI JSON responses into state on an SfSmartDataGrid. Filter predicates are added to
 * matching columns. A cell highlight becomes a CellStyle on one column. A row highlight becomes an
 * implicit VirtualizingCellsControl style stored in the grid's resources. Both highlight styles
 * bind Background to the element's own DataContext through a converter that receives the grid as
 * its parameter. The predicate lists and highlighted-column fields are static, so one set is
 * shared by every grid in the process, and each Apply call replaces what the previous call stored.
 * The Clear and Reset methods undo these effects by operation name or all at once.
 */
#nullable enable

namespace Syncfusion.UI.Xaml.SmartComponents
{
    using Syncfusion.Data.Extensions;
    using Syncfusion.UI.Xaml.Grid;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    internal static class SfSmartDataGridHelper
    {
        /// <summary>
        /// Predicates from the latest row-highlight response. ApplyRowStyle clears and refills this
        /// list, and leaves it empty when parsing yields nothing.
        /// </summary>
        internal static List<HighlightBackgroundFilterPredicate> RowHighlightPredicateCollection = new List<HighlightBackgroundFilterPredicate>();
        /// <summary>
        /// Column whose mapping name matched the first row predicate. It stays null until
        /// ApplyRowStyle finds a match.
        /// </summary>
        internal static GridColumn? RowhighlightedColumn = null;
        /// <summary>
        /// Cell-highlight counterparts of the two row fields above, managed the same way by
        /// ApplyCellStyle.
        /// </summary>
        internal static List<HighlightBackgroundFilterPredicate> CellHighlightPredicateCollection = new List<HighlightBackgroundFilterPredicate>();
        internal static GridColumn? CellhighlightedColumn = null;

        internal static void ApplyCellStyle(SfSmartDataGrid smartDataGrid, string jsonResponse)
        {
            // The substring test skips parsing when the response carries no cell-highlight action.
            // A null grid also returns before any shared state is touched.
            if (smartDataGrid == null || string.IsNullOrWhiteSpace(jsonResponse) || !jsonResponse.Contains("highlightCell"))
            {
                return;
            }

            // Clear previous highlights
            CellHighlightPredicateCollection.Clear();
            // The reset happens before parsing, so a response that mentions highlightCell but
            // parses to nothing leaves the list empty. A CellStyle already set on a column stays
            // until ClearAllCellStyles runs.
            CellhighlightedColumn = null;

            // Parse the cell highlight actions
            var actionModel = AIResponseParser.ParseHighlightPredicates(jsonResponse);
            if (actionModel == null || actionModel.Count == 0)
            {
                return;
            }

            // Store highlight predicates
            CellHighlightPredicateCollection.AddRange(actionModel);

            // Single column highlighting will be applied
            var firstColName = CellHighlightPredicateCollection[0].ColumnName;
            // Only the first predicate's column is styled. Mapping names are compared ignoring
            // case, so "price" finds a column mapped as "Price". With no match, the predicates
            // stay stored but no style is applied.
            var column = smartDataGrid.Columns.FirstOrDefault(c =>
                c.MappingName != null && c.MappingName.Equals(firstColName, System.StringComparison.OrdinalIgnoreCase));
            if (column == null)
            {
                return;
            }

            // Create a background binding using the converter
            var binding = new Binding
            {
                Path = new PropertyPath("DataContext"),
                Mode = BindingMode.OneWay,
                Converter = new Syncfusion.UI.Xaml.SmartComponents.CellBackgroundConverter(),
                ConverterParameter = smartDataGrid,
                RelativeSource = new RelativeSource(RelativeSourceMode.Self)
            };

            // The binding uses RelativeSource Self with path DataContext, so each GridCell hands
            // its own DataContext to CellBackgroundConverter, with the grid as ConverterParameter.
            var style = new Style(typeof(GridCell));
            style.Setters.Add(new Setter
            {
                Property = Control.BackgroundProperty,
                Value = binding
            });

            CellhighlightedColumn = column;
            // Assigning CellStyle replaces any style already on that column.
            column.CellStyle = style;
        }


        internal static void ApplyRowStyle(SfSmartDataGrid smartDataGrid, string jsonResponse)
        {
            // Same guard as the cell version, keyed on "highlightRow".
            if (smartDataGrid == null || string.IsNullOrWhiteSpace(jsonResponse) || !jsonResponse.Contains("highlightRow"))
            {
                return;
            }

            // Clear previous highlights
            RowHighlightPredicateCollection.Clear();
            RowhighlightedColumn = null;

            // Parse the actions  highlight row
            var actionModel = AIResponseParser.ParseRowHighlightPredicates(jsonResponse);
            if (actionModel == null || actionModel.Count == 0)
            {
                return;
            }

            // Store highlight predicates
            RowHighlightPredicateCollection.AddRange(actionModel);

            // Apply to a single column
            var firstColName = RowHighlightPredicateCollection[0].ColumnName;
            // As with cells, only the first predicate's column name is looked up, ignoring case.
            var column = smartDataGrid.Columns.FirstOrDefault(c =>
                c.MappingName != null && c.MappingName.Equals(firstColName, System.StringComparison.OrdinalIgnoreCase));
            if (column == null)
            {
                return;
            }

            // Create a background binding using the converter
            var bg = new Binding
            {
                Path = new PropertyPath("DataContext"),
                Mode = BindingMode.OneWay,
                Converter = new Syncfusion.UI.Xaml.SmartComponents.RowBackgroundConverter(),
                ConverterParameter = smartDataGrid,
                RelativeSource = new RelativeSource(RelativeSourceMode.Self)
            };

            // Bind row background
            var style = new Style(typeof(VirtualizingCellsControl));
            style.Setters.Add(new Setter
            {
                Property = Control.BackgroundProperty,
                Value = bg
            });

            RowhighlightedColumn = column;
            // Storing the style in the grid's Resources under the type key makes it an implicit
            // style for every VirtualizingCellsControl under the grid, so the converter-driven
            // background covers all of them. RowhighlightedColumn only records which column the
            // predicates target. ClearRowStyle removes this same key.
            smartDataGrid.Resources[typeof(VirtualizingCellsControl)] = style;
        }


        internal static void PerformFiltering(SfSmartDataGrid smartDataGrid, string _jsonResponse)
        {
            if (string.IsNullOrWhiteSpace(_jsonResponse) || !_jsonResponse.Contains("filter"))
            {
                return;
            }

            var predicates = AIResponseParser.ParseFilterPredicates(_jsonResponse);
            if (predicates == null || predicates.Count == 0)
            {
                return;
            }

            // Builds a lookup by mapping name that ignores case. Columns with a blank mapping name
            // are left out.
            var columnLookup = smartDataGrid.Columns
                .Where(c => !string.IsNullOrWhiteSpace(c?.MappingName))
                .ToDictionary(
                    c => c.MappingName,
                    c => c,
                    System.StringComparer.OrdinalIgnoreCase);

            // Predicates are added to whatever each column already holds, so repeated calls
            // accumulate filters. Entries with a blank column name, a null predicate or no
            // matching column are skipped.
            foreach (var predicate in predicates)
            {
                if (string.IsNullOrWhiteSpace(predicate.ColumnName) ||
                    predicate.FilterPredicate == null ||
                    !columnLookup.TryGetValue(predicate.ColumnName, out var column))
                {
                    continue;
                }

                try
                {
                    column.FilterPredicates.Add(predicate.FilterPredicate);
                }
                catch (System.Exception ex)
                {
                    // On the first failure the exception is shown in a message box and the loop
                    // stops. Predicates added before it remain applied.
                    System.Windows.MessageBox.Show(ex.ToString(), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }
            }
        }


        internal static void ClearRowStyle(SfSmartDataGrid smartDataGrid)
        {
            //  Safety check
            if (smartDataGrid?.Resources == null)
                return;

            //  Check if resource exists
            var key = typeof(VirtualizingCellsControl);
            // The Contains guard makes repeated calls do nothing once the implicit row style is
            // gone.
            if (smartDataGrid.Resources.Contains(key))
            {
                smartDataGrid.Resources.Remove(key);
            }
        }

        internal static void ClearAllCellStyles(SfSmartDataGrid smartDataGrid)
        {
            // Remove cell-level styles applied by ApplyCellStyle
            foreach (var col in smartDataGrid.Columns)
            {
                // Nulls every column's CellStyle, including any style not set by ApplyCellStyle.
                // The static predicate lists are not cleared here.
                col.CellStyle = null;
            }
        }

        internal static void ResetOperations(SfSmartDataGrid smartDataGrid)
        {
            // Clears sorting, grouping, filters, cell highlights and row highlights, in that
            // order.
            if (smartDataGrid.SortColumnDescriptions != null)
            {
                smartDataGrid.SortColumnDescriptions.Clear();
            }

            // Clear group
            if (smartDataGrid.GroupColumnDescriptions != null)
            {
                smartDataGrid.GroupColumnDescriptions.Clear();
            }

            // Clear filter
            try
            {
                smartDataGrid.Columns.ForEach(column =>
                {
                    column.FilterPredicates.Clear();
                });
            }
            catch (System.Exception ex)
            {
                // A failure while clearing filters is reported, and the reset still goes on to
                // remove both highlight styles.
                System.Windows.MessageBox.Show(ex.ToString(), "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            // Clear cell-level highlight
            ClearAllCellStyles(smartDataGrid);
            // Clear row-level highlight
            ClearRowStyle(smartDataGrid);
        }

        internal static void ClearOperation(AIActionModels aIAction,SfSmartDataGrid smartDataGrid)
        {
            if (aIAction == null || string.IsNullOrEmpty(aIAction.Operation))
                return;

            // Operation names are upper-cased invariantly, so "sort" and "Sort" both match. Null,
            // empty or unknown names change nothing.
            switch (aIAction.Operation.ToUpperInvariant())
            {
                case "SORT":
                    if (smartDataGrid.SortColumnDescriptions != null)
                        smartDataGrid.SortColumnDescriptions.Clear();
                    break;

                case "GROUP":
                    if (smartDataGrid.GroupColumnDescriptions != null)
                        smartDataGrid.GroupColumnDescriptions.Clear();
                    break;

                case "FILTER":
                    smartDataGrid.Columns.ForEach(column =>
                    {
                        column.FilterPredicates.Clear();
                    });
                    break;
                case "HIGHLIGHTCELL":
                    {
                        ClearAllCellStyles(smartDataGrid);
                    }
                    break;
                case "HIGHLIGHTROW":
                    {
                        ClearRowStyle(smartDataGrid);
                    }
                    break;
                case "ALL":
                    // Clear every operation
                    ResetOperations(smartDataGrid);
                    break;

                // Three spellings share one branch that removes both row and cell highlights.
                case "HIGHLIGHT":
                case "HIGHLIGHTS":
                case "HIGHLIGHTING":
                    // Clear highlights
                    {
                        // Clear row-level highlight
                        ClearRowStyle(smartDataGrid);
                        // Clear cell-level highlight
                        ClearAllCellStyles(smartDataGrid);
                    }
                    break;

                default:
                    break;
            }
            return;
        }
    }
}
