/*
 * Edits one deduction case in a borderless modal window. The constructor builds the field form,
 * the document tabs, the rules tab and the summary tab. LoadAsync runs on Loaded and fills the
 * lookups and the rules table, and for an existing case also the fields and the summary. Rules
 * stay in an in-memory DataTable until SaveAsync writes the case first. It then uses the returned
 * id for the pending documents of a new case and for each added or changed rule.
 */
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvvaTix.Erp.Jalraria.Desktop.Data;
using EvvaTix.Erp.Jalraria.Domain.Deduction;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules.Pages;

/// <summary>
/// Case editor: the case fields, its three document tabs, its deduction rules and its summary. Pass
/// null for a new case; documents and rules added before the first save are written once the case
/// has its id. ShowDialog returns true after a save.
/// </summary>
public sealed class DeductionCaseWindow : Window
{
    private readonly KestakipDataService _ds;
    private readonly Action<string> _pub;
    /// <summary>
    /// Null for a new case. It decides the window title, whether LoadAsync reads a stored case and
    /// whether SaveAsync hands pending documents on.
    /// </summary>
    private readonly int? _caseId;
    /// <summary>
    /// Free-text inputs for the case; the amount boxes and the priority are parsed only at save.
    /// </summary>
    private readonly TextBox _tc = new(), _fileNo = new(), _claimant = new(), _fixedAmount = new(), _debt = new(), _extra = new(), _paid = new(), _priority = new(), _note = new();
    private readonly DatePicker _date = new() { SelectedDate = DateTime.Today };
    /// <summary>
    /// The lookup combos display one column and select by the row's ID column, so SelectedValue is
    /// an id or null.
    /// </summary>
    private readonly ComboBox _type = new() { DisplayMemberPath = "KesintiTip", SelectedValuePath = "ID" };
    private readonly ComboBox _office = new() { DisplayMemberPath = "IcraDai", SelectedValuePath = "ID" };
    private readonly ComboBox _bank = new() { DisplayMemberPath = "UNVAN", SelectedValuePath = "ID" };
    private readonly CheckBox _hasFixed = new() { Content = "Sabit kesinti uygulansın" }, _active = new() { Content = "Aktif", IsChecked = true };
    /// <summary>
    /// One tab per document type, each built with the case id, which is null for a new case.
    /// </summary>
    private readonly CaseDocumentsTab[] _documents;
    private readonly Syncfusion.UI.Xaml.Grid.SfDataGrid _rulesGrid = ModulePageBase.WhiteGrid();
    private readonly TextBox _earningType = new(), _value = new(), _deductionType = new();
    /// <summary>
    /// Editable, so text other than the two listed choices is also accepted and stored as typed.
    /// </summary>
    private readonly ComboBox _amountOrRate = new() { IsEditable = true, ItemsSource = new[] { "Tutar", "Oran" } };
    private readonly TextBlock _summary = new() { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };
    /// <summary>
    /// Starts empty and is replaced by the table that LoadAsync reads; PutRule adds rows to it or
    /// changes them.
    /// </summary>
    private DataTable _rules = new();

