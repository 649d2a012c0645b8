using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents EditTemplateSelector
    /// </summary>
    public class EditTemplateSelector : DataTemplateSelector
    {
        #region Public Methods

        /// <summary>
        /// Selects the TextTemplate
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only text messages get TextTemplate; everything else goes to the base, which returns
            // null.
            if (item is ITextMessage)
                return TextTemplate;
            return base.SelectTemplate(item, container);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the TextTemplate
        /// </summary>
        public DataTemplate TextTemplate { get; set; }

        #endregion
    }
}
