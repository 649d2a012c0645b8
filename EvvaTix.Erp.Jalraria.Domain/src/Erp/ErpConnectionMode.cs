/*
 * Distinguishes the two ways of reaching an ERP: SQL or web service.
 */
namespace EvvaTix.Erp.Jalraria.Domain.Erp;

public enum ErpConnectionMode
{
    Sql = 0,
    WebService = 1,
}