    public DeductionCaseWindow(KestakipDataService ds, Action<string> pub, int? caseId)
    {
        _ds = ds; _pub = pub; _caseId = caseId;
        // Fixed size with no system frame; DialogShell supplies the title bar and the dragging.
        Title = "Kesinti Dosyası"; Width = 1180; Height = 800; ResizeMode = ResizeMode.NoResize; WindowStyle = WindowStyle.None; WindowStartupLocation = WindowStartupLocation.CenterOwner; Background = Brushes.White;
        _documents = new[] { new CaseDocumentsTab(ds, caseId, (int)DeductionDocumentType.IncomingDocument, "Gelen Evrak"), new CaseDocumentsTab(ds, caseId, (int)DeductionDocumentType.OutgoingDocument, "Giden Evrak"), new CaseDocumentsTab(ds, caseId, (int)DeductionDocumentType.PaymentReceipt, "Ödeme Dekontu") };
        _note.AcceptsReturn = true; _note.TextWrapping = TextWrapping.Wrap;

        var left = BankAccountDialog.FormGrid(); var right = BankAccountDialog.FormGrid();
        BankAccountDialog.AddRow(left, 0, "TC Kimlik No", _tc); BankAccountDialog.AddRow(left, 1, "Dosya No", _fileNo);
        BankAccountDialog.AddRow(left, 2, "Alacaklı", _claimant); BankAccountDialog.AddRow(left, 3, "Tarih", _date);
        BankAccountDialog.AddRow(left, 4, "Kesinti Tipi", _type); BankAccountDialog.AddRow(left, 5, "İcra Dairesi", _office);
        BankAccountDialog.AddRow(left, 6, "Banka Hesabı", _bank); BankAccountDialog.AddRow(left, 7, "Durum", _active);
        BankAccountDialog.AddRow(right, 0, "Sabit Kesinti", _hasFixed); BankAccountDialog.AddRow(right, 1, "Sabit Tutar", _fixedAmount);
        BankAccountDialog.AddRow(right, 2, "Borç Tutarı", _debt); BankAccountDialog.AddRow(right, 3, "Ek Tutar", _extra);
        BankAccountDialog.AddRow(right, 4, "Ödenen Tutar", _paid); BankAccountDialog.AddRow(right, 5, "Öncelik", _priority);
        BankAccountDialog.AddRow(right, 6, "Not", _note); _note.Height = 80;
        var fields = new Grid { Margin = new Thickness(12) };
        fields.ColumnDefinitions.Add(new ColumnDefinition()); fields.ColumnDefinitions.Add(new ColumnDefinition());
        Grid.SetColumn(right, 1); fields.Children.Add(left); fields.Children.Add(right);

        var tabs = new TabControl();
        tabs.Items.Add(new TabItem { Header = "Dosya Bilgileri", Content = new ScrollViewer { Content = fields } });
        // Zip pairs each document tab with its header, in order.
        foreach (var (tab, header) in _documents.Zip(new[] { "Gelen Evrak", "Giden Evrak", "Ödeme Dekontu" })) tabs.Items.Add(new TabItem { Header = header, Content = tab });
        tabs.Items.Add(new TabItem { Header = "Kesinti Kuralları", Content = RulesContent() });
        tabs.Items.Add(new TabItem { Header = "Özet", Content = new ScrollViewer { Content = _summary } });

        var save = ModulePageBase.ActionButton("✓", "Kaydet"); var cancel = ModulePageBase.ActionButton("×", "Vazgeç");
        // Setting DialogResult closes the modal window; false tells the caller that nothing was
        // saved.
        save.Click += async (_, _) => await SaveAsync(); cancel.Click += (_, _) => DialogResult = false;
        var body = new Grid { Margin = new Thickness(16) };
        body.RowDefinitions.Add(new RowDefinition()); body.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        var toolbar = ModulePageBase.Toolbar(save, cancel); Grid.SetRow(toolbar, 1);
        body.Children.Add(tabs); body.Children.Add(toolbar);
        Content = SingleTextEditDialog.DialogShell(caseId.HasValue ? "Kesinti Dosyası Düzenle" : "Yeni Kesinti Dosyası", body);
        // Lookups and fields are filled asynchronously once the window has loaded.
        Loaded += async (_, _) => await LoadAsync();
    }

