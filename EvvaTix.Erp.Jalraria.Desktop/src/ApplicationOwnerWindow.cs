/*
 * Invisible, zero-size window kept off the taskbar, used only as the owner of other windows.
 */
using System.Windows;

namespace EvvaTix.Erp.Jalraria.Desktop;

public sealed class ApplicationOwnerWindow : Window
{
    public ApplicationOwnerWindow()
    {
        Width = 0;
        Height = 0;
        ShowInTaskbar = false;
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        AllowsTransparency = true;
        Opacity = 0;
    }
}
