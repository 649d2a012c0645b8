/*
 * A modal WPF dialog that edits one bank account of an enforcement office. It preloads its editors
 * from an optional row and lets the user add a new office through a nested dialog. On save it
 * copies the trimmed editor values into its public properties and closes with a true result. The
 * dialog itself saves only new offices; callers read OfficeId, BankTitle, Iban and AccountNumber
 * after ShowDialog returns true. FormGrid and AddRow are shared layout helpers for label and
 * editor rows.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvvaTix.Erp.Jalraria.Desktop.Data;
using Syncfusion.Windows.Tools.Controls;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules;

public sealed class BankAccountDialog : Window
{
    private readonly KestakipDataService _dataService;
    private readonly ComboBox _officeComboBox = new();
    private readonly TextBox _titleTextBox = new();
    private readonly TextBox _ibanTextBox = new();
    private readonly TextBox _accountTextBox = new();

    /// <summary>
    /// A null row means a new record; otherwise the row's IcraDai_ID, UNVAN, IBAN and HESAPNO
    /// columns fill the editors.
    /// </summary>
    public BankAccountDialog(KestakipDataService dataService, DataTable offices, DataRowView? row)
    {
        _dataService = dataService;
        Title = "İcra Dairesi Banka Hesabı";
        Width = 680;
        Height = 420;
        ResizeMode = ResizeMode.NoResize;
        WindowStyle = WindowStyle.None;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Background = Brushes.White;
        _officeComboBox.ItemsSource = offices.DefaultView;
        _officeComboBox.DisplayMemberPath = "IcraDai";
        _officeComboBox.SelectedValuePath = "ID";
        if (row is not null)
        {
            // Setting SelectedValue rather than an index selects whichever office row has this ID,
            // wherever it sits in the list.
            _officeComboBox.SelectedValue = Convert.ToInt32(row["IcraDai_ID"]);
            _titleTextBox.Text = row["UNVAN"].ToString();
            _ibanTextBox.Text = row["IBAN"].ToString();
            _accountTextBox.Text = row["HESAPNO"].ToString();
        }

        var addOffice = ModulePageBase.ActionButton("+", "İcra Dairesi Ekle");
        // Saves the typed name as a new office (null id), reloads the office list so the new row
        // exists in the combo, then selects the returned id.
        addOffice.Click += async (_, _) =>
        {
            var dialog = new SingleTextEditDialog("İcra Dairesi", string.Empty) { Owner = this };
            if (dialog.ShowDialog() == true)
            {
                var id = await _dataService.SaveEnforcementOfficeAsync(null, dialog.Value);
                var offices = await _dataService.GetEnforcementOfficesAsync();
                _officeComboBox.ItemsSource = offices.DefaultView;
                _officeComboBox.SelectedValue = id;
            }
        };
        var save = ModulePageBase.ActionButton("✓", "Kaydet");
        var cancel = ModulePageBase.ActionButton("×", "Vazgeç");
        save.Click += (_, _) =>
        {
            // Without a selected office the click is ignored and the dialog stays open; the text
            // fields may still be empty.
            if (_officeComboBox.SelectedValue is null) return;
            OfficeId = Convert.ToInt32(_officeComboBox.SelectedValue);
            BankTitle = (_titleTextBox.Text ?? string.Empty).Trim();
            Iban = (_ibanTextBox.Text ?? string.Empty).Trim();
            AccountNumber = (_accountTextBox.Text ?? string.Empty).Trim();
            // Assigning DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        };
        // The properties keep their defaults, so callers should read them only after a true
        // result.
        cancel.Click += (_, _) => DialogResult = false;

        var grid = FormGrid();
        AddRow(grid, 0, "İcra Dairesi", _officeComboBox);
        AddRow(grid, 1, "Banka Ünvanı", _titleTextBox);
        AddRow(grid, 2, "IBAN", _ibanTextBox);
        AddRow(grid, 3, "Hesap No", _accountTextBox);
        // The add-office button goes in the Auto third column, on the office row.
        Grid.SetColumn(addOffice, 2);
        Grid.SetRow(addOffice, 0);
        grid.Children.Add(addOffice);

        var panel = new StackPanel { Margin = new Thickness(24) };
        panel.Children.Add(grid);
        panel.Children.Add(ModulePageBase.Toolbar(save, cancel));
        Content = SingleTextEditDialog.DialogShell("İcra Dairesi Banka Hesabı", panel);
    }

    public string BankTitle { get; private set; } = string.Empty;
    public int OfficeId { get; private set; }
    public string Iban { get; private set; } = string.Empty;
    public string AccountNumber { get; private set; } = string.Empty;

    /// <summary>
    /// The columns are a fixed 150-pixel label, a star-sized editor and an Auto column for an extra
    /// button.
    /// </summary>
    internal static Grid FormGrid()
    {
        var grid = new Grid { Margin = new Thickness(0, 0, 0, 18) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        return grid;
    }

    internal static void AddRow(Grid grid, int row, string label, Control editor)
    {
        while (grid.RowDefinitions.Count <= row) grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        var text = SingleTextEditDialog.Label(label);
        text.VerticalAlignment = VerticalAlignment.Center;
        Grid.SetRow(text, row);
        grid.Children.Add(text);
        editor.Height = 34;
        editor.Margin = new Thickness(0, 0, 8, 12);
        Grid.SetRow(editor, row);
        // The label stays in the default column 0, and the editor goes into the star column 1.
        Grid.SetColumn(editor, 1);
        grid.Children.Add(editor);
    }
}
