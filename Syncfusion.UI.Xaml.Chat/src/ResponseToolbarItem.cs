/*
 * A toolbar item used for responses. It adds an internal, nullable IsLiked flag to the properties
 * shared through ToolbarItemBase.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents ResponseToolbarItem
    /// </summary>
    public class ResponseToolbarItem : ToolbarItemBase
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to null, so the flag starts with no value; the other possible states are true
        /// and false.
        /// </summary>
        internal static readonly DependencyProperty IsLikedProperty = DependencyProperty.Register(
            nameof(IsLiked),
            typeof(bool?),
            typeof(ResponseToolbarItem),
            new PropertyMetadata(null));
        #endregion

        #region Public Property

        internal bool? IsLiked
        {
            get { return (bool?)GetValue(IsLikedProperty); }
            set { SetValue(IsLikedProperty, value); }
        }
        #endregion
    }
}
