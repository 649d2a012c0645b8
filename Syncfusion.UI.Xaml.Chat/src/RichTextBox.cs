/*
 * A TextBox used as the chat input. On template apply it feeds the toolbar ItemsControl from the
 * parent SfAIAssistView's InputToolbarItems and hooks the send button and the content host's size
 * changes. Enter without Shift, or the send button, builds a TextMessage from the parent's
 * CurrentUser, raises a prompt request on the parent and clears the text. Clicks on toolbar
 * buttons are traced back to their InputToolbarItem through DataContext and reported to the
 * parent. The content host's height moves the control between the SingleLine and Multiline visual
 * states.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using Container = Syncfusion.Windows.Tools.Controls;
namespace Syncfusion.UI.Xaml.Chat
{
    // The stand-in assembly also holds the Syncfusion.UI.Xaml.Grid namespace, which would hide WPF's Grid here.
    using Grid = System.Windows.Controls.Grid;
    /// <summary>
    /// Represents RichTextBox
    /// </summary>
    [DesignTimeVisible(false)]
    public class RichTextBox : TextBox
    {
        /// <summary>
        /// Holds the current visual state, so that GoToState is called only when the state actually
        /// changes.
        /// </summary>
        private bool multiline;
        /// <summary>
        /// The ancestor SfAIAssistView, cached by ParentControl when it is first found.
        /// </summary>
        private SfAIAssistView parentControl;
        #region DependencyProperty



        /// <summary>
        /// Each instance gets its own empty collection in the constructor. The template's toolbar
        /// ItemsControl is fed from ParentControl.InputToolbarItems instead.
        /// </summary>
        public static readonly DependencyProperty InputToolbarItemsProperty =
                                                                DependencyProperty.Register("InputToolbarItems",
                                                                typeof(ObservableCollection<InputToolbarItem>),
                                                                typeof(RichTextBox),
                                                                new PropertyMetadata(null));

        #endregion
        #region Internal DependencyProperty
        /// <summary>
        /// Gets or sets the InputToolbarItems
        /// </summary>
        public ObservableCollection<InputToolbarItem> InputToolbarItems
        {
            get { return (ObservableCollection<InputToolbarItem>)GetValue(InputToolbarItemsProperty); }
            set { SetValue(InputToolbarItemsProperty, value); }
        }



        #endregion




        /// <summary>
        /// Initializes a new instance of the RichTextBox Class
        /// </summary>
        public RichTextBox()
        {
            // Makes the control use the default style keyed to RichTextBox rather than TextBox's
            // style.
            this.DefaultStyleKey = typeof(RichTextBox);
            InputToolbarItems = new ObservableCollection<InputToolbarItem>();
        }



        #region Public Properties

        /// <summary>
        /// Searches up the tree until an ancestor is found. While none is found it returns null,
        /// and the search runs again on the next access.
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

        #region Private methods

        /// <summary>
        /// The template must contain a Button named send and a ScrollViewer named PART_ContentHost,
        /// because both are used without a null check.
        /// </summary>
        private void ApplyTemplatePrivate()
        {
            base.OnApplyTemplate();
            ItemsControl inputToolBarItemsControl = this.GetTemplateChild("InputToolBarItemsControl") as ItemsControl;
            if (inputToolBarItemsControl != null)
            {
                inputToolBarItemsControl.ItemsSource = ParentControl.InputToolbarItems;
                // Alignment and click wiring wait for Loaded, so that the item containers have
                // been generated before they are searched.
                inputToolBarItemsControl.Loaded += InputToolbarItemsControl_Loaded;
            }
            var sendbutton = this.GetTemplateChild("send") as Button;
            sendbutton.Click += OnSendClicked;
            sendbutton.MouseEnter += OnPointerEntered;

            var viewer = this.GetTemplateChild("PART_ContentHost") as ScrollViewer;
            viewer.Loaded += ScrollViewer_Loaded;
        }


        private void InputToolbarItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateToolbarAlignment();
            WireUpInputToolbarItemEventHandlers();
        }

        /// <summary>
        /// With the toolbar shown and items present: a Left position puts the content in row 1 and
        /// the toolbar in column 0. Otherwise, content taller than FontSize goes to row 1 with the
        /// toolbar in column 1, and shorter content goes to row 2. For example, at FontSize 14 a
        /// height of 20 gives row 1 and column 1. In all other cases the content goes to row 2.
        /// </summary>
        internal void UpdateToolbarAlignment()
        {
            var scrollViewer = this.GetTemplateChild("PART_ContentHost") as ScrollViewer;
            var toolbar = this.GetTemplateChild("InputToolbar") as Border;

            if (scrollViewer != null && ParentControl.IsInputToolbarVisible && ParentControl.InputToolbarItems.Count > 0)
            {
                if (ParentControl.InputToolbarPosition == ToolbarPosition.Left)
                {
                    Grid.SetRow(scrollViewer, 1);
                    Grid.SetColumn(toolbar, 0);
                }
                else if (scrollViewer.ActualHeight > this.FontSize)
                {
                    Grid.SetRow(scrollViewer, 1);
                    Grid.SetColumn(toolbar, 1);
                }
                else
                {
                    Grid.SetRow(scrollViewer, 2);
                }

                Grid.SetColumnSpan(scrollViewer, 2);
            }
            else
                Grid.SetRow(scrollViewer, 2);
        }

        internal void WireUpInputToolbarItemEventHandlers()
        {
            if (!(GetTemplateChild("InputToolBarItemsControl") is ItemsControl itemsControl))
                return;

            // Deferred to Loaded priority so that the buttons generated for the items exist when
            // the tree is searched.
            itemsControl.Dispatcher.BeginInvoke(() =>
            {
                var buttons = itemsControl.EnumChildrenOfType(typeof(Button))
                                         ?.OfType<Button>();

                if (buttons != null)
                {
                    foreach (var button in buttons)
                    {
                        // Removing the handler before adding it means repeated wiring leaves
                        // exactly one handler on each button.
                        button.Click -= HandleToolbarItemClick;
                        button.Click += HandleToolbarItemClick;
                    }
                }
            }, System.Windows.Threading.DispatcherPriority.Loaded);


        }

        /// <summary>
        /// The parent is notified only when both a toolbar item and the parent are found.
        /// </summary>
        private void HandleToolbarItemClick(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                InputToolbarItem toolbarItem = GetToolbarItemFromElement(element);
                var chatWindow = ParentControl;
                {
                    if (toolbarItem != null && chatWindow != null)
                        chatWindow.RaiseToolBarItemClicked(toolbarItem);
                }
            }
        }


        /// <summary>
        /// Returns the nearest element, starting with element itself, whose DataContext is an
        /// InputToolbarItem. It walks the logical parent and falls back to the visual parent, and
        /// it stops with null when neither parent is a FrameworkElement.
        /// </summary>
        private InputToolbarItem GetToolbarItemFromElement(FrameworkElement element)
        {
            // First check if the element itself has the InputToolbarItem as DataContext
            FrameworkElement current = element;

            while (current != null)
            {
                if (current.DataContext is InputToolbarItem item)
                    return item;

                // Try Parent first (for better performance with complex templates)
                current = current.Parent as FrameworkElement ?? VisualTreeHelper.GetParent(current) as FrameworkElement;
            }

            return null;
        }


        /// <summary>
        /// Sets the whole control's cursor to the arrow when the pointer enters the send button.
        /// </summary>
        private void OnPointerEntered(object sender, MouseEventArgs e)
        {
            this.ChangeCursor(Cursors.Arrow);
        }

        private void ChangeCursor(Cursor cursor)
        {
            this.Cursor = cursor;
        }

        /// <summary>
        /// Unsubscribes right away, so the presenter's SizeChanged is hooked once for each viewer.
        /// </summary>
        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            var scrollviewer = sender as ScrollViewer;

            if (scrollviewer != null)
            {
                scrollviewer.Loaded -= ScrollViewer_Loaded;
                var scrollpresenter = scrollviewer.FindDescendant(typeof(ScrollContentPresenter)) as FrameworkElement;
                if (scrollpresenter != null)
                {
                    scrollpresenter.SizeChanged += OnSizeChanged;
                }
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateTextState(sender as FrameworkElement);
        }

        /// <summary>
        /// The threshold is twice FontSize. At FontSize 14 the threshold is 28: a desired height of
        /// 40 switches to Multiline. Going back to SingleLine needs a height under 28 and empty
        /// text.
        /// </summary>
        private void UpdateTextState(FrameworkElement tb)
        {
            if (!multiline)
            {
                if (tb.DesiredSize.Height > this.FontSize * 2)
                {
                    multiline = true;
                    VisualStateManager.GoToState(this, "Multiline", false);
                }
            }

            if (multiline)
            {
                if (tb.DesiredSize.Height < this.FontSize * 2 && this.Text.Length == 0)
                {
                    multiline = false;
                    VisualStateManager.GoToState(this, "SingleLine", false);
                }
            }
        }

        /// <summary>
        /// Empty text raises no request, but the box is cleared in every case. Text that is only
        /// whitespace is still sent.
        /// </summary>
        private void OnSendClicked(object sender, RoutedEventArgs e)
        {
            var chatWindow = this.FindAscendant<SfAIAssistView>();
            ITextMessage msg = new TextMessage() { Author = ParentControl.CurrentUser, DateTime = DateTime.Now, Text = this.Text };
            if (msg.Text != string.Empty)
            {
                chatWindow.RaisePromptRequest(msg, false);
            }
            this.Text = string.Empty;
        }


        /// <summary>
        /// Return without Shift sends the text and is marked handled, so it never reaches the
        /// TextBox. All other keys, including Shift+Return, go to the base handler.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if ((e.Key == Key.Return && (Keyboard.Modifiers & ModifierKeys.Shift) == 0))
            {
                e.Handled = true;
                this.OnSendClicked(this, e);
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        #endregion

        /// <summary>
        /// Constructs the template for RichTextBox
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Calls ApplyTemplatePrivate, which runs base.OnApplyTemplate before it looks up the
            // template parts.
            this.ApplyTemplatePrivate();
        }
    }
}
