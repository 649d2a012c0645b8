// Stand-in for the vendor's licence registration (the vendor assembly is not served here; written
// from this project's calls only). It keeps the licence check in force: it holds no vendor key
// check, so no key it is given makes the product licensed. The vendor's ValidateLicense reads the
// same state.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    /// <summary>The last key handed to RegisterLicense, or null when none was.</summary>
    internal static string? RegisteredKey { get; private set; }

    /// <summary>Always false: the stand-in cannot tell a valid vendor key, so the product stays unlicensed.</summary>
    internal static bool IsLicensed => false;

    public static void RegisterLicense(string licenseKey) => RegisteredKey = licenseKey;
}
