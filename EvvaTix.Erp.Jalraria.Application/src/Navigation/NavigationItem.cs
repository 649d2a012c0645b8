namespace EvvaTix.Erp.Jalraria.Application.Navigation;

/// <summary>
/// Menü / gezinti için hafif liste modeli.
/// </summary>
public sealed record NavigationItem(string Title, string Key, string Group, bool IsEnabled = true);
