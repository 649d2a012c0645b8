using System;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Provides data for the InputToolbarItemClicked event.
    /// </summary>
    public class InputToolbarItemClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the clicked input toolbar item.
        /// </summary>
        public InputToolbarItem Item { get; }

        public InputToolbarItemClickedEventArgs(InputToolbarItem item)
        {
            Item = item;
        }
    }

    /// <summary>
    /// Provides data for the ResponseToolbarItemClicked event.
    /// </summary>
    public class ResponseToolbarItemClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the clicked response toolbar item.
        /// </summary>
        public ResponseToolbarItem Item { get; }

        /// <summary>
        /// Gets the chat item whose toolbar was clicked.
        /// </summary>
        public ChatItem ChatItem { get; }

        public ResponseToolbarItemClickedEventArgs(ResponseToolbarItem item, ChatItem chatItem)
        {
            Item = item;
            ChatItem = chatItem;
        }
    }
}
