// Stand-in for the vendor's Syncfusion.Licensing.Platform (assembly not available here), written
// from this project's calls only. See README, "Stand-ins".
namespace Syncfusion.Licensing;

/// <summary>UI platform whose licence a control asks for.</summary>
public enum Platform
{
    WPF
}
