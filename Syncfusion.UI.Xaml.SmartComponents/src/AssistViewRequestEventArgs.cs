#if WPF
using System.Windows.Controls;
#endif
using System.ComponentModel;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    public class AssistViewRequestEventArgs : CancelEventArgs
    {
        public string Prompt { get; internal set; }
    }
}
