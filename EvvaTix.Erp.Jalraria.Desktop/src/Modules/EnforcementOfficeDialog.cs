/*
 * A borderless modal form for one record with five text fields, prefilled from an optional data
 * row, whose trimmed values the caller reads through properties after checking the dialog result.
 */
namespace EvvaTix.Erp.Jalraria.Desktop.Modules;

using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

public sealed class EnforcementOfficeDialog : Window
{
    private readonly TextBox _name=new(),_city=new(),_phone=new(),_email=new(),_contact=new();
    public EnforcementOfficeDialog(DataRowView? row){
        Title="İcra Dairesi";Width=640;Height=420;ResizeMode=ResizeMode.NoResize;WindowStyle=WindowStyle.None;WindowStartupLocation=WindowStartupLocation.CenterOwner;Background=Brushes.White;
        // A null row leaves every box blank for a new entry; IcraDai is read unconditionally,
        // while the other columns are read only if the table has them.
        if(row!=null){_name.Text=row["IcraDai"].ToString();if(row.Row.Table.Columns.Contains("Sehir"))_city.Text=row["Sehir"].ToString();if(row.Row.Table.Columns.Contains("Telefon"))_phone.Text=row["Telefon"].ToString();if(row.Row.Table.Columns.Contains("EPosta"))_email.Text=row["EPosta"].ToString();if(row.Row.Table.Columns.Contains("KontaktKisi"))_contact.Text=row["KontaktKisi"].ToString();}
        var save=ModulePageBase.ActionButton("✓","Kaydet");var cancel=ModulePageBase.ActionButton("×","Vazgeç");
        // Save closes with true only when the name holds non-whitespace text; otherwise the click
        // is ignored and the dialog stays open.
        save.Click+=(_,_)=>{if(!string.IsNullOrWhiteSpace(_name.Text))DialogResult=true;};cancel.Click+=(_,_)=>DialogResult=false;
        var grid=BankAccountDialog.FormGrid();
        BankAccountDialog.AddRow(grid,0,"İcra Dairesi",_name);BankAccountDialog.AddRow(grid,1,"Şehir",_city);BankAccountDialog.AddRow(grid,2,"Telefon",_phone);BankAccountDialog.AddRow(grid,3,"E-Posta",_email);BankAccountDialog.AddRow(grid,4,"Kontakt Kişi",_contact);
        var body=new StackPanel{Margin=new Thickness(24)};body.Children.Add(grid);body.Children.Add(ModulePageBase.Toolbar(save,cancel));Content=SingleTextEditDialog.DialogShell("İcra Dairesi",body);
    }
    /// <summary>
    /// Values are trimmed on each read, so "  Ankara " comes back as "Ankara".
    /// </summary>
    public string OfficeName=>_name.Text.Trim();public string City=>_city.Text.Trim();public string Phone=>_phone.Text.Trim();public string Email=>_email.Text.Trim();public string ContactPerson=>_contact.Text.Trim();
}
