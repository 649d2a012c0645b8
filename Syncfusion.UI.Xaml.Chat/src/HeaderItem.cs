/*
 * A message-shaped placeholder. ChatItemTemplateSelector gives it the header template, and
 * SortedMessages places one first, dated DateTime.MinValue.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Chat
{
    public class HeaderItem : IMessage
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the HeaderTemplate.
        /// </summary>
        public DataTemplate HeaderTemplate { get; set; }

        public Author Author { get; set; }

        public DateTime DateTime { get; set; }
        #endregion
    }
}
