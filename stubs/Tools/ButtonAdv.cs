// Stand-in for the vendor's ButtonAdv (the vendor assembly is not served here): a WPF Button.
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls;

public class ButtonAdv : Button
{
}
