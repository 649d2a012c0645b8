using System;

namespace Syncfusion.UI.Xaml.Markdown
{
    /// <summary>
    /// Event arguments for hyperlink clicked event
    /// </summary>
    public class MarkdownHyperlinkClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the URL of the clicked hyperlink
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the default navigation behavior should be cancelled
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Initializes a new instance of the MarkdownHyperlinkClickedEventArgs class
        /// </summary>
        /// <param name="url">The URL of the clicked hyperlink</param>
        public MarkdownHyperlinkClickedEventArgs(string url)
        {
            // Holds the clicked link's URI string, absolute unless the link is relative.
            Url = url;
            // Navigation proceeds unless a handler opts out. All handlers share this one object,
            // so the last value written wins.
            Cancel = false;
        }
    }
}
