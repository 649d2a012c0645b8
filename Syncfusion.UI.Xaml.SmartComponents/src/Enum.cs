namespace Syncfusion.UI.Xaml.SmartComponents
{
    /// <summary>
    /// Specifies the operation for the SmartInput.
    /// </summary>
    internal enum AIActionType
    {
        /// <summary>
        /// UNKNOWN comes first so it takes the value zero and is the default when no action is
        /// recognised.
        /// </summary>
        UNKNOWN,
        SORT,
        FILTER,
        GROUP,
        CLEAR,
        HIGHLIGHTCELL,
        HIGHLIGHTROW,
        ExportToPDF,
        ExportToExcel
    }

    /// <summary>
    /// Specifies how the semantic suggestion should be displayed.
    /// </summary>
    public enum SuggestionDisplayMode
    {
        /// <summary>
        /// Displays the suggestion inline within the text box.
        /// </summary>
        Inline,
        /// <summary>
        /// Displays the suggestion in a popup view.
        /// </summary>
        Popup
    }
}
