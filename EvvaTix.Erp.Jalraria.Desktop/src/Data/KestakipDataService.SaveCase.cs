/*
 * Saves deduction cases and users from dictionaries whose keys are the SQL parameter names, and
 * lists users with their permission flags. A missing, null or non-positive @id inserts and returns
 * the new identity; otherwise the row is updated and the same ID returned.
 */
using System.Data;
using EvvaTix.Erp.Jalraria.Desktop.Data;

namespace EvvaTix.Erp.Jalraria.Desktop.Data;

public sealed partial class KestakipDataService
{
    public async Task<int> SaveDeductionCaseAsync(Dictionary<string, object?> values)
    {
        var id = values.TryGetValue("@id", out var currentId) ? Convert.ToInt32(currentId ?? 0) : 0;
        if (id <= 0)
            return await ExecuteScalarIntAsync("""
insert into dbo.ATA_T_ICRADOSYA_KESTAKIP
    (TC, DosyaNo, Alacakli, Tarih, KesintiTip_ID, IcraDairesi_ID, IcraDairesiBanka_ID,
     SabitKesinti, SabitKesintiTutar, BorcTutar, Ektutar, OdenenTutar, Oncelik, DosyaNot, Durum)
values
    (@tc, @fileNo, @claimant, @fileDate, @deductionTypeId, @officeId, @bankId,
     @hasFixedAmount, @fixedAmount, @debtAmount, @extraAmount, @paidAmount, @priority, @note, @active);
select cast(scope_identity() as int);
""", values);

        await ExecuteAsync("""
update dbo.ATA_T_ICRADOSYA_KESTAKIP
set TC = @tc, DosyaNo = @fileNo, Alacakli = @claimant, Tarih = @fileDate,
    KesintiTip_ID = @deductionTypeId, IcraDairesi_ID = @officeId, IcraDairesiBanka_ID = @bankId,
    SabitKesinti = @hasFixedAmount, SabitKesintiTutar = @fixedAmount,
    BorcTutar = @debtAmount, Ektutar = @extraAmount, OdenenTutar = @paidAmount,
    Oncelik = @priority, DosyaNot = @note, Durum = @active
where ID = @id
""", values);
        return id;
    }

    /// <summary>
    /// Null permission flags read as false and a null Aktif reads as true.
    /// </summary>
    public Task<DataTable> GetUsersAsync()
        => QueryAsync("""
select ID, UsersName,
    cast(isnull(YetkiDosyIslemleri, 0) as bit)       as YetkiDosyIslemleri,
    cast(isnull(YetkiHesaplamaIslemleri, 0) as bit)  as YetkiHesaplamaIslemleri,
    cast(isnull(YetkiTanimlamaIslemleri, 0) as bit)  as YetkiTanimlamaIslemleri,
    cast(isnull(Yetki4, 0) as bit) as Yetki4,
    cast(isnull(Yetki5, 0) as bit) as Yetki5,
    cast(isnull(Aktif, 1) as bit)  as Aktif
from dbo.USERTABLE
order by UsersName
""");

    public async Task<int> SaveUserAsync(Dictionary<string, object?> values)
    {
        var id = values.TryGetValue("@id", out var currentId) ? Convert.ToInt32(currentId ?? 0) : 0;
        if (id <= 0)
            return await ExecuteScalarIntAsync("""
insert into dbo.USERTABLE
    (UsersName, UserPassword, YetkiDosyIslemleri, YetkiHesaplamaIslemleri,
     YetkiTanimlamaIslemleri, Yetki4, Yetki5, Aktif)
values
    (@userName, @password, @filePermission, @calculationPermission,
     @definitionPermission, @permission4, @permission5, @active);
select cast(scope_identity() as int);
""", values);

        await ExecuteAsync("""
update dbo.USERTABLE
set UsersName = @userName,
    UserPassword = case when @password is null or @password = N'' then UserPassword else @password end,
    YetkiDosyIslemleri = @filePermission,
    YetkiHesaplamaIslemleri = @calculationPermission,
    YetkiTanimlamaIslemleri = @definitionPermission,
    Yetki4 = @permission4, Yetki5 = @permission5, Aktif = @active
where ID = @id
""", values);
        return id;
    }
}
