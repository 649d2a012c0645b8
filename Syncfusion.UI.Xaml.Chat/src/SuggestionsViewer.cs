/*
 * An ItemsControl of suggestions that reports taps through the internal ItemTapped event. Each
 * container is hooked once it has a size or has loaded, and unhooked when it is cleared. A tap
 * comes from the inner element's attached Selectable behavior, or from the element itself when it
 * implements the behavior, or else from a left mouse press.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;

namespace Syncfusion.UI.Xaml.Chat
{
    /// <summary>
    /// Represents SuggestionsViewer
    /// </summary>
    [DesignTimeVisible(false)]
    public class SuggestionsViewer : ItemsControl
    {
        #region Dependency Properties

        /// <summary>
        /// Attached to an item's inner element, so that a custom ISuggestionSelectionBehavior takes
        /// over tap detection from the mouse handler.
        /// </summary>
        public static readonly DependencyProperty SelectableProperty =
                                                                DependencyProperty.RegisterAttached("Selectable",
                                                                typeof(ISuggestionSelectionBehavior),
                                                                typeof(SuggestionsViewer),
                                                                new PropertyMetadata(null));

        /// <summary>
        /// Gets the selection behavior attached to the element
        /// </summary>
        public static ISuggestionSelectionBehavior GetSelectable(DependencyObject obj)
        {
            return (ISuggestionSelectionBehavior)obj.GetValue(SelectableProperty);
        }

        /// <summary>
        /// Sets the selection behavior attached to the element
        /// </summary>
        public static void SetSelectable(DependencyObject obj, ISuggestionSelectionBehavior value)
        {
            obj.SetValue(SelectableProperty, value);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with null arguments for plain mouse taps and with the behavior's arguments for
        /// behavior selections.
        /// </summary>
        internal event EventHandler<SuggestionClickedEventArgs> ItemTapped;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of SuggestionsViewer class.
        /// </summary>
        public SuggestionsViewer()
        {
            this.DefaultStyleKey = typeof(SuggestionsViewer);
        }
        private void View_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RaiseItemTapped(sender, null);
        }

        #endregion

        #region Methods


        /// <summary>
        /// Prepare the specified container to display the specified item.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // A container that already has a measured size is hooked now; otherwise hooking waits
            // for its Loaded event.
            base.PrepareContainerForItemOverride(element, item);

            var node = element as FrameworkElement;
            if (node != null)
            {
                if (node.DesiredSize.Width > 0 || node.DesiredSize.Height > 0)
                    this.Hook(node);
                else
                    node.Loaded += this.Hook;
            }
        }

        /// <summary>
        /// Clears the container for items override.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // Unhooked before the base clears the container, while the inner element can still be
            // reached.
            this.UnHook(element);
            base.ClearContainerForItemOverride(element, item);
        }

        private void Hook(object sender,RoutedEventArgs e)
        {
            Hook(sender);
        }
        
        private void Hook(object sender)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                // Removes the Loaded subscription, so a container that was waiting for Loaded is
                // hooked only once.
                element.Loaded -= Hook;
                element = GetElement(element);

                // An attached behavior takes priority over the element being a behavior itself.
                // The mouse handler is used only when neither applies.
                if (GetSelectable(element) != null)
                {
                    var behavior = GetSelectable(element);
                    if (behavior != null)
                    {
                        behavior.Attach(element);
                        behavior.Selected += this.OnSelected;
                    }
                }
                else if (element is ISuggestionSelectionBehavior)
                {
                    var behavior = element as ISuggestionSelectionBehavior;
                    if (behavior != null)
                    {
                        behavior.Attach(element);
                        behavior.Selected += this.OnSelected;
                    }
                }
                else
                    element.PreviewMouseLeftButtonDown += View_MouseDown;
            }
        }
      
        /// <summary>
        /// Mirrors Hook. The mouse handler is removed in every case, which does nothing if it was
        /// never added.
        /// </summary>
        private void UnHook(object sender)
        {
            var element = sender as FrameworkElement;
            element.Loaded -= Hook;
            element = GetElement(element);

            if (GetSelectable(element) != null)
            {
                var behavior = GetSelectable(element);
                if (behavior != null)
                {
                    behavior.Detach(element);
                    behavior.Selected -= this.OnSelected;
                }
            }
            else if (element is ISuggestionSelectionBehavior)
            {
                var behavior = element as ISuggestionSelectionBehavior;
                if (behavior != null)
                {
                    behavior.Detach(element);
                    behavior.Selected -= this.OnSelected;
                }
            }
            element.PreviewMouseLeftButtonDown -= this.View_MouseDown;
        }

        private void OnSelected(object sender, SuggestionClickedEventArgs args)
        {
            RaiseItemTapped(sender, args);
        }

        /// <summary>
        /// For a ContentPresenter, returns the FrameworkElement that FindDescendant finds inside
        /// it, which is where Selectable is read. Any other element is returned as it is.
        /// </summary>
        private FrameworkElement GetElement(object sender)
        {
            var element = sender as FrameworkElement;
            if (element is ContentPresenter)
            {
                var presenter = element as ContentPresenter;
                if (presenter != null)
                    element = presenter.FindDescendant(typeof(FrameworkElement)) as FrameworkElement;
            }
            return element;
        }

        private void RaiseItemTapped(object sender, SuggestionClickedEventArgs e)
        {
            if (ItemTapped != null)
                ItemTapped(sender, e);
        }

        #endregion
    }
}
