// Stand-in for the vendor's Syncfusion.Windows.Shared.LicenseHelper (assembly not available here),
// written from this project's calls only. It reads the licence state that
// SyncfusionLicenseProvider.RegisterLicense keeps, which is never valid. See README, "Stand-ins".
using System.Windows;
using Syncfusion.Licensing;

namespace Syncfusion.Windows.Shared;

/// <summary>The licence check that the controls run when they load.</summary>
public static class LicenseHelper
{
    private static bool _told;

    /// <summary>
    /// True when a valid licence for the platform was registered. Otherwise false, and with
    /// <paramref name="showMessage"/> the user is told once per process.
    /// </summary>
    public static bool ValidateLicense(bool showMessage, Platform platform, string product)
    {
        if (SyncfusionLicenseProvider.IsLicensed)
            return true;
        if (showMessage && !_told)
        {
            _told = true;
            MessageBox.Show($"No valid Syncfusion {platform} licence is registered. {product}".TrimEnd(),
                "Syncfusion License", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        return false;
    }
}
