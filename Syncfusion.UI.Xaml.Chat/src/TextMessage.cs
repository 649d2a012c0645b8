using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;
using System;
using Syncfusion.Windows.Tools.Controls;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents TextMessage
    /// </summary>
    public class TextMessage : NotificationObject, ITextMessage
    {
        #region Fields

        string text;
        Author author;
        DateTime dateTime;
       
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Text
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; RaisePropertyChanged("Text"); }
        }

        /// <summary>
        /// Gets or sets the Author
        /// </summary>
        public Author Author
        {
            get { return author; }
            set { author = value; RaisePropertyChanged("Author"); }
        }

        /// <summary>
        /// Gets or sets the DateTime
        /// </summary>
        public DateTime DateTime
        {
            get { return dateTime; }
            set
            {
                // Kept to whole seconds, so 10:15:30.750 becomes 10:15:30, and the rebuilt value
                // has Kind Unspecified. Messages sent in the same second share a time.
                dateTime = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);
                RaisePropertyChanged("DateTime");
            }
        }
        #endregion
    }
}
