using Syncfusion.Windows.Shared;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents Author
    /// </summary>
    public class Author : NotificationObject
    {
        #region Fields
        /// <summary>
        /// Each setter raises PropertyChanged even when the new value equals the old one, so bound
        /// views refresh on every assignment.
        /// </summary>
        object content;
        DataTemplate contentTemplate;
        string name;
        ImageSource imageSource;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Content
        /// </summary>
        public object Content
        {
            // Content and ContentTemplate are independent; setting one leaves the other as it was.
            get { return content; }
            set { content = value; RaisePropertyChanged("Content"); }
        }

        /// <summary>
        /// Gets or sets the ContentTemplate
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return contentTemplate; }
            set { contentTemplate = value; RaisePropertyChanged("ContentTemplate"); }
        }

        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged("Name"); }
        }

        /// <summary>
        /// Gets or sets the ImageSource
        /// </summary>
        public ImageSource ImageSource
        {
            get { return imageSource; }
            set { imageSource = value; RaisePropertyChanged("ImageSource"); }
        }

        #endregion
    }
}
