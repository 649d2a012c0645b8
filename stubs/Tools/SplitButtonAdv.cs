// Stand-in for the vendor's SplitButtonAdv (the vendor assembly is not served here; written from
// this project's calls only): a button whose click drops down its ContextMenu below it.
using System.Windows.Controls.Primitives;

namespace Syncfusion.Windows.Tools.Controls;

public class SplitButtonAdv : ButtonAdv
{
    protected override void OnClick()
    {
        base.OnClick();
        if (ContextMenu is null) return;
        ContextMenu.PlacementTarget = this;
        ContextMenu.Placement = PlacementMode.Bottom;
        ContextMenu.IsOpen = true;
    }
}
