using System;
using System.Windows;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Selection behavior for a suggestion element. When present, it replaces the plain
    /// mouse-down tap of the SuggestionsViewer.
    /// </summary>
    public interface ISuggestionSelectionBehavior
    {
        /// <summary>
        /// Starts watching the element for a selection.
        /// </summary>
        void Attach(FrameworkElement element);

        /// <summary>
        /// Stops watching the element.
        /// </summary>
        void Detach(FrameworkElement element);

        /// <summary>
        /// Raised when the element's suggestion is selected.
        /// </summary>
        event EventHandler<SuggestionClickedEventArgs> Selected;
    }
}
