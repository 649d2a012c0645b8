using System;
using System.IO;

namespace EvvaTix.Erp.Jalraria.Desktop;

/// <summary>
/// Files live under ProgramData, so every Windows user on the machine shares them.
/// </summary>
public static class AppPaths
{
    /// <summary>
    /// These names form the folder path; changing any of them leaves existing provisioning,
    /// settings and activation files unfound.
    /// </summary>
    private const string Vendor  = "Calritix";
    private const string Line    = "Lob";
    private const string Product = "Jalraria";

    /// <summary>
    /// Ortak uygulama verisi klasörü (ProgramData) altındaki kök klasör.
    /// </summary>
    public static string RootFolder =>
        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            Vendor, Line, Product);

    /// <summary>Kurulum (provisioning) dosyası.</summary>
    public static string ProvisioningFile => Path.Combine(RootFolder, "kestakip-provisioning.enc");
    /// <summary>Uygulama ayarları dosyası.</summary>
    public static string SettingsFile     => Path.Combine(RootFolder, "settings.enc");
    /// <summary>Lisans aktivasyon dosyası.</summary>
    public static string ActivationFile   => Path.Combine(RootFolder, "activation.calritix");
}
