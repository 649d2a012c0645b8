namespace EvvaTix.Erp.Jalraria.Desktop.Modules;

/// <summary>The two definition lists that SimpleDefinitionPage serves.</summary>
public enum DefinitionKind
{
    DeductionTypes,
    EnforcementOffice,
}
