/*
 * Picks ButtonTemplate for string suggestions and leaves every other item to the base selector.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents SuggestionTemplateSelector
    /// </summary>
    public class SuggestionTemplateSelector : DataTemplateSelector
    {
        #region Fields
        /// <summary>
        /// Per instance; holds the same template as buttonTemplate.
        /// </summary>
        private DataTemplate defaultTemplate;
        private DataTemplate buttonTemplate;
        #endregion

        #region Public Methods
        public DataTemplate ButtonTemplate
        {
            // Returns defaultTemplate only when buttonTemplate is null, but the setter always
            // assigns both fields together.
            get { return buttonTemplate ?? defaultTemplate; }
            set { defaultTemplate = buttonTemplate = value; }
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is string)
                return ButtonTemplate;
            return base.SelectTemplate(item, container);
        }

        #endregion
    }
}
