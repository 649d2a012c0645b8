/*
 * Puts an SfAIAssistView in its template and turns each prompt typed there into grid operations.
 * OnPromptRequest posts the prompt, lets AssistViewRequest handlers change or cancel it, awaits
 * the service's reply and hands it to Apply. Apply parses the reply with AIResponseParser and
 * sends each action to the sort, group and export methods here or to SfSmartDataGridHelper. The
 * text Apply returns becomes the assistant's answer in the shared messages collection, and both
 * exports read their rows through VisibleData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using ClosedXML.Excel;
using Microsoft.Win32;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Chat;
using Syncfusion.UI.Xaml.Grid;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    /// <summary>
    /// A data grid with an assist view beside it: each request typed there goes to the registered
    /// <see cref="IChatInferenceService"/> through <see cref="SfSmartDataGridAIService"/>, and the
    /// actions of its reply (highlight, filter, sort, group, clear, export) are carried out on the grid.
    /// </summary>
    public class SfSmartDataGrid : SfDataGrid
    {
        public static readonly DependencyProperty HighlightBrushProperty = DependencyProperty.Register(
            nameof(HighlightBrush), typeof(SolidColorBrush), typeof(SfSmartDataGrid), new PropertyMetadata(Brushes.LightYellow));

        /// <summary>
        /// Created with the grid and kept across template changes; OnApplyTemplate moves it into
        /// whichever host the current template provides.
        /// </summary>
        internal readonly AssistViewLayout _assistViewLayout = new AssistViewLayout();
        /// <summary>
        /// The conversation the assist view shows; prompts and replies are appended in the order
        /// they occur.
        /// </summary>
        private readonly ObservableCollection<object> messages = new ObservableCollection<object>();
        /// <summary>
        /// One author for the typing indicator and every reply, so all answers appear from the same
        /// sender.
        /// </summary>
        private readonly Author assistant = new Author { Name = "AI" };

        static SfSmartDataGrid()
        {
            // Makes WPF use the default style keyed by this type, found through the ThemeInfo of
            // this assembly.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SfSmartDataGrid), new FrameworkPropertyMetadata(typeof(SfSmartDataGrid)));
        }

        public SfSmartDataGrid()
        {
            var assistView = _assistViewLayout.AssistView;
            assistView.CurrentUser = new Author { Name = "User" };
            assistView.Messages = messages;
            assistView.TypingIndicator = new TypingIndicator { Author = assistant };
            assistView.PromptRequest += OnPromptRequest;
            // Rows are the records only: the highlight converters cannot read WPF's new-item row.
            CanUserAddRows = false;
        }

        /// <summary>
        /// Raised with each request before it is sent; setting Cancel keeps it from the AI service.
        /// </summary>
        public event EventHandler<AssistViewRequestEventArgs> AssistViewRequest;

        /// <summary>Gets or sets the brush of highlighted cells and rows whose reply names no color.</summary>
        public SolidColorBrush HighlightBrush
        {
            get => (SolidColorBrush)GetValue(HighlightBrushProperty);
            set => SetValue(HighlightBrushProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A WPF element can have only one logical parent, so the layout leaves the previous
            // template's host before joining the new one; a template without PART_AssistViewHost
            // leaves it detached and unseen.
            if ((_assistViewLayout.Parent as Decorator) is { } oldHost) oldHost.Child = null;
            if (GetTemplateChild("PART_AssistViewHost") is Decorator host) host.Child = _assistViewLayout;
        }

        private async void OnPromptRequest(object sender, PromptRequestEventArgs e)
        {
            // The request is shown at once, so the reply always follows it.
            e.Handled = true;
            if (e.InputMessage == null) return;
            messages.Add(e.InputMessage);
            // A non-text message gives a null prompt, which the whitespace check below stops;
            // handlers may replace Prompt, and the changed text is what gets sent.
            var request = new AssistViewRequestEventArgs { Prompt = (e.InputMessage as ITextMessage)?.Text };
            AssistViewRequest?.Invoke(this, request);
            if (request.Cancel || string.IsNullOrWhiteSpace(request.Prompt)) return;

            var assistView = _assistViewLayout.AssistView;
            // The indicator stays up across the await; the finally hides it whether the reply was
            // applied, failed to parse or threw.
            assistView.ShowTypingIndicator = true;
            string reply;
            try
            {
                reply = Apply(await SfSmartDataGridAIService.GetAIResponseAsync(request.Prompt, this));
            }
            catch (JsonException)
            {
                // Only a JsonException, thrown when the reply is not well-formed JSON, becomes an
                // answer.
                reply = "The AI reply is not valid JSON.";
            }
            finally
            {
                assistView.ShowTypingIndicator = false;
            }
            // A null or empty result, such as an empty reply or one that is not a JSON object,
            // adds no message.
            if (!string.IsNullOrEmpty(reply))
                messages.Add(new TextMessage { Author = assistant, DateTime = DateTime.Now, Text = reply });
        }

        /// <summary>
        /// Carries out the reply's actions in order and returns the text to answer with. The helper
        /// reads every filter and highlight rule of the reply at once, so each runs once.
        /// </summary>
        private string Apply(string json)
        {
            var reply = string.IsNullOrEmpty(json) ? null : AIResponseParser.ParseAction(json);
            if (reply == null) return null;
            // A message in the reply is the model answering in words: it is shown and no action
            // runs, even when steps are present.
            if (!string.IsNullOrWhiteSpace(reply.Message)) return reply.Message;

            // The helpers read every rule of their kind from the whole JSON, so done lets only the
            // first filter or highlight step of each kind run them; later ones fail the when
            // guard, match no case and are skipped.
            var done = new HashSet<AIActionType>();
            // For the steps sort, filter, filter, highlightCell, this sorts, filters once,
            // highlights once and answers "Done.".
            foreach (var action in reply.Steps.Count > 0 ? reply.Steps : new List<AIActionModels> { reply })
            {
                var type = action.ActionType;
                switch (type)
                {
                    case AIActionType.SORT:
                        Sort(action);
                        break;
                    case AIActionType.GROUP:
                        Group(action);
                        break;
                    case AIActionType.CLEAR:
                        SfSmartDataGridHelper.ClearOperation(action, this);
                        break;
                    case AIActionType.FILTER when done.Add(type):
                        SfSmartDataGridHelper.PerformFiltering(this, json);
                        break;
                    case AIActionType.HIGHLIGHTCELL when done.Add(type):
                        SfSmartDataGridHelper.ApplyCellStyle(this, json);
                        break;
                    case AIActionType.HIGHLIGHTROW when done.Add(type):
                        SfSmartDataGridHelper.ApplyRowStyle(this, json);
                        break;
                    case AIActionType.ExportToExcel:
                        ExportToExcel();
                        break;
                    case AIActionType.ExportToPDF:
                        ExportToPdf();
                        break;
                    // An unknown step ends the loop: steps before it stay applied and those after
                    // it do not run.
                    case AIActionType.UNKNOWN:
                        return "This request is not supported.";
                }
            }
            return "Done.";
        }

        /// <summary>
        /// Returns the grid's own spelling, so "price" finds "Price"; null when no column matches,
        /// and the callers then do nothing.
        /// </summary>
        private string MappingNameOf(string columnName)
            => Columns.FirstOrDefault(c => string.Equals(c.MappingName, columnName, StringComparison.OrdinalIgnoreCase))?.MappingName;

        private void Sort(AIActionModels action)
        {
            var name = MappingNameOf(action.ColumnName);
            if (name == null) return;
            // Removing and re-adding moves the column to the end of the sort order with the new
            // direction; other sort columns stay, so sorts add up.
            var existing = SortColumnDescriptions.FirstOrDefault(d => d.ColumnName == name);
            if (existing != null) SortColumnDescriptions.Remove(existing);
            // Only "Descending", in any case, sorts descending; any other or missing direction
            // sorts ascending.
            SortColumnDescriptions.Add(new SortColumnDescription
            {
                ColumnName = name,
                SortDirection = string.Equals(action.Direction, "Descending", StringComparison.OrdinalIgnoreCase) ? ListSortDirection.Descending : ListSortDirection.Ascending,
            });
        }

        private void Group(AIActionModels action)
        {
            // groupBy is used before columnName; an already grouped column is not added again, and
            // a new one becomes the next level after the existing ones.
            var name = MappingNameOf(action.GroupBy ?? action.ColumnName);
            if (name != null && GroupColumnDescriptions.All(d => d.ColumnName != name))
                GroupColumnDescriptions.Add(new GroupColumnDescription { ColumnName = name });
        }

        /// <summary>The visible columns and the values of the rows the grid shows (filtered and sorted).</summary>
        private (List<GridColumn> Columns, List<object[]> Rows) VisibleData()
        {
            var columns = Columns.Where(c => c.Visibility == Visibility.Visible).ToList();
            // One compiled reader per visible column, built from the view's value accessor for its
            // mapping name; null when there is no view.
            var readers = columns.Select(c => View?.GetExpressionFunc(c.MappingName, DataOperation.CustomComparer, DataReflectionMode.Value)?.Compile()).ToList();
            // With no view only the column list is returned; the new-item placeholder is skipped,
            // and DBNull and null values both become null.
            var rows = View == null ? new List<object[]>()
                : View.Cast<object>().Where(r => r != CollectionView.NewItemPlaceholder)
                    .Select(r => readers.Select(read => read?.Invoke(r) is { } v && v is not DBNull ? v : null).ToArray()).ToList();
            return (columns, rows);
        }

        private void ExportToExcel()
        {
            var dialog = new SaveFileDialog { Filter = "Excel (*.xlsx)|*.xlsx", FileName = "DataGrid.xlsx" };
            if (dialog.ShowDialog() != true) return;
            var (columns, rows) = VisibleData();
            using var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add("DataGrid");
            // Row 1 holds the headers as text and data starts at row 2, so 3 columns and 10 rows
            // fill A1:C11.
            for (var c = 0; c < columns.Count; c++) sheet.Cell(1, c + 1).Value = Convert.ToString(columns[c].Header);
            for (var r = 0; r < rows.Count; r++)
                for (var c = 0; c < columns.Count; c++)
                    sheet.Cell(r + 2, c + 1).Value = XLCellValue.FromObject(rows[r][c]);
            sheet.Row(1).Style.Font.Bold = true;
            workbook.SaveAs(dialog.FileName);
        }

        /// <summary>Prints the rows as a table; choosing a PDF printer (Microsoft Print to PDF) writes the PDF file.</summary>
        private void ExportToPdf()
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true) return;
            var (columns, rows) = VisibleData();
            var table = new Table { CellSpacing = 0 };
            var group = new TableRowGroup();
            // The header row is put before the data, so Rows[0] exists and is the header even when
            // the view has no records.
            foreach (var values in rows.Prepend(columns.Select(c => c.Header).ToArray()))
            {
                var row = new TableRow();
                foreach (var value in values)
                    row.Cells.Add(new TableCell(new Paragraph(new Run(Convert.ToString(value)))) { Padding = new Thickness(3), BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(0, 0, 0, 0.5) });
                group.Rows.Add(row);
            }
            group.Rows[0].FontWeight = FontWeights.SemiBold;
            table.RowGroups.Add(group);
            // Using the printable width as the column width keeps the FlowDocument to one text
            // column per page.
            var document = new FlowDocument(table) { FontSize = 10, PagePadding = new Thickness(40), ColumnWidth = dialog.PrintableAreaWidth };
            dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, "DataGrid");
        }
    }
}
