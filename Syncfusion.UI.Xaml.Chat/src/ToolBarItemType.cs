namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Kind of a toolbar item. Custom items only raise the click event; the others also act.
    /// </summary>
    public enum ToolBarItemType
    {
        Custom,
        Copy,
        Regenerate,
        Like,
        Dislike
    }

    /// <summary>
    /// Side of the input box on which the input toolbar items are placed.
    /// </summary>
    public enum ToolbarPosition
    {
        Left,
        Right
    }
}
