// Stand-in for the vendor's ButtonAdv (the vendor assembly is not served here; written from this
// project's calls only): a WPF Button.
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls;

public class ButtonAdv : Button
{
}
