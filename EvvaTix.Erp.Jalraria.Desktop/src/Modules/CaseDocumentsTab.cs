/*
 * Lets the user attach PDF documents to a case, list them in a grid with a side preview, open the
 * selected file and delete entries. Rows live in an in-memory DataTable that the grid shows
 * through its default view. When a case id is given, the Loaded event fills the table from the
 * data service and each add is saved at once. Without one, added rows keep a null ID until
 * SavePendingAsync is called with a case id. Picked files are copied into a folder built from
 * settings, case id and document type, and the copy's path is what gets recorded.
 */
using EvvaTix.Erp.Jalraria.Desktop.Data;
using EvvaTix.Erp.Jalraria.Desktop.Security;
using Microsoft.Win32;
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.UI.Xaml.Grid;
using SyncfusionButtonAdv = Syncfusion.Windows.Tools.Controls.ButtonAdv;
namespace EvvaTix.Erp.Jalraria.Desktop.Modules;

public sealed class CaseDocumentsTab : UserControl
{
    private readonly KestakipDataService _dataService;
    private readonly ApplicationSettingsStore _settingsStore = new();
    /// <summary>
    /// When null, LoadAsync loads nothing, AddAsync keeps rows unsaved, and StoreDocumentFile puts
    /// copies under a "Pending" folder.
    /// </summary>
    private readonly int? _caseId;
    /// <summary>
    /// Passed to every load and save call and used as the innermost storage subfolder name.
    /// </summary>
    private readonly int _documentType;
    private readonly DatePicker _datePicker = new() { SelectedDate = DateTime.Today };
    private readonly TextBox _fileNameTextBox = new();
    private readonly TextBox _filePathTextBox = new();
    private readonly TextBox _amountTextBox = new();
    private readonly TextBox _descriptionTextBox = new();
    private readonly CheckBox _reflectToPayrollCheckBox = new() { Content = "Puantaj işlensin", IsChecked = true };
    private readonly SfDataGrid _grid = ModulePageBase.WhiteGrid();
    /// <summary>
    /// A DBNull in the ID column marks a row that has not been saved yet; SavePendingAsync and
    /// DeleteAsync both test for it.
    /// </summary>
    private readonly DataTable _table = CreateDocumentTable();
    private readonly Border _previewBorder;
    private readonly StackPanel _previewPanel;
    private readonly TextBlock _previewFileName;
    private readonly TextBlock _previewPath;
    private readonly SyncfusionButtonAdv _openPdfButton;
    /// <summary>
    /// Written only by UpdatePreview and read by OpenPdfFile, so the open button always acts on the
    /// path last shown in the preview.
    /// </summary>
    private string _selectedFilePath = string.Empty;

