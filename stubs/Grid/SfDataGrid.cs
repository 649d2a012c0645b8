// Stand-in for the vendor's SfDataGrid (the vendor assembly is not served here; written from this
// project's calls only). WPF's DataGrid shows the rows; the smart grid (Syncfusion.UI.Xaml.SmartComponents) adds its own members
// to this partial class in other files.
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Grid;

public partial class SfDataGrid : DataGrid
{
}
