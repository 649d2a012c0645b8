using System.Data;

namespace EvvaTix.Erp.Jalraria.Integrations.Abstractions;

/// <summary>
/// Personel listesini okuyanlar TC, ADI, SOYADI ve AdSoyad kolonlarını kullanır;
/// kaynak AdSoyad vermiyorsa ADI + SOYADI'dan doldurulur.
/// </summary>
internal static class PersonelColumns
{
    public static DataTable AddAdSoyad(DataTable table)
    {
        if (table.Columns.Contains("AdSoyad") || !table.Columns.Contains("ADI") || !table.Columns.Contains("SOYADI"))
        {
            return table;
        }

        table.Columns.Add("AdSoyad", typeof(string));
        foreach (DataRow row in table.Rows)
        {
            row["AdSoyad"] = $"{row["ADI"]} {row["SOYADI"]}".Trim();
        }

        return table;
    }
}
