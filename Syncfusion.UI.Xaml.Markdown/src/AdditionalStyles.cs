/*
 * Two groups of appearance values are stored as WPF dependency properties, so unset values fall
 * back to their registered defaults. TableSettings holds a header style, a content style, a
 * background brush and a border brush. ThematicSettings holds a border brush and a line thickness.
 */
using System.Windows;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Markdown
{
    internal class TableSettings : DependencyObject
    {
        /// <summary>
        /// Registered without metadata, so the default is null. The constructor gives each instance
        /// its own value.
        /// </summary>
        internal static readonly DependencyProperty HeaderStyleProperty = DependencyProperty.Register("HeaderStyle", typeof(HeaderSettings), typeof(TableSettings));

        internal static readonly DependencyProperty ContentStyleProperty = DependencyProperty.Register("ContentStyle", typeof(FontSettings), typeof(TableSettings));

        /// <summary>
        /// The default brush is created once at registration and shared by every TableSettings that
        /// never sets its own Background.
        /// </summary>
        internal static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(SolidColorBrush), typeof(TableSettings), new PropertyMetadata(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFFFF"))));


        /// <summary>
        /// The color string is ARGB with alpha first: alpha 0x0E (14 of 255) over black gives a
        /// faint border.
        /// </summary>
        internal static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(SolidColorBrush), typeof(TableSettings), new PropertyMetadata(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0E000000"))));
        internal HeaderSettings HeaderStyle
        {
            get { return (HeaderSettings)GetValue(HeaderStyleProperty); }
            set { SetValue(HeaderStyleProperty, value); }
        }

        internal FontSettings ContentStyle
        {
            get { return (FontSettings)GetValue(ContentStyleProperty); }
            set { SetValue(ContentStyleProperty, value); }
        }
        internal SolidColorBrush Background
        {
            get { return (SolidColorBrush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        internal SolidColorBrush BorderBrush
        {
            get { return (SolidColorBrush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        /// <summary>
        /// Each instance gets its own header and content objects as local values. Without this,
        /// both getters would return null.
        /// </summary>
        public TableSettings()
        {
            HeaderStyle = new HeaderSettings();
            ContentStyle = new FontSettings();
        }
    }

    internal class ThematicSettings:DependencyObject
    {
        internal static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(SolidColorBrush), typeof(ThematicSettings), new PropertyMetadata(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0E000000"))));

        /// <summary>
        /// The default must be the double 1.0. An int literal would not match the registered type
        /// and registration would throw.
        /// </summary>
        internal static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(double), typeof(ThematicSettings), new PropertyMetadata(1.0));

        internal SolidColorBrush BorderBrush
        {
            get { return (SolidColorBrush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        internal double BorderThickness
        {
            get { return (double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }
    }
}
