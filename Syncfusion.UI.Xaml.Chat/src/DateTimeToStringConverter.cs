using System;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents DateTimeToStringConverter
    /// </summary>
    public class DateTimeToStringConverter : IValueConverter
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
            // Only DateTime values are formatted; anything else, including null, passes through
            // unchanged.
            if (value is DateTime)
            {
                // ToShortTimeString follows the current thread culture, not the culture argument.
                return ((DateTime)value).ToShortTimeString();
            }

            return value;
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
            // One-way only; a TwoWay binding would throw here.
            throw new NotImplementedException();
        }

        #endregion
    }
}