    public CaseDocumentsTab(KestakipDataService dataService, int? caseId, int documentType, string caption)
    {
        _dataService = dataService;
        _caseId = caseId;
        _documentType = documentType;
        _previewPanel = new StackPanel { Margin = new System.Windows.Thickness(8) };
        _previewPanel.Children.Add(new TextBlock { Text = "Evrak Önizleme", FontWeight = FontWeights.SemiBold, Margin = new System.Windows.Thickness(0,0,0,12) });
        _previewFileName = new TextBlock { FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap, Margin = new System.Windows.Thickness(0,0,0,8) };
        _previewPanel.Children.Add(_previewFileName);
        _previewPath = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 11, Foreground = System.Windows.Media.Brushes.Gray, Margin = new System.Windows.Thickness(0,0,0,12) };
        _previewPanel.Children.Add(_previewPath);
        _openPdfButton = ModulePageBase.ActionButton("⇗", "PDF Aç");
        _openPdfButton.Visibility = Visibility.Collapsed;
        _openPdfButton.Click += (_, _) => OpenPdfFile();
        _previewPanel.Children.Add(_openPdfButton);
        _previewBorder = new Border
        {
            Background = System.Windows.Media.Brushes.White,
            BorderBrush = (System.Windows.Media.Brush)System.Windows.Application.Current.Resources["BorderBrush"],
            BorderThickness = new System.Windows.Thickness(1),
            Margin = new System.Windows.Thickness(12,0,0,0),
            Child = _previewPanel
        };
        Content = CreateContent(caption);
        // Loaded can fire again when the control is re-added to the visual tree; LoadAsync clears
        // the table first, so a reload does not duplicate rows.
        Loaded += async (_, _) => await LoadAsync();
    }

    /// <summary>
    /// Existence is checked again here because the file can vanish between showing the preview and
    /// clicking the button.
    /// </summary>
    private void OpenPdfFile()
    {
        if (string.IsNullOrWhiteSpace(_selectedFilePath) || !File.Exists(_selectedFilePath))
        {
            MessageBox.Show("Dosya bulunamadı:\n" + _selectedFilePath, "Dosya Bulunamadı", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        try
        {
            // UseShellExecute lets the OS open the PDF with its registered viewer; without it
            // Process.Start would try to run the file itself.
            Process.Start(new ProcessStartInfo { FileName = _selectedFilePath, UseShellExecute = true });
        }
        catch (Exception ex)
        {
            MessageBox.Show("PDF açılamadı: " + ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
    /// <summary>
    /// An explicit path, as BrowseFile passes, wins over the grid selection. An empty path shows
    /// the placeholder and hides the button; a missing file shows its name with a warning line in
    /// orange and also hides the button.
    /// </summary>
    private void UpdatePreview(string? filePath = null)
    {
        if (filePath == null && _grid.SelectedItem is DataRowView row)
        {
            // A DBNull path gives an empty string here, so such a row falls into the placeholder
            // branch below.
            filePath = row["DosyaYolu"]?.ToString();
        }
        _selectedFilePath = filePath ?? string.Empty;
        if (string.IsNullOrWhiteSpace(filePath))
        {
            _previewFileName.Text = "Seçili evrak yok.";
            _previewPath.Text = string.Empty;
            _openPdfButton.Visibility = Visibility.Collapsed;
            return;
        }
        bool exists = File.Exists(filePath);
        _previewFileName.Text = Path.GetFileName(filePath);
        _previewPath.Text = filePath;
        _openPdfButton.Visibility = exists ? Visibility.Visible : Visibility.Collapsed;
        if (!exists)
        {
            _previewFileName.Text += "\n⚠️ Dosya bulunamadı";
            _previewFileName.Foreground = Brushes.OrangeRed;
        }
        else
        {
            // Needed because an earlier missing-file preview leaves the text orange.
            _previewFileName.Foreground = Brushes.Black;
        }
    }
    /// <summary>
    /// Saves every row whose ID is DBNull under the given case id and writes the returned id back,
    /// so a second call skips rows already saved. Calls run one after another; if one throws,
    /// earlier rows keep their new IDs and later ones stay pending. The stored path is saved as it
    /// is, so copies made while no case id existed remain under the "Pending" folder.
    /// </summary>
    public async Task SavePendingAsync(int caseId)
    {
        foreach (DataRow row in _table.Rows)
        {
            if (row["ID"] == DBNull.Value)
            {
                // A missing date is sent as null, a missing amount as 0, a missing flag as false,
                // and a missing UniqKey is replaced by a fresh Guid.
                row["ID"] = await _dataService.SaveCaseDocumentAsync(
                    caseId,
                    _documentType,
                    row["Tarih"] == DBNull.Value ? null : Convert.ToDateTime(row["Tarih"], CultureInfo.CurrentCulture),
                    row["DosyaAdi"].ToString() ?? string.Empty,
                    row["DosyaYolu"].ToString() ?? string.Empty,
                    row["Tutar"] == DBNull.Value ? 0m : Convert.ToDecimal(row["Tutar"], CultureInfo.CurrentCulture),
                    row["Aciklama"].ToString() ?? string.Empty,
                    row["PuantajYansit"] != DBNull.Value && Convert.ToBoolean(row["PuantajYansit"], CultureInfo.CurrentCulture),
                    row["UniqKey"] == DBNull.Value ? Guid.NewGuid() : Guid.Parse(row["UniqKey"].ToString() ?? Guid.NewGuid().ToString()));
            }
        }
    }

    /// <summary>
    /// Lays out a form in the top row and, below it, the document grid beside a 280-pixel preview
    /// pane.
    /// </summary>
    private UIElement CreateContent(string caption)
    {
        var panel = new Grid { Margin = new System.Windows.Thickness(12) };
        panel.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        panel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        var form = new Grid { Margin = new System.Windows.Thickness(0,0,0,12) };
        // Label and editor pairs take columns 0-1, 2-3 and 4-5; the star-sized column 6 takes the
        // rest of the width for the file button and the toolbar.
        for (int index = 0; index < 7; index++)
        {
            form.ColumnDefinitions.Add(new ColumnDefinition { Width = index switch { 0 => new GridLength(92), 1 => new GridLength(160), 2 => new GridLength(86), 3 => new GridLength(180), 4 => new GridLength(64), 5 => new GridLength(130), _ => new GridLength(1, GridUnitType.Star) } });
        }
        AddCompact(form, 0, 0, "Tarih", _datePicker);
        AddCompact(form, 0, 2, "Dosya Adı", _fileNameTextBox);
        AddCompact(form, 0, 4, "Tutar", _amountTextBox);
        var fileButtonCtrl = ModulePageBase.ActionButton("…", "Dosya");
        fileButtonCtrl.MinWidth = 76;
        fileButtonCtrl.Click += (_, _) => BrowseFile();
        Grid.SetRow(fileButtonCtrl, 0);
        Grid.SetColumn(fileButtonCtrl, 6);
        form.Children.Add(fileButtonCtrl);
        // Rows 1 and 2 hold the path and description lines; row 0 was already added by AddCompact.
        for (int rowIndex = 0; rowIndex < 3; rowIndex++)
        {
            form.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }
        var filePathLabel = SingleTextEditDialog.Label("Dosya Yolu");
        Grid.SetRow(filePathLabel, 1);
        form.Children.Add(filePathLabel);
        _filePathTextBox.Height = 32;
        _filePathTextBox.Margin = new System.Windows.Thickness(0,0,8,8);
        Grid.SetRow(_filePathTextBox, 1);
        Grid.SetColumn(_filePathTextBox, 1);
        // Spans columns 1 to 6, the full width right of the label.
        Grid.SetColumnSpan(_filePathTextBox, 6);
        form.Children.Add(_filePathTextBox);
        var descriptionLabel = SingleTextEditDialog.Label("Açıklama");
        Grid.SetRow(descriptionLabel, 2);
        form.Children.Add(descriptionLabel);
        _descriptionTextBox.Height = 54;
        _descriptionTextBox.AcceptsReturn = true;
        _descriptionTextBox.TextWrapping = TextWrapping.Wrap;
        _descriptionTextBox.Margin = new System.Windows.Thickness(0,0,8,8);
        Grid.SetRow(_descriptionTextBox, 2);
        Grid.SetColumn(_descriptionTextBox, 1);
        // Spans columns 1 to 4, leaving column 5 for the checkbox and column 6 for the toolbar.
        Grid.SetColumnSpan(_descriptionTextBox, 4);
        form.Children.Add(_descriptionTextBox);
        _reflectToPayrollCheckBox.Margin = new System.Windows.Thickness(0,8,8,8);
        Grid.SetRow(_reflectToPayrollCheckBox, 2);
        Grid.SetColumn(_reflectToPayrollCheckBox, 5);
        form.Children.Add(_reflectToPayrollCheckBox);
        var addButtonCtrl = ModulePageBase.ActionButton("+", "Ekle");
        var deleteButtonCtrl = ModulePageBase.ActionButton("×", "Sil");
        addButtonCtrl.Click += async (_, _) => await AddAsync();
        deleteButtonCtrl.Click += async (_, _) => await DeleteAsync();
        var toolbar = ModulePageBase.Toolbar(addButtonCtrl, deleteButtonCtrl);
        Grid.SetRow(toolbar, 2);
        Grid.SetColumn(toolbar, 6);
        form.Children.Add(toolbar);
        panel.Children.Add(form);

        var body = new Grid();
        body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(280) });
        Grid.SetRow(body, 1);

        // Binding to DefaultView makes rows added to or removed from _table show up without a
        // refresh, and makes SelectedItem a DataRowView, which UpdatePreview and DeleteAsync rely
        // on.
        _grid.ItemsSource = _table.DefaultView;
        _grid.SelectionChanged += (_, _) => UpdatePreview();
        body.Children.Add(_grid);

        Grid.SetColumn(_previewBorder, 1);
        body.Children.Add(_previewBorder);

        panel.Children.Add(body);

        // Nothing is selected yet, so this shows the placeholder text.
        UpdatePreview();
        return panel;
    }

    /// <summary>
    /// Copies each returned row column by column into the existing table so the grid keeps its
    /// binding; every one of these column names must exist in the returned table or the indexer
    /// throws.
    /// </summary>
    private async Task LoadAsync()
    {
        if (!_caseId.HasValue)
        {
            return;
        }
        _table.Clear();
        var data = await _dataService.GetCaseDocumentsAsync(_caseId.Value, _documentType);
        foreach (DataRow source in data.Rows)
        {
            var row = _table.NewRow();
            row["ID"] = source["ID"];
            row["Tarih"] = source["Tarih"];
            row["DosyaAdi"] = source["DosyaAdi"];
            row["DosyaYolu"] = source["DosyaYolu"];
            row["Tutar"] = source["Tutar"];
            row["Aciklama"] = source["Aciklama"];
            row["PuantajYansit"] = source["PuantajYansit"];
            row["UniqKey"] = source["UniqKey"];
            _table.Rows.Add(row);
        }
    }

    /// <summary>
    /// With an empty path box the file dialog opens first, and cancelling it ends the add. A typed
    /// path is checked for existence and a .pdf extension in any case. The file is then copied, a
    /// row is built from the inputs, saved at once when a case id exists, added to the grid, and
    /// the inputs are reset.
    /// </summary>
    private async Task AddAsync()
    {
        if (string.IsNullOrWhiteSpace(_filePathTextBox.Text))
        {
            BrowseFile();
        }
        if (string.IsNullOrWhiteSpace(_filePathTextBox.Text))
        {
            return;
        }
        if (!File.Exists(_filePathTextBox.Text))
        {
            MessageBox.Show("Seçilen dosya bulunamadı.", "Dosya Bulunamadı", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        var ext = Path.GetExtension(_filePathTextBox.Text);
        if (!string.Equals(ext, ".pdf", StringComparison.OrdinalIgnoreCase))
        {
            MessageBox.Show("Sadece PDF evrak eklenebilir.", "Geçersiz Dosya", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        // The copy is made before any database call, and the row records the copy's path, not the
        // user's original.
        var storedPath = StoreDocumentFile(_filePathTextBox.Text);
        var row = _table.NewRow();
        row["ID"] = DBNull.Value;
        row["Tarih"] = _datePicker.SelectedDate ?? DateTime.Today;
        // With a blank name box, the stored copy's generated name is used, not the original file
        // name.
        row["DosyaAdi"] = string.IsNullOrWhiteSpace(_fileNameTextBox.Text) ? Path.GetFileName(storedPath) : _fileNameTextBox.Text.Trim();
        row["DosyaYolu"] = storedPath;
        // Text that does not parse becomes 0; see DecimalValue.
        row["Tutar"] = DecimalValue(_amountTextBox.Text);
        row["Aciklama"] = _descriptionTextBox.Text.Trim();
        row["PuantajYansit"] = _reflectToPayrollCheckBox.IsChecked == true;
        // DeleteAsync later uses this key to remove the saved record.
        row["UniqKey"] = Guid.NewGuid();
        if (_caseId.HasValue)
        {
            var documentId = await _dataService.SaveCaseDocumentAsync(
                _caseId.Value,
                _documentType,
                (DateTime)row["Tarih"],
                row["DosyaAdi"].ToString() ?? string.Empty,
                row["DosyaYolu"].ToString() ?? string.Empty,
                Convert.ToDecimal(row["Tutar"], CultureInfo.CurrentCulture),
                row["Aciklama"].ToString() ?? string.Empty,
                Convert.ToBoolean(row["PuantajYansit"], CultureInfo.CurrentCulture),
                (Guid)row["UniqKey"]);
            // Without a case id the ID stays DBNull, leaving the row for SavePendingAsync.
            row["ID"] = documentId;
        }
        _table.Rows.Add(row);
        ClearInputs();
    }

    /// <summary>
    /// The confirmation defaults to No. Only a row that has both an ID and a UniqKey is deleted
    /// through the data service; an unsaved row is just removed from the table. The stored file
    /// copy is left where it is.
    /// </summary>
    private async Task DeleteAsync()
    {
        var selected = _grid.SelectedItem as DataRowView;
        if (selected is null)
        {
            return;
        }
        if (MessageBox.Show("Seçili evrak kaydını silmek istiyor musunuz?", "Silme Onayı", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) != MessageBoxResult.Yes)
        {
            return;
        }
        if (selected.Row["ID"] != DBNull.Value && selected.Row["UniqKey"] != DBNull.Value)
        {
            await _dataService.DeleteCaseDocumentAsync(Guid.Parse(selected.Row["UniqKey"].ToString() ?? Guid.Empty.ToString()));
        }
        _table.Rows.Remove(selected.Row);
        // Refreshes the preview from whatever is selected after the removal, or shows the
        // placeholder.
        UpdatePreview();
    }

    /// <summary>
    /// Cancelling leaves every field unchanged. A name the user already typed is kept, and the
    /// chosen file is previewed directly because it is not in the grid yet.
    /// </summary>
    private void BrowseFile()
    {
        var dialog = new OpenFileDialog
        {
            Title = "PDF evrak seç",
            Filter = "PDF Dosyası (*.pdf)|*.pdf"
        };
        if (dialog.ShowDialog() != true)
        {
            return;
        }
        _filePathTextBox.Text = dialog.FileName;
        if (string.IsNullOrWhiteSpace(_fileNameTextBox.Text))
        {
            _fileNameTextBox.Text = Path.GetFileName(dialog.FileName);
        }
        UpdatePreview(dialog.FileName);
    }

    private string StoreDocumentFile(string sourceFilePath)
    {
        var settings = _settingsStore.Read();
        var baseFolder = string.IsNullOrWhiteSpace(settings.DocumentStoragePath)
            ? new ApplicationSettings().DocumentStoragePath
            : settings.DocumentStoragePath;
        var caseFolder = _caseId?.ToString(CultureInfo.InvariantCulture) ?? "Pending";
        var typeFolder = _documentType.ToString(CultureInfo.InvariantCulture);
        var targetFolder = Path.Combine(baseFolder, caseFolder, typeFolder);
        Directory.CreateDirectory(targetFolder);
        // The original name is dropped and the extension is always .pdf; the Guid keeps names from
        // colliding, and overwrite is false, so an existing target throws an IOException rather
        // than being replaced.
        var fileName = $"{DateTime.Now:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.pdf";
        var targetPath = Path.Combine(targetFolder, fileName);
        File.Copy(sourceFilePath, targetPath, false);
        return targetPath;
    }

    /// <summary>
    /// Restores the same defaults as the field initializers: today's date, empty text boxes and a
    /// checked payroll box.
    /// </summary>
    private void ClearInputs()
    {
        _datePicker.SelectedDate = DateTime.Today;
        _fileNameTextBox.Clear();
        _filePathTextBox.Clear();
        _amountTextBox.Clear();
        _descriptionTextBox.Clear();
        _reflectToPayrollCheckBox.IsChecked = true;
    }

    /// <summary>
    /// Adds row definitions until the given row exists, then places the label in the given column
    /// and the editor in the next one.
    /// </summary>
    private static void AddCompact(Grid grid, int row, int column, string label, Control editor)
    {
        while (grid.RowDefinitions.Count <= row)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }
        var labelCtrl = SingleTextEditDialog.Label(label);
        labelCtrl.VerticalAlignment = VerticalAlignment.Center;
        labelCtrl.Margin = new System.Windows.Thickness(0,0,6,8);
        Grid.SetRow(labelCtrl, row);
        Grid.SetColumn(labelCtrl, column);
        grid.Children.Add(labelCtrl);
        editor.Height = 32;
        editor.Margin = new System.Windows.Thickness(0,0,10,8);
        Grid.SetRow(editor, row);
        Grid.SetColumn(editor, column + 1);
        grid.Children.Add(editor);
    }

    /// <summary>
    /// ID is int and holds DBNull until the data service returns an id.
    /// </summary>
    private static DataTable CreateDocumentTable()
    {
        return new DataTable
        {
            Columns =
            {
                { "ID", typeof(int) },
                { "Tarih", typeof(DateTime) },
                { "DosyaAdi", typeof(string) },
                { "DosyaYolu", typeof(string) },
                { "Tutar", typeof(decimal) },
                { "Aciklama", typeof(string) },
                { "PuantajYansit", typeof(bool) },
                { "UniqKey", typeof(Guid) }
            }
        };
    }

    /// <summary>
    /// NumberStyles.Number allows sign, group separators, a decimal point and surrounding spaces in
    /// the current culture. Under tr-TR, "1.250,75" gives 1250.75; null, empty or text that does
    /// not parse gives 0.
    /// </summary>
    private static decimal DecimalValue(string? value)
    {
        return decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out var result) ? result : 0;
    }
}
