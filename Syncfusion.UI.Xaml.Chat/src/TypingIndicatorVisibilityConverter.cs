using System;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents TypingIndicatorVisibilityConverter
    /// </summary>
    public class TypingIndicatorVisibilityConverter : IValueConverter
    {
        #region Methods
        /// <summary>
        /// Converts source data to the target object
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The converter parameter</param>
        /// <param name="culture">The culture</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives Visible. False, null and non-bool values give Collapsed,
            // which takes no layout space.
            return ((value is bool && (bool)value) ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>
        /// Converts target back to the source
        /// </summary>
        /// <param name="value">The source data</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The converter parameter</param>
        /// <param name="culture">The culture</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotImplementedException();
        }

        #endregion
    }
}