    private UIElement RulesContent()
    {
        var form = BankAccountDialog.FormGrid();
        BankAccountDialog.AddRow(form, 0, "Kazanç Tipi", _earningType); BankAccountDialog.AddRow(form, 1, "Tutar / Oran", _amountOrRate);
        BankAccountDialog.AddRow(form, 2, "Değer", _value); BankAccountDialog.AddRow(form, 3, "Kesinti Tipi", _deductionType);
        var add = ModulePageBase.ActionButton("+", "Kural Ekle"); var update = ModulePageBase.ActionButton("✎", "Seçili Kuralı Güncelle");
        add.Click += (_, _) => PutRule(null);
        // Update works on the selected grid row; without one it only reports a message.
        update.Click += (_, _) => { if (_rulesGrid.SelectedItem is DataRowView row) PutRule(row.Row); else _pub("Güncellemek için bir kural seçiniz."); };
        // Selecting a rule fills the form, so it can be changed and put back with the update button.
        _rulesGrid.SelectionChanged += (_, _) =>
        {
            // The handler also fires when the selection is cleared; the form then keeps its
            // current text.
            if (_rulesGrid.SelectedItem is not DataRowView row) return;
            _earningType.Text = row["KazancTip"].ToString(); _amountOrRate.Text = row["TutarOran"].ToString();
            // The value is shown in the current culture, the same culture PutRule parses with, so
            // it reads back unchanged.
            _value.Text = Convert.ToString(row["Deger"], CultureInfo.CurrentCulture); _deductionType.Text = row["KesintiTip"].ToString();
        };
        var panel = new Grid { Margin = new Thickness(12) };
        panel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(420) }); panel.ColumnDefinitions.Add(new ColumnDefinition());
        var left = new StackPanel(); left.Children.Add(form); left.Children.Add(ModulePageBase.Toolbar(add, update));
        Grid.SetColumn(_rulesGrid, 1); panel.Children.Add(left); panel.Children.Add(_rulesGrid);
        return panel;
    }

    /// <summary>
    /// Adds a rule (row null) or changes the given one in the rules table; the table is written to the
    /// database on save, so a new case can get its rules before it has an id.
    /// </summary>
    private void PutRule(DataRow? row)
    {
        // An earning type is required; the other three fields may stay empty.
        if (string.IsNullOrWhiteSpace(_earningType.Text)) { _pub("Kazanç tipini giriniz."); return; }
        decimal? value = null;
        if (!string.IsNullOrWhiteSpace(_value.Text))
        {
            // The value is parsed in the current culture, so under a culture with comma decimals
            // "12,5" gives 12.5. Bad text stops the method before any row is touched.
            if (!decimal.TryParse(_value.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out var parsed)) { _pub("Değer sayı olmalıdır."); return; }
            value = parsed;
        }
        // When no row is given, a new one is added to the table and stays in Added state until
        // save.
        row ??= _rules.Rows.Add();
        row["KazancTip"] = _earningType.Text.Trim(); row["TutarOran"] = _amountOrRate.Text.Trim();
        // An empty value is stored as DBNull, which SaveAsync passes on as null.
        row["Deger"] = value.HasValue ? value.Value : DBNull.Value; row["KesintiTip"] = _deductionType.Text.Trim();
    }

    private async Task LoadAsync()
    {
        try
        {
            // Each lookup table is bound through its DefaultView.
            _type.ItemsSource = (await _ds.GetDeductionTypesAsync()).DefaultView;
            _office.ItemsSource = (await _ds.GetEnforcementOfficesAsync()).DefaultView;
            // A new case reads the rules of no case, which gives the empty table with the rule columns.
            _rules = await _ds.GetDeductionRulesAsync(_caseId ?? 0);
            // Rows added here are new rules; the identity and null constraints read with the schema
            // would give them ids or refuse the empty columns.
            foreach (DataColumn column in _rules.Columns) { column.AutoIncrement = false; column.ReadOnly = false; column.AllowDBNull = true; }
            // The grid shows the same table that PutRule changes, so added rows appear at once.
            _rulesGrid.ItemsSource = _rules.DefaultView;
            if (_caseId is int id)
            {
                var found = await _ds.GetDeductionCaseAsync(id);
                // A missing case stops loading here and the fields stay empty.
                if (found.Rows.Count == 0) { _pub("Kesinti dosyası bulunamadı."); return; }
                var r = found.Rows[0];
                _tc.Text = Text(r["TC"]); _fileNo.Text = Text(r["DosyaNo"]); _claimant.Text = Text(r["Alacakli"]);
                // A null date leaves the picker empty.
                _date.SelectedDate = r["Tarih"] == DBNull.Value ? null : Convert.ToDateTime(r["Tarih"], CultureInfo.CurrentCulture);
                // IdOf turns DBNull into null, which leaves the combo with nothing selected.
                _type.SelectedValue = IdOf(r["KesintiTip_ID"]); _office.SelectedValue = IdOf(r["IcraDairesi_ID"]);
                // The office's banks are loaded before the bank is set, so the stored bank id can
                // match an item.
                await LoadBanksAsync(); _bank.SelectedValue = IdOf(r["IcraDairesiBanka_ID"]);
                // A null fixed-deduction flag reads as unchecked.
                _hasFixed.IsChecked = r["SabitKesinti"] != DBNull.Value && Convert.ToBoolean(r["SabitKesinti"], CultureInfo.CurrentCulture);
                _fixedAmount.Text = Text(r["SabitKesintiTutar"]); _debt.Text = Text(r["BorcTutar"]); _extra.Text = Text(r["Ektutar"]);
                _paid.Text = Text(r["OdenenTutar"]); _priority.Text = Text(r["Oncelik"]); _note.Text = Text(r["DosyaNot"]);
                // A null status reads as active, the same default a new case gets.
                _active.IsChecked = r["Durum"] == DBNull.Value || Convert.ToBoolean(r["Durum"], CultureInfo.CurrentCulture);
                var summary = await _ds.GetDeductionCaseSummaryAsync(id);
                // Only the first summary row is shown, as one "column: value" line per column.
                if (summary.Rows.Count > 0) _summary.Text = string.Join(Environment.NewLine, summary.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ": " + Text(summary.Rows[0][c])));
            }
            else _summary.Text = "Özet, dosya kaydedildikten sonra görünür.";
            // Attached after the case's own bank is set, so loading does not replace that choice.
            _office.SelectionChanged += async (_, _) => await LoadBanksAsync();
        }
        catch (Exception ex) { _pub("Dosya yüklenemedi: " + ex.Message); }
    }

    private async Task LoadBanksAsync()
        => _bank.ItemsSource = _office.SelectedValue is null ? null : (await _ds.GetEnforcementOfficeBanksAsync(Convert.ToInt32(_office.SelectedValue, CultureInfo.InvariantCulture))).DefaultView;

    private async Task SaveAsync()
    {
        // TC number and file number are required; nothing is sent without them.
        if (string.IsNullOrWhiteSpace(_tc.Text) || string.IsNullOrWhiteSpace(_fileNo.Text)) { _pub("TC kimlik no ve dosya no giriniz."); return; }
        // Parameter names map to their values. @id is null for a new case, and combo values are
        // null when nothing is chosen.
        var values = new Dictionary<string, object?>
        {
            ["@id"] = _caseId, ["@tc"] = _tc.Text.Trim(), ["@fileNo"] = _fileNo.Text.Trim(), ["@claimant"] = _claimant.Text.Trim(),
            ["@fileDate"] = _date.SelectedDate, ["@deductionTypeId"] = _type.SelectedValue, ["@officeId"] = _office.SelectedValue, ["@bankId"] = _bank.SelectedValue,
            ["@hasFixedAmount"] = _hasFixed.IsChecked == true, ["@fixedAmount"] = Amount(_fixedAmount), ["@debtAmount"] = Amount(_debt),
            ["@extraAmount"] = Amount(_extra), ["@paidAmount"] = Amount(_paid),
            ["@priority"] = int.TryParse(_priority.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out var priority) ? priority : 0,
            ["@note"] = _note.Text.Trim(), ["@active"] = _active.IsChecked == true
        };
        try
        {
            // Returns the case id, which is the new id after an insert; the documents and rules
            // below are tied to it.
            var id = await _ds.SaveDeductionCaseAsync(values);
            // Only a new case hands its documents on here, because its tabs were created without a
            // case id.
            if (!_caseId.HasValue) foreach (var tab in _documents) await tab.SavePendingAsync(id);
            foreach (DataRow rule in _rules.Rows)
            {
                // Unchanged rows are skipped; only rows added or edited since loading are written.
                if (rule.RowState is not (DataRowState.Added or DataRowState.Modified)) continue;
                // An added row is sent with a null id so it is inserted; an edited row sends its
                // loaded ID.
                await _ds.SaveDeductionRuleAsync(rule.RowState == DataRowState.Added ? null : Convert.ToInt32(rule["ID"], CultureInfo.InvariantCulture), id,
                    Text(rule["KazancTip"]), Text(rule["TutarOran"]), rule["Deger"] == DBNull.Value ? null : Convert.ToDecimal(rule["Deger"], CultureInfo.InvariantCulture), Text(rule["KesintiTip"]));
            }
            // This line runs only after the case and every changed rule were written, and it
            // closes the window so ShowDialog returns true. If an exception occurs, the window
            // stays open and shows the message.
            DialogResult = true;
        }
        catch (Exception ex) { _pub("Kayıt hatası: " + ex.Message); }
    }

    /// <summary>
    /// Both DBNull and a null conversion result become empty text.
    /// </summary>
    private static string Text(object value) => value == DBNull.Value ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
    /// <summary>
    /// DBNull becomes null, and any other value is converted to an int.
    /// </summary>
    private static int? IdOf(object value) => value == DBNull.Value ? null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
    // Empty or unreadable text is 0, as in the document tabs.
    private static decimal Amount(TextBox box) => decimal.TryParse(box.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out var amount) ? amount : 0m;
}
