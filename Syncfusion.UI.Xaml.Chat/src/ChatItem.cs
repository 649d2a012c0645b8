using Syncfusion.Windows.Shared;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace Syncfusion.UI.Xaml.Chat
{
    // The stand-in assembly also holds the Syncfusion.UI.Xaml.Grid namespace, which would hide WPF's Grid here.
    using Grid = System.Windows.Controls.Grid;
    #region ChatItem

    /// <summary>
    /// Represents the visual representation of a chat item in the chat UI.
    /// Handles display, editing, and user interaction for chat messages.
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class ChatItem : ContentControl
    {
        #region Fields
        private Grid mainGrid;
        private SfAIAssistView parentControl;
        private StackPanel authorDetails;
        private Button editButton;
        private ContentPresenter contentPresenter;
        private bool isMessageEditable;
        private TextBox editTextBox;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ChatItem"/> class.
        /// </summary>
        public ChatItem()
        {
            this.DefaultStyleKey = typeof(ChatItem);
            this.Loaded += ChatItems_Loaded;
            this.DataContextChanged += ChatItems_DataContextChanged;
            this.KeyDown += ChatItems_KeyDown;
            // Each item gets its own collection rather than relying on the property's null
            // default.
            this.ResponseToolbarItems = new ObservableCollection<ResponseToolbarItem>();
            this.MouseDoubleClick += ChatItems_DoubleTapped;
            this.MouseEnter += ChatItems_PointerEntered;
            this.MouseLeave += ChatItems_PointerExited;

        }
        #endregion

        #region Private Methods
        
        /// <summary>
        /// Handles the MouseLeave event.
        /// </summary>
        private void ChatItems_PointerExited(object sender, MouseEventArgs e)
        {
            // Only the current user's own messages go to "Exit", and not while a message is being
            // edited, so leaving with the pointer does not change an editing item's state.
            if (this.Author != null && ParentControl != null && parentControl.CurrentUser != null && this.Author.Name == ParentControl.CurrentUser.Name && !isMessageEditable)
            {               
                VisualStateManager.GoToState(this, "Exit", false);
            }
        }

        /// <summary>
        /// Handles the MouseEnter event.
        /// </summary>
        private void ChatItems_PointerEntered(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Handles the KeyDown event.
        /// </summary>
        private void ChatItems_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape and Enter both return to view mode. No text is written back to the message
            // here; only the Ok path copies it.
            if (e.Key == Key.Escape || e.Key == Key.Enter)
            {
                VisualStateManager.GoToState(this, "View", false);
                this.ContentTemplateSelector = ViewTemplateSelector;
            }
        }

        /// <summary>
        /// Handles the MouseDoubleClick event.
        /// </summary>
        private void ChatItems_DoubleTapped(object sender, MouseButtonEventArgs e)
        {
            // Entering edit mode depends only on the host's IsMessageEditable setting. The author
            // is not checked.
            if (ParentControl != null && ParentControl.IsMessageEditable)
            {
                VisualStateManager.GoToState(this, "Edit", false);
                this.ContentTemplateSelector = EditTemplateSelector;
            }
        }

        /// <summary>
        /// Handles the DataContextChanged event.
        /// </summary>
        private void ChatItems_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Recomputes merging when the item is given a different message.
            UpdateMergeMessage();
        }

        /// <summary>
        /// Handles the Loaded event.
        /// </summary>
        private void ChatItems_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateMergeMessage();
            UpdateCurrentOrOtherUser();

            if (ParentControl != null)
            {
                // Copied once on load. Later changes on the host are not picked up by this
                // handler.
                this.IsResponseToolbarVisible = ParentControl.IsResponseToolbarVisible;

                if (this.IsResponseToolbarVisible)
                {
                    // Items are set on this item before wiring, because the wiring searches for
                    // buttons generated from them.
                    ParentControl.SetResponseToolbarItemsOnChatItem(this);

                    WireUpToolbarItemEventHandlers();
                }
            }
        }

        /// <summary>
        /// Handles clicks on response toolbar items.
        /// </summary>
        /// <param name="sender">The clicked button.</param>
        /// <param name="e">Event arguments.</param>
        internal void ResponseToolbarItem_Click(object sender, RoutedEventArgs e)
        {
            // Get the clicked element
            if (sender is FrameworkElement clickedElement)
            {
                // Lookup order: the element's own DataContext, then its logical parent's, then the
                // element's Content. The first match wins.
                ResponseToolbarItem toolbarItem = null;

                // Try to get the toolbar item from DataContext first (ItemTemplate approach)
                if (clickedElement.DataContext is ResponseToolbarItem itemFromButton)
                {
                    toolbarItem = itemFromButton;
                }
                // Try to get from the parent's DataContext
                else if (clickedElement.Parent is FrameworkElement parent && parent.DataContext is ResponseToolbarItem itemFromParent)
                {
                    toolbarItem = itemFromParent;
                }
                // Try to find the ContentControl that contains this button
                else if (clickedElement is ContentControl contentControl && contentControl.Content is ResponseToolbarItem itemFromContent)
                {
                    toolbarItem = itemFromContent;
                }

                // If we found the toolbar item, delegate to parent control for event raising
                if (toolbarItem != null && ParentControl != null)
                {
                    // The click is passed on only when both a toolbar item and the host control
                    // are found. Otherwise it is ignored.
                    ParentControl.HandleResponseToolbarItemClick(toolbarItem, this);
                }
            }
        }

        /// <summary>
        /// Wires up click handlers on the buttons of the response toolbar items.
        /// </summary>
        internal void WireUpToolbarItemEventHandlers()
        {
            // Find the items control that contains our toolbar items
            var itemsControl = GetTemplateChild("PART_ResponseToolbarItems") as ItemsControl;
            if (itemsControl == null) return;

            // Wait for the items control to be fully loaded before searching for buttons
            itemsControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Deferred at Loaded priority so the ItemsControl has generated the buttons for
                // its items before they are searched.
                var buttons = VisualUtils.EnumChildrenOfType(itemsControl, typeof(Button)).OfType<Button>();
                if (buttons != null)
                {
                    foreach (var button in buttons)
                    {
                        // Removing the handler first keeps each button at one handler. This method
                        // runs both from Loaded and from template apply.
                        button.Click -= HandleToolbarItemClick;
                        button.Click += HandleToolbarItemClick;
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Direct handler for toolbar item clicks.
        /// </summary>
        private void HandleToolbarItemClick(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // Try to get toolbar item from DataContext first (ItemTemplate approach)
                ResponseToolbarItem toolbarItem = GetToolbarItemFromElement(element);
                var parentControl = ParentControl;

                if (toolbarItem != null && parentControl != null)
                {
                    parentControl.HandleResponseToolbarItemClick(toolbarItem, this);
                }
            }
        }

        /// <summary>
        /// Helper method to extract ResponseToolbarItem from an element.
        /// </summary>
        private ResponseToolbarItem GetToolbarItemFromElement(FrameworkElement element)
        {
            // Walk up the visual tree to find the data context
            var current = element;
            while (current != null)
            {
                if (current.DataContext is ResponseToolbarItem item)
                {
                    return item;
                }
                
                // Prefers the logical parent and falls back to the visual parent, so elements
                // inside templates that have no logical parent still walk upward. The loop stops
                // at the first ancestor that is not a FrameworkElement.
                current = current.Parent as FrameworkElement ?? VisualTreeHelper.GetParent(current) as FrameworkElement;
            }
            
            return null;
        }

        /// <summary>
        /// Updates the visual state to indicate whether the message is from the current user or another user.
        /// Shows appropriate alignment and styling based on the message author.
        /// </summary>
        private void UpdateCurrentOrOtherUser()
        {
            if (Author != null && ParentControl != null)
            {
                // Authors are matched by Name only, so two authors with the same name count as the
                // current user.
                if (ParentControl.CurrentUser != null && Author.Name == ParentControl.CurrentUser.Name)
                {
                    VisualStateManager.GoToState(this, "CurrentUser", false);
                }
                else
                {
                    VisualStateManager.GoToState(this, "OtherUser", false);
                }
            }
            if (ParentControl != null && ParentControl.ViewTemplateSelector != null)
            {
                // When the host supplies its own view template selector, the bubble's default
                // background is cleared.
                var messageContent = GetTemplateChild("messageContent") as Border;
                if (messageContent != null)
                {
                    messageContent.Background = null;
                }
            }
        }

        /// <summary>
        /// Updates the visual state to indicate whether the message allows merging with the previous message.
        /// Shows merged display when messages are from the same author within 5 minutes.
        /// </summary>
        private void UpdateMergeMessage()
        {
            var parentListView = VisualUtils.FindAscendant<ListView>(this);
            if (parentListView != null)
            {
                // IndexFromContainer returns -1 when this element is not a generated container.
                // Index 0 has no earlier message. In both cases no merge state is set, so the item
                // keeps whatever state it had before.
                int selectedIndex = parentListView.ItemContainerGenerator.IndexFromContainer(VisualUtils.FindAscendant<ListViewItem>(this));
                if (selectedIndex == -1 || selectedIndex == 0)
                {
                    return;
                }
                // Compares with index - 1, the message shown directly above. ContainerFromIndex
                // returns null when that container is not generated (for example, when
                // virtualized), and then neither merge state is applied.
                var nextContainer = parentListView.ItemContainerGenerator.ContainerFromIndex(selectedIndex - 1);
                if (nextContainer != null)
                {
                    var nextItem = parentListView.ItemContainerGenerator.ItemFromContainer(nextContainer) as IMessage;
                    var currentItem = this.DataContext as IMessage;
                    if (nextItem != null && currentItem != null && nextItem.Author != null && currentItem.Author != null && nextItem.Author.Name == currentItem.Author.Name)
                    {
                        // Gives the gap from the message above. For example, 4 min 59 s apart
                        // gives 4.98 minutes and merges, while exactly 5 min gives 5.0 and stays
                        // standalone. If the current message is earlier than the previous one, the
                        // difference is negative, which also counts as under 5 and merges.
                        var difference = currentItem.DateTime - nextItem.DateTime;
                        if (difference.TotalMinutes < 5)
                        {
                            VisualStateManager.GoToState(this, "MergeMessage", false);
                            return;
                        }
                    }
                    // Reached when either message or author is null, the author names differ, or
                    // the gap is 5 minutes or more.
                    VisualStateManager.GoToState(this, "Standalone", false);
                }
            }
        }
        #endregion

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
        }
    }
    #endregion

    public partial class ChatItem
    {
        #region Fields

        public static readonly DependencyProperty AuthorProperty =
            DependencyProperty.Register(nameof(Author), typeof(Author), typeof(ChatItem), new PropertyMetadata(null, OnAuthorChanged));

        public static readonly DependencyProperty ResponseToolbarItemsProperty =
            DependencyProperty.Register(nameof(ResponseToolbarItems), typeof(ObservableCollection<ResponseToolbarItem>), typeof(ChatItem), new PropertyMetadata(null));

        public static readonly DependencyProperty EditTemplateSelectorProperty =
            DependencyProperty.Register(nameof(EditTemplateSelector), typeof(DataTemplateSelector), typeof(ChatItem), new PropertyMetadata(null));

        public static readonly DependencyProperty ViewTemplateSelectorProperty =
            DependencyProperty.Register(nameof(ViewTemplateSelector), typeof(DataTemplateSelector), typeof(ChatItem), new PropertyMetadata(null));

        internal static readonly DependencyProperty IsResponseToolbarVisibleProperty =
            DependencyProperty.Register(nameof(IsResponseToolbarVisible), typeof(bool), typeof(ChatItem), new PropertyMetadata(true));

        #endregion

        #region Properties

        /// <summary>
        /// Gets the parent SfAIAssistView containing this message item.
        /// </summary>
        internal SfAIAssistView ParentControl
        {
            get
            {
                // Cached after the first successful lookup. While none is found, the lookup
                // repeats on each access.
                if (parentControl == null)
                    parentControl = VisualUtils.FindAscendant<SfAIAssistView>(this);

                return parentControl;
            }
        }

        /// <summary>
        /// Gets or sets the author of the chat item, containing name and image information.
        /// </summary>
        public Author Author
        {
            get { return (Author)GetValue(AuthorProperty); }
            set { SetValue(AuthorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection of toolbar items to display in response messages.
        /// </summary>
        public ObservableCollection<ResponseToolbarItem> ResponseToolbarItems
        {
            get { return (ObservableCollection<ResponseToolbarItem>)GetValue(ResponseToolbarItemsProperty); }
            set { SetValue(ResponseToolbarItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data template selector for edit mode (when editing a message).
        /// Used to provide different editing templates based on message type.
        /// </summary>
        public DataTemplateSelector EditTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(EditTemplateSelectorProperty); }
            set { SetValue(EditTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data template selector for view mode (when displaying a message).
        /// </summary>
        public DataTemplateSelector ViewTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ViewTemplateSelectorProperty); }
            set { SetValue(ViewTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the response toolbar should be visible for this chat item.
        /// Taken from ParentControl.IsResponseToolbarVisible when the item is loaded.
        /// </summary>
        internal bool IsResponseToolbarVisible
        {
            get { return (bool)GetValue(IsResponseToolbarVisibleProperty); }
            set { SetValue(IsResponseToolbarVisibleProperty, value); }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Internal method to apply the template and initialize the chat item's UI components.
        /// </summary>
        internal void ApplyTemplatePrivate()
        {
            // Called here because the OnApplyTemplate override delegates to this method instead of
            // calling base.
            base.OnApplyTemplate();
            
            mainGrid = GetTemplateChild("MainGrid") as Grid;
            authorDetails = GetTemplateChild("PART_AuthorDetails") as StackPanel;
            editButton = GetTemplateChild("Editing") as Button;
            contentPresenter = GetTemplateChild("presenter") as ContentPresenter;
            if (editButton != null)
                editButton.MouseEnter += EditingButton_PointerEntered;

            UpdateCurrentOrOtherUser();

            // Toolbar wiring here runs only when the template contains the part.
            if (GetTemplateChild("PART_ResponseToolbarItems") is ItemsControl)
            {
                if (ParentControl != null)
                {
                    ParentControl.SetResponseToolbarItemsOnChatItem(this);
                }

                WireUpToolbarItemEventHandlers();
            }
        }
        #endregion

        /// <summary>
        /// Called when the Author property value changes.
        /// </summary>
        private static void OnAuthorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chatItem = d as ChatItem;
            // Only ChatItem registers this property, so d is always a ChatItem.
            chatItem.UpdateCurrentOrOtherUser();
        }

        #region Private Event Handlers
        /// <summary>
        /// Handles the MouseEnter event of the editing button.
        /// </summary>
        private void EditingButton_PointerEntered(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(editButton, "PointerOver", false);
        }

        /// <summary>
        /// Handles the Click event of the edit button.
        /// </summary>
        private void EditingButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateEditButtons("Edit");
            isMessageEditable = true;
        }

        /// <summary>
        /// Handles the Click event of the edit OK button.
        /// </summary>
        private void EditOKButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateEditButtons("Ok");
            isMessageEditable = false;
        }

        /// <summary>
        /// Handles the Click event of the edit cancel button.
        /// </summary>
        private void EditCancelButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateEditButtons("Cancel");
            isMessageEditable = false;
        }

        /// <summary>
        /// Updates the display and state of edit buttons based on the type of button clicked.
        /// </summary>
        /// <param name="buttonType">The type of button clicked: "Edit", "Ok", or "Cancel".</param>
        private void UpdateEditButtons(string buttonType)
        {
            // Text is only copied for TextMessage. Other message types only switch state and
            // template.
            var item = this.DataContext as TextMessage;
            var textBox = VisualUtils.FindDescendant(contentPresenter, typeof(TextBox)) as TextBox;
            if (item != null && textBox != null)
            {
                // Ok writes the text box into the message. Edit and Cancel reset the box from the
                // message, so Cancel discards what was typed.
                if (buttonType == "Ok")
                {
                    item.Text = textBox.Text;
                }
                else
                {
                    textBox.Text = item.Text;
                }
            }
            // Ok and Cancel both leave edit mode. Any other value, including "Edit", enters it.
            if (buttonType == "Ok" || buttonType == "Cancel")
            {
                VisualStateManager.GoToState(this, "View", false);
                this.ContentTemplateSelector = ViewTemplateSelector;
                return;
            }
            VisualStateManager.GoToState(this, "Edit", false);
            this.ContentTemplateSelector = EditTemplateSelector;
            // Hooked here because the edit template's text box only exists after the next layout
            // pass. The handler unhooks itself once it finds the box.
            contentPresenter.LayoutUpdated += ContentPresenter_LayoutUpdated;
        }

        /// <summary>
        /// Handles the LayoutUpdated event of the content presenter to set focus on the textbox.
        /// </summary>
        private void ContentPresenter_LayoutUpdated(object sender, object e)
        {
            // Searched again when the cached box is unloaded, because switching templates creates
            // a new text box.
            if (editTextBox == null || !editTextBox.IsLoaded)
            {
                editTextBox = VisualUtils.FindDescendant(contentPresenter, typeof(TextBox)) as TextBox;
            }
            if (editTextBox != null)
            {
                // Puts the caret at the end of the text with nothing selected.
                editTextBox.Select(editTextBox.Text.Length, 0);
                // Unhooked only after a text box is found. Until then this runs on every layout
                // pass.
                contentPresenter.LayoutUpdated -= ContentPresenter_LayoutUpdated;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the parent chat control (SfAIAssistView) from a dependency object.
        /// </summary>
        /// <param name="item">The dependency object to search from</param>
        /// <returns>The parent SfAIAssistView or null if not found</returns>
        internal static SfAIAssistView GetChat(DependencyObject item)
        {
            var chatItem = item as ChatItem;
            if (chatItem == null)
            {
                chatItem = VisualUtils.FindAscendant<ChatItem>(item);
            }
            
            if (chatItem != null)
            {
                return chatItem.ParentControl;
            }
            
            return null;
        }

        /// <summary>
        /// Applies the template to display the chat item.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.ApplyTemplatePrivate();
        }
        #endregion
    }
}
