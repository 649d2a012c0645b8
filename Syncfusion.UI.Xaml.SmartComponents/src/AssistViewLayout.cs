using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.UI.Xaml.Chat;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    /// <summary>The panel beside the smart grid that holds the assist view the user types requests into.</summary>
    internal class AssistViewLayout : Border
    {
        public AssistViewLayout()
        {
            BorderBrush = Brushes.LightGray;
            BorderThickness = new Thickness(1, 0, 0, 0);
            Child = AssistView;
        }

        public SfAIAssistView AssistView { get; } = new SfAIAssistView();
    }
}
