// Stand-in for the vendor's skin manager (the vendor assembly is not served here; written from this
// project's calls only). The stand-in ships no themes, so the controls keep WPF's default styles
// whatever the flag says.
namespace Syncfusion.SfSkinManager;

public static class SfSkinManager
{
    public static bool ApplyThemeAsDefaultStyle { get; set; }
}
