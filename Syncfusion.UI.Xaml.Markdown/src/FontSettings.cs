/*
 * Holds five text-styling values (size, brush, weight, style, decorations) as WPF dependency
 * properties, so they can take part in bindings, styles and value inheritance through the property
 * system. Each CLR property only wraps GetValue and SetValue on its registered key, and the
 * registered metadata supplies the value returned for anything never set. The properties are
 * independent of one another, so they can be set in any order.
 */
using System.Windows;
using System.Windows.Media;

namespace Syncfusion.UI.Xaml.Markdown
{
    internal class FontSettings : DependencyObject
    {

        public FontSettings()
        {
        }

        #region [FontSize]

        /// <summary>
        /// Default 14 applies to any instance whose FontSize was never set or was cleared. No
        /// validation callback is registered, so any double, including zero or negative, is stored
        /// as given.
        /// </summary>
        internal static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(FontSettings),
                new PropertyMetadata(14d));

        internal double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        #endregion

        #region [Foreground]

        /// <summary>
        /// The brush is built once, when the static field is initialized. Every instance that
        /// leaves Foreground unset returns that same brush object.
        /// </summary>
        internal static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(SolidColorBrush), typeof(FontSettings),
                 new PropertyMetadata(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1B1B1B"))));

        /// <summary>
        /// Get or set brush that paints the Text.
        /// </summary>
        internal SolidColorBrush Foreground
        {
            get
            {
                return (SolidColorBrush)GetValue(ForegroundProperty);
            }
            set
            {
                SetValue(ForegroundProperty, value);
            }
        }

        #endregion

        #region [FontWeight]
        /// <summary>
        /// FontWeight and FontStyle are value types, so unset instances read Normal rather than
        /// null.
        /// </summary>
        internal static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(FontSettings),
                new PropertyMetadata(FontWeights.Normal));

        /// <summary>
        /// Get/Set the font weight of the text.
        /// </summary>
        internal FontWeight FontWeight
        {
            get
            {
                return (FontWeight)GetValue(FontWeightProperty);
            }
            set
            {
                SetValue(FontWeightProperty, value);
            }
        }
        #endregion

        #region [FontStyle]
        internal static readonly DependencyProperty FontStyleProperty =
            DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(FontSettings),
                new PropertyMetadata(FontStyles.Normal));

        /// <summary>
        /// Get/Set the font style of the text.
        /// </summary>
        internal FontStyle FontStyle
        {
            get
            {
                return (FontStyle)GetValue(FontStyleProperty);
            }
            set
            {
                SetValue(FontStyleProperty, value);
            }
        }
        #endregion

        #region [FontDecoration]
        /// <summary>
        /// Only a null callback is passed, so the default is null and no change notification runs.
        /// Callers reading FontDecoration must treat null as no decoration.
        /// </summary>
        internal static readonly DependencyProperty FontDecorationProperty =
            DependencyProperty.Register("FontDecoration", typeof(TextDecorationCollection), typeof(FontSettings), new PropertyMetadata((PropertyChangedCallback)null));

        internal TextDecorationCollection FontDecoration
        {
            get
            {
                return (TextDecorationCollection)GetValue(FontDecorationProperty);
            }
            set
            {
                SetValue(FontDecorationProperty, value);
            }
        }
        #endregion
    }

}
