using System;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents TimeBreakValueConverter
    /// </summary>
    public class TimeBreakValueConverter : IValueConverter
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
            if (value is DateTime)
            {
                var time = (DateTime)value;
                // Compared against the local current date, so 23:59 yesterday shows a long date
                // while 00:01 today shows Today.
                if (time.Date == DateTime.Today.Date)
                {
                    // A fixed word, not taken from the culture argument.
                    return "Today";
                }

                // Other dates use the current thread culture's long date format.
                return time.ToLongDateString();
            }

            // Non-DateTime values pass through unchanged.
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
            throw new NotImplementedException();
        }

        #endregion
    }
}
