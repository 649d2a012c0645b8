namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents an item of the input toolbar beside the prompt box.
    /// </summary>
    public class InputToolbarItem : ToolbarItemBase
    {
    }
}
