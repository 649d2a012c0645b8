/*
 * Checks the ERP type extensions, the default source names and two domain defaults. The value 99,
 * cast into the enum but not defined in it, shows the fallbacks: Sql mode, "Netsis" display text
 * and the Netsis-style source names.
 */
using EvvaTix.Erp.Jalraria.Domain.Deduction;
using EvvaTix.Erp.Jalraria.Domain.Employees;
using EvvaTix.Erp.Jalraria.Domain.Erp;

namespace EvvaTix.Erp.Jalraria.Tests.Domain;

public class DomainRuleTests
{
    /// <summary>
    /// Every row also checks that IsWebService agrees with GetConnectionMode.
    /// </summary>
    [Theory]
    [InlineData(ErpType.Netsis, ErpConnectionMode.Sql)]
    [InlineData(ErpType.LogoJHROnPremise, ErpConnectionMode.Sql)]
    [InlineData(ErpType.LogoBulutErp, ErpConnectionMode.WebService)]
    [InlineData(ErpType.LogoJHR, ErpConnectionMode.WebService)]
    [InlineData(ErpType.Dia, ErpConnectionMode.WebService)]
    [InlineData((ErpType)99, ErpConnectionMode.Sql)]
    public void ConnectionModeFollowsTheErpType(ErpType type, ErpConnectionMode mode)
    {
        Assert.Equal(mode, type.GetConnectionMode());
        Assert.Equal(mode == ErpConnectionMode.WebService, type.IsWebService());
    }

    [Fact]
    public void DisplayTextRoundTripsAndUnknownTextFallsBackToNetsis()
    {
        // Each defined type's display string parses back to the same type. Unrecognised text,
        // including a lowercase name and null, parses to Netsis.
        foreach (var type in Enum.GetValues<ErpType>())
            Assert.Equal(type, ErpTypeExtensions.ParseDisplayString(type.ToDisplayString()));
        Assert.Equal("Netsis", ((ErpType)99).ToDisplayString());
        Assert.Equal(ErpType.Netsis, ErpTypeExtensions.ParseDisplayString("logo"));
        Assert.Equal(ErpType.Netsis, ErpTypeExtensions.ParseDisplayString(null!));
    }

    [Fact]
    public void DefaultSourceNamesPerErpType()
    {
        // The undefined value gets this set of four names, compared as a whole tuple.
        Assert.Equal(("ATA_W_PERSONEL_LISTE_KESTAKIP", "ATA_W_PERSONELBILGI", "TBLPUANTAJ", "KYKM_AD"),
            ((ErpType)99).GetDefaultSourceNames());
        Assert.Equal("LOGO_JHR_PUANTAJ_SERVICE", ErpType.LogoJHR.GetDefaultSourceNames().AttendanceSummaries);
        Assert.Equal("DIA_PERSONEL_LISTE_SERVICE", ErpType.Dia.GetDefaultSourceNames().Employees);
    }

    [Fact]
    public void NewCaseOwesItsPrincipalAndEmptyNameTrims()
    {
        // A new case with an amount of 1500 has both its total and its remaining amount at 1500
        // and is active. An Employee with no names set has an empty FullName.
        var dosya = new DeductionCase(1, 2, "2024/15", 1, 1500m);
        Assert.Equal(1500m, dosya.TotalAmount);
        Assert.Equal(1500m, dosya.RemainingAmount);
        Assert.True(dosya.IsActive);
        Assert.Equal("", new Employee().FullName);
    }
}
