/*
 * Asks the owning chat's ViewTemplateSelector first. If that gives no template, text messages get
 * TextTemplate and any other item falls back to the base selector.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents ViewTemplateSelector
    /// </summary>
    public class ViewTemplateSelector : DataTemplateSelector
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the TextTemplate
        /// </summary>
        public DataTemplate TextTemplate { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Selects the TextTemplate
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null anywhere along this chain, whether no chat or no selector, gives a null
            // template, and the fallback below is then used.
            DataTemplate template = ChatItem.GetChat(container)?.ViewTemplateSelector?.SelectTemplate(item, container);
            if (template == null)
            {
                if (!(item is ITextMessage))
                    return base.SelectTemplate(item, container);
                else
                    template = TextTemplate;
            }
            return template;
        }

        #endregion
    }
}
