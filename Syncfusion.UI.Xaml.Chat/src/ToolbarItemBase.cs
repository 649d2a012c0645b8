/*
 * A DependencyObject base for toolbar items, holding bindable IsEnabled, Tooltip, Visible,
 * ItemTemplate and ItemType values.
 */
using Syncfusion.Windows.Shared;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Chat
{
    public abstract class ToolbarItemBase : DependencyObject
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults: IsEnabled true, Tooltip an empty string, Visible true, ItemTemplate null, and
        /// ItemType Custom.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled",
                                                                                                                         typeof(bool), typeof(ToolbarItemBase), new PropertyMetadata(true, null));


        public static readonly DependencyProperty TooltipProperty = DependencyProperty.Register("Tooltip",
                                                                                                                         typeof(string), typeof(ToolbarItemBase), new PropertyMetadata(string.Empty, null));

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible",
                                                                                                                         typeof(bool), typeof(ToolbarItemBase), new PropertyMetadata(true, null));

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate",
                                                                                                                          typeof(DataTemplate), typeof(ToolbarItemBase), new PropertyMetadata());

        public static readonly DependencyProperty ItemTypeProperty = DependencyProperty.Register("ItemType",
                                                                                                                         typeof(ToolBarItemType), typeof(ToolbarItemBase), new PropertyMetadata(ToolBarItemType.Custom));

        #endregion

        #region Internal Dependency Property

        /// <summary>
        /// A plain CLR property, not a dependency property, so setting it raises no change
        /// notification and it cannot be a binding target.
        /// </summary>
        internal int Index { get; set; }


        #endregion
        #region Public Properties

        /// <summary>
        /// Get/Set property for IsEnabled of ToolBar item
        /// </summary>
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// Gets/sets the Tooltip of toolbar item
        /// </summary>
        public string Tooltip
        {
            get { return (string)GetValue(TooltipProperty); }
            set { SetValue(TooltipProperty, value); }
        }

        /// <summary>
        /// Gets/sets the Visible property of toolbaritem
        /// </summary>
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Gets/sets the ItemTemplate
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Gets/sets the ItemType of toolbar item
        /// </summary>
        public ToolBarItemType ItemType
        {
            get { return (ToolBarItemType)GetValue(ItemTypeProperty); }
            set { SetValue(ItemTypeProperty, value); }
        }

        #endregion
    }
}
