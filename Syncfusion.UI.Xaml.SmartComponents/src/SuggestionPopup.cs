using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.SmartComponents
{
#nullable enable
    /// <summary>
    /// Represents a popup control that displays a suggestion text.
    /// </summary>
    public class SuggestionPopup : ContentControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SuggestionPopup"/> class.
        /// </summary>
        public SuggestionPopup()
        {
            // Setting the key to this type makes WPF look up the control's default style by this
            // class rather than by ContentControl, so its template must be defined under this type
            // key.
            this.DefaultStyleKey = typeof(SuggestionPopup);
        }

        /// <summary>
        /// Gets or sets the suggestion text to be displayed in the popup.
        /// </summary>
        public string SuggestionText
        {
            // The cast is safe because the property is registered as string with an empty default,
            // so a popup that was never set reads as empty text.
            get { return (string)GetValue(SuggestionTextProperty); }
            set { SetValue(SuggestionTextProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SuggestionText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SuggestionTextProperty = DependencyProperty.Register("SuggestionText", typeof(string), typeof(SuggestionPopup), new PropertyMetadata(string.Empty));
    }
}
