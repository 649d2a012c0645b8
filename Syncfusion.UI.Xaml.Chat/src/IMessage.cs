using System;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents a message shown by the AI assist view, placed by its DateTime.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// Gets the Author
        /// </summary>
        Author Author { get; }

        /// <summary>
        /// Gets the DateTime
        /// </summary>
        DateTime DateTime { get; }
    }

    /// <summary>
    /// Represents a message that carries text.
    /// </summary>
    public interface ITextMessage : IMessage
    {
        /// <summary>
        /// Gets the Text
        /// </summary>
        string Text { get; }
    }
}
