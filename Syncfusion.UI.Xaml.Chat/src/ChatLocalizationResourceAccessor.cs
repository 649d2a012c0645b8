using System.Collections.Generic;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Gives the display strings of the chat controls by key.
    /// </summary>
    public class ChatLocalizationResourceAccessor
    {
        #region Fields

        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>
        {
            { "Copy", "Copy" },
            { "Regenerate", "Regenerate" },
            { "Like", "Like" },
            { "Dislike", "Dislike" },
        };

        #endregion

        #region Properties

        /// <summary>
        /// Gets the shared instance.
        /// </summary>
        public static ChatLocalizationResourceAccessor Instance { get; } = new ChatLocalizationResourceAccessor();

        #endregion

        #region Methods

        /// <summary>
        /// Returns the string for the key, or the key itself when it has none.
        /// </summary>
        public string GetString(string key)
        {
            return strings.TryGetValue(key, out var value) ? value : key;
        }

        #endregion
    }
}
