/*
 * A templated control that shows Text and an Author while a reply is being typed. On template
 * apply it enters the LinearBox visual state when an ancestor SfAIAssistView is found with
 * ShowTypingIndicator set. The parent is found by walking up the tree and then cached.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using System.ComponentModel;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents TypingIndicator
    /// </summary>
    [DesignTimeVisible(false)]
    public class TypingIndicator : System.Windows.Controls.Control
    {
        #region Fields
        private StackPanel layoutRoot;
        #endregion

        #region DependencyProperty

        /// <summary>
        /// Text and Author both default to null and have no change callbacks, so the template alone
        /// decides how they are shown.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
                                                                DependencyProperty.Register("Text",
                                                                typeof(string),
                                                                typeof(TypingIndicator),
                                                                new PropertyMetadata(null));

        public static readonly DependencyProperty AuthorProperty =
                                                                DependencyProperty.Register("Author",
                                                                typeof(Author),
                                                                typeof(TypingIndicator),
                                                                new PropertyMetadata(null));

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of TypingIndicator Class
        /// </summary>
        public TypingIndicator()
        {
            this.DefaultStyleKey = typeof(TypingIndicator);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Text
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Author
        /// </summary>
        public Author Author
        {
            get { return (Author)GetValue(AuthorProperty); }
            set { SetValue(AuthorProperty, value); }
        }

        /// <summary>
        /// Searches up the tree until an SfAIAssistView is found. While none is found it returns
        /// null, and the search runs again on the next access.
        /// </summary>
        internal SfAIAssistView ParentControl
        {
            get
            {
                if (this.parentControl == null)
                    return this.parentControl = this.FindAscendant<SfAIAssistView>();
                else
                    return this.parentControl;
            }
        }
        #endregion

        #region Internal Methods

        private SfAIAssistView parentControl;
        #endregion

        #region Private methods

        /// <summary>
        /// LinearBox is chosen only when the template is applied. A later change to
        /// ShowTypingIndicator does not switch the state here.
        /// </summary>
        private void ApplyTemplatePrivate()
        {
            base.OnApplyTemplate();
            layoutRoot = this.GetTemplateChild("layoutRoot") as StackPanel;
            if (ParentControl != null && ParentControl.ShowTypingIndicator)
                VisualStateManager.GoToState(this, "LinearBox", false);
        }
        #endregion

        /// <summary>
        /// Constructs the template for TypingIndicator
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.ApplyTemplatePrivate();
        }
    }
}
