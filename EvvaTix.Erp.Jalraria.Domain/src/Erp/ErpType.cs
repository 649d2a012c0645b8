/*
 * Lists the supported ERP systems, stored by their explicit integer values.
 */
namespace EvvaTix.Erp.Jalraria.Domain.Erp;

public enum ErpType
{
    Netsis = 0,
    Logo = 1,
    LogoBulutErp = 2,
    LogoJHR = 3,
    LogoJHROnPremise = 4,
    Dia = 5,
}
