using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents ChatItemTemplateSelector
    /// </summary>
    public class ChatItemTemplateSelector : DataTemplateSelector
    {
        #region Fields

        /// <summary>
        /// Per instance, like the header template.
        /// </summary>
        DataTemplate defaultTemplate;
        /// <summary>
        /// Per instance.
        /// </summary>
        DataTemplate headerTemplate;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the HeaderTemplate.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get
            {
                return headerTemplate;
            }

            set
            {
                headerTemplate = value;
            }
        }

        /// <summary>
        /// Gets or sets the DefaultTemplate.
        /// </summary>
        public DataTemplate DefaultTemplate
        {
            get
            {
                return defaultTemplate;
            }

            set
            {
                defaultTemplate = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Header items get HeaderTemplate and everything else gets DefaultTemplate. There is no
        /// base fallback, so a null DefaultTemplate gives null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is HeaderItem)
                return HeaderTemplate;
            return DefaultTemplate;
        }

        #endregion
    }
}
