using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Extensions.DependencyInjection;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    public class SfSmartTextEditor : TextBox,IDisposable
    {

        #region DependencyProperties

        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.Register(
                nameof(Placeholder),
                typeof(string),
                typeof(SfSmartTextEditor),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SuggestionTextProperty =
            DependencyProperty.Register(
                nameof(SuggestionText),
                typeof(string),
                typeof(SfSmartTextEditor),
                new PropertyMetadata(string.Empty, OnSuggestionTextChanged));

        public static readonly DependencyProperty SuggestionDisplayModeProperty =
            DependencyProperty.Register(
                nameof(SuggestionDisplayMode),
                typeof(SuggestionDisplayMode),
                typeof(SfSmartTextEditor),
                new PropertyMetadata(SuggestionDisplayMode.Inline, OnModeChanged));

        public static readonly DependencyProperty SuggestionInlineStyleProperty =
            DependencyProperty.Register(
                nameof(SuggestionInlineStyle),
                typeof(Style),
                typeof(SfSmartTextEditor),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SuggestionPopupStyleProperty =
            DependencyProperty.Register(
                nameof(SuggestionPopupStyle),
                typeof(Style),
                typeof(SfSmartTextEditor),
                new PropertyMetadata(null));

        public static readonly DependencyProperty PlaceholderStyleProperty =
            DependencyProperty.Register(
                nameof(PlaceholderStyle),
                typeof(Style),
                typeof(SfSmartTextEditor),
                new PropertyMetadata(null));

        /// <summary>
        ///  Setting for User's Role.
        ///  This role is used to create smarter prompt for the AI Service.
        /// </summary>
        public static readonly DependencyProperty UserRoleProperty =
            DependencyProperty.Register(
                nameof(UserRole),
                typeof(string),
                typeof(SfSmartTextEditor),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty UserPhrasesProperty =
            DependencyProperty.Register(
                nameof(UserPhrases),
                typeof(List<string>),
                typeof(SfSmartTextEditor),

                new PropertyMetadata(new List<string>()));

        public static readonly DependencyProperty TextChangedCommandProperty =
            DependencyProperty.Register(
                nameof(TextChangedCommand),
                typeof(ICommand),
                typeof(SfSmartTextEditor),
                new PropertyMetadata(null));
        #endregion

        #region Fields

        private TextBlock inlineBlock;

        private Run currentText = null;

        private Run suggestText = null;
        private FrameworkElement placeholderBlock;
        private Popup popup;
        private readonly SmartTextEditorInference smartTextEditorInference;
        private int textChangeCount;
        private Window parentWindow;
        private DateTime lastTextChangeTime = DateTime.MinValue;
        #endregion

        #region Constructor
        public SfSmartTextEditor()
        {
            // Relies on a default style for this type that supplies the PART_ elements.
            DefaultStyleKey = typeof(SfSmartTextEditor);
            this.smartTextEditorInference = new SmartTextEditorInference();
            // Each editor gets its own list; the metadata default would be one list for all.
            SetCurrentValue(UserPhrasesProperty, new List<string>());
        }
        #endregion

        #region Properties
        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }
        /// <summary>
        /// Gets or sets the suggestion text displayed within the editor by AI service.
        /// Clears automatically when focus is lost or the user submits text.
        /// </summary>
        public string SuggestionText
        {
            get => (string)GetValue(SuggestionTextProperty);
            private set => SetValue(SuggestionTextProperty, value);
        }

        /// <summary>
        /// Gets or sets the suggestion display mode. The suggestion can be displayed either inline within a TextBox or a Popup can be used to display the suggestion.
        /// This can be set to <see cref="SuggestionDisplayMode.Inline"/> or <see cref="SuggestionDisplayMode.Popup"/> based on the desired user interaction scenario.
        /// </summary>
        public SuggestionDisplayMode SuggestionDisplayMode
        {
            get => (SuggestionDisplayMode)GetValue(SuggestionDisplayModeProperty);
            set => SetValue(SuggestionDisplayModeProperty, value);
        }

        /// <summary>
        /// Gets or sets the Style of the Placeholder.
        /// </summary>
        public Style PlaceholderStyle
        {
            get => (Style)GetValue(PlaceholderStyleProperty);
            set => SetValue(PlaceholderStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets the Style of inline suggestion's visual.
        /// </summary>
        public Style SuggestionInlineStyle
        {
            get => (Style)GetValue(SuggestionInlineStyleProperty);
            set => SetValue(SuggestionInlineStyleProperty, value);
        }
        /// <summary>
        /// Gets or sets the Style of popup's visual.
        /// </summary>
        public Style SuggestionPopupStyle
        {
            get => (Style)GetValue(SuggestionPopupStyleProperty);
            set => SetValue(SuggestionPopupStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets the user-defined role for the user.
        /// </summary>
        public string UserRole
        {
            get { return (string)GetValue(UserRoleProperty); }
            set { SetValue(UserRoleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the user phrases which can be used as a suggestion.
        /// </summary>
        public List<string> UserPhrases
        {
            get { return (List<string>)GetValue(UserPhrasesProperty); }
            set { SetValue(UserPhrasesProperty, value); }
        }
        /// <summary>
        /// Gets or sets a command that executes whenever the editor's text changes.
        /// </summary>
        public ICommand TextChangedCommand
        {
            get { return (ICommand)GetValue(TextChangedCommandProperty); }
            set { SetValue(TextChangedCommandProperty, value); }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Template parts may be absent or of another type. Every use null-checks them, so the
        /// control still works as a plain TextBox.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            inlineBlock = GetTemplateChild("PART_InlineSuggestion") as TextBlock;
            placeholderBlock = GetTemplateChild("PART_Placeholder") as FrameworkElement;
            popup = GetTemplateChild("PART_Popup") as Popup;

            HookEvents();
            UpdatePlaceholderVisibility();
            UpdateSuggestionVisibility();
        }

        #endregion

        #region Methods

        private bool CanOfferSuggestion()
        {
            // With the caret inside the text an appended suggestion would land in the wrong place,
            // so any shown suggestion is cleared.
            if (!SmartTextEditorHelper.IsCaretAtEnd(Text, CaretIndex))
            {
                SuggestionText = string.Empty;
                UpdateSuggestionVisibility();
                return false;
            }
            return true;
        }
        private async void FetchSuggestion()
        {
            // Focus and caret position are checked only before the request starts.
            if (!IsFocused || !CanOfferSuggestion()) return;

            string suggestionResponse = await GetResponseFromAIService();
            if (!string.IsNullOrEmpty(suggestionResponse))
            {
                // Normal autocompletion: use only the tail left to type
                SuggestionText = suggestionResponse;
            }
            else
            {
                // No-AI fallback: show ghost as the phrase tail
                var seed = SmartTextEditorHelper.ExtractCompletionSeed(Text);
                var bankCandidate = SmartTextEditorHelper.BuildUserPhraseSuggestion(Text, seed, UserPhrases);
                // If no phrase matches, SuggestionText stays empty as cleared by TextChanged.
                if (!string.IsNullOrEmpty(bankCandidate))
                {
                    SuggestionText = SmartTextEditorHelper.GetSuffixIfStartsWith(Text, bankCandidate);
                }
            }
            UpdateSuggestionVisibility();
        }
        /// <summary>
        /// Debounce: polls every 50 ms for up to 700 ms and gives up as soon as a newer text change
        /// has restamped lastTextChangeTime, so only the last change in a burst fetches. For
        /// example, keys at 0 ms and 300 ms: the first loop exits near 300 ms, and the second
        /// fetches near 1000 ms.
        /// </summary>
        private async Task TriggerSuggestionsAsync(DateTime changeTime)
        {
            var stopwatch = Stopwatch.StartNew();

            while (stopwatch.Elapsed.TotalMilliseconds < 700)
            {
                if (lastTextChangeTime != changeTime)
                {
                    return;
                }

                await Task.Delay(50);
            }

            FetchSuggestion();
        }
        private async Task<string> GetResponseFromAIService()
        {
            var suggestion = string.Empty;
            // Read before the await, so TextChanged can mark this request stale while it runs,
            // whatever requests start meanwhile.
            var changeCount = textChangeCount;
            if (SyncfusionAIExtension.Services != null)
            {
                // A new service provider is built from the registered services on every request,
                // and disposed with what it created when the request ends.
                await using var provider = SyncfusionAIExtension.Services.BuildServiceProvider();

                if (provider.GetService(typeof(IChatInferenceService)) is IChatInferenceService service
                    && smartTextEditorInference != null)
                {
                    try
                    {
                        suggestion = await smartTextEditorInference.GetInsertionSuggestionAsync(service, UserRole, UserPhrases, Text);
                    }
                    catch (Exception)
                    {
                        // A failed request (network, credentials) leaves the suggestion empty, so
                        // FetchSuggestion, an async void, falls back to the phrases instead of throwing.
                    }
                }
            }

            // A change while awaiting means the reply was built from older Text, so it is dropped.
            // The empty result then sends FetchSuggestion to the phrase fallback, which uses the
            // current Text.
            if (changeCount != textChangeCount)
            {
                return string.Empty;
            }
            return suggestion;
        }

        private void UpdatePlaceholderVisibility()
        {
            if (placeholderBlock == null) return;
            // The placeholder is hidden whenever the control has keyboard focus, even when Text is
            // empty.
            bool show = string.IsNullOrEmpty(Text) && !IsKeyboardFocused;
            placeholderBlock.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UpdateSuggestionVisibility()
        {
            // Nothing shows without focus, so a reply arriving after focus is lost stays hidden.
            bool show = !string.IsNullOrEmpty(SuggestionText) && IsFocused;
            
            if (inlineBlock != null)
            {
                if (show && SuggestionDisplayMode == SuggestionDisplayMode.Inline)
                {
                    UpdateInlineSuggestionText();
                    inlineBlock.Visibility = Visibility.Visible;
                }
                else
                    inlineBlock.Visibility = Visibility.Collapsed;
            }

            if (popup != null)
            {
                // The popup is closed whenever the mode is Inline or there is nothing to show.
                bool showPopup = show && SuggestionDisplayMode == SuggestionDisplayMode.Popup;
                popup.IsOpen = showPopup;
                if (showPopup)
                {
                    // Placement is reapplied each time the popup opens.
                    popup.Placement = PlacementMode.RelativePoint;
                    popup.PlacementTarget = this;
                    UpdatePopupPosition();
                }
            }
        }

        private void UpdateInlineSuggestionText()
        {
            if (inlineBlock == null || string.IsNullOrEmpty(SuggestionText)) return;


            inlineBlock.Inlines.Clear();

            // The typed text is drawn transparent in the overlay so the visible suggestion Run
            // starts exactly where the typed text ends.
            currentText = new Run
            {
                Foreground = Brushes.Transparent,
                Text = Text
            };
            // faded suggestion text
            suggestText = new Run
            {
                Text = SuggestionText

            };

            inlineBlock.Inlines.Add(currentText);
            inlineBlock.Inlines.Add(suggestText);
        }

        private void UpdatePopupPosition()
        {
            // parentWindow is set only in Loaded, so the popup is not positioned before the
            // control is loaded.
            if (popup == null || parentWindow == null) return;

            // Window move and resize events while the popup is closed do nothing.
            if (!popup.IsOpen || !IsLoaded || !IsVisible) return;

            var caret = CaretIndex;

            // Rect at caret's character (low-level)
            var r = Rect.Empty;
            if (Text.Length > 0)
                r = GetRectFromCharacterIndex(Math.Min(caret, Math.Max(0, Text.Length - 1)), trailingEdge: true);

            // No text or no layout yet falls back to a caret line at the origin, 1.2 times the
            // font size tall. For example, FontSize 12 gives 14.4.
            if (r == Rect.Empty)
                r = new Rect(0, 0, 0, FontSize * 1.2);

            // 2) point to use: for EditableTextBox use ContentHost; otherwise use the TextBox itself
            var host = GetContentHost(this);
            // bottom-right corner of the caret's line (in host space)
            Point pCss = new Point(r.X + r.Width, r.Y + r.Height);

            if (host != null)
            {
                // bring caret point into TextBox coordinates to pass as offset to Popup
                pCss = host.TransformToVisual(this).Transform(pCss);
            }

            // small gap below caret
            double offX = pCss.X + 1;
            double offY = pCss.Y + 1;

            // 3) Measure the actual child visual (XAML)
            var size = MeasurePopup();

            // 4) Convert to screen to clamp inside the window's client area
            // caret screen pos (use the caret line bottom)
            var parentPt = PointToScreen(new Point(offX, offY));

            // window client rect on screen
            var winScreen = GetWindowClientRectOnScreen();

            // convert child size to screen units for clamping (DPI-aware)
            var dpi = VisualTreeHelper.GetDpi(parentWindow);
            // DesiredSize is in device-independent units while PointToScreen returns device
            // pixels. At 150% scaling, a 200-unit-wide popup is clamped as 300 px.
            double popupW = size.Width * dpi.DpiScaleX;
            double popupH = size.Height * dpi.DpiScaleY;

            // clamp popup's top-left on screen
            double screenX = Math.Min(Math.Max(parentPt.X, winScreen.Left), winScreen.Right - popupW);
            double screenY = Math.Min(Math.Max(parentPt.Y, winScreen.Top), winScreen.Bottom - popupH);

            // 5) Back to TextBox/host coordinates
            var adjusted = PointFromScreen(new Point(screenX, screenY));

            popup.HorizontalOffset = adjusted.X;
            popup.VerticalOffset = adjusted.Y;

            // nudge by 1/1000 px to force a re-position cycle
            RefreshPopupPosition();
        }

        private void RefreshPopupPosition()
        {
            if (popup == null) return;
            var ho = popup.HorizontalOffset;
            popup.HorizontalOffset = ho + 0.001;
            // Setting the same offset again does not trigger placement, so a tiny change and then
            // a restore forces it while leaving the final offset unchanged.
            popup.HorizontalOffset = ho;
        }

        // Find the real scrolling host of a TextBox (ContentHost for both flavors)
        private static FrameworkElement GetContentHost(TextBox tb)
        {
            // ContentHost is the visual inside the control template
            return tb.Template.FindName("PART_ContentHost", tb) as FrameworkElement;
        }
        // Measures the actual child visual that we put inside the popup
        private Size MeasurePopup()
        {
            if (popup?.Child is FrameworkElement fe)
            {
                // infinite measurement lets WPF compute true content size
                fe.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                var w = fe.DesiredSize.Width > 0 ? fe.DesiredSize.Width
                        : fe.ActualWidth > 0 ? fe.ActualWidth
                        : (!double.IsNaN(fe.Width) && fe.Width > 0) ? fe.Width
                        : 0; // fallback

                var h = fe.DesiredSize.Height > 0 ? fe.DesiredSize.Height
                        : fe.ActualHeight > 0 ? fe.ActualHeight
                        : (!double.IsNaN(fe.Height) && fe.Height > 0) ? fe.Height
                        : 0; // fallback

                // also respect fe's MinWidth/MinHeight
                if (w <= 0) w = fe.MinWidth;
                if (h <= 0) h = fe.MinHeight;

                return new Size(w, h);
            }

            // safe defaults if no child measured yet
            return new Size(0, 0);
        }
        // Window client rect on SCREEN coordinates (excludes title bar/borders)
        private Rect GetWindowClientRectOnScreen()
        {
            // client area in window coords: (0,0) .. (ActualWidth, ActualHeight)
            var topLeft = parentWindow.PointToScreen(new Point(0, 0));
            var bottomRight = parentWindow.PointToScreen(new Point(parentWindow.ActualWidth, parentWindow.ActualHeight));
            return new Rect(topLeft, bottomRight);
        }
        #endregion

        #region Eventhandlers
        private void HookEvents()
        {
            if (popup != null)
            {
                // Replace: detach then attach to avoid duplicates
                popup.MouseLeftButtonDown -= OnPopupAcceptClicked;
                popup.MouseLeftButtonDown += OnPopupAcceptClicked;
            }
            // OnApplyTemplate runs again when the template is reapplied, so each is replaced too.
            Loaded -= OnControlLoaded;
            Loaded += OnControlLoaded;
            Unloaded -= OnControlUnloaded;
            Unloaded += OnControlUnloaded;
            TextChanged -= SfSmartTextEditor_TextChanged;
            TextChanged += SfSmartTextEditor_TextChanged;
            PreviewKeyDown -= SfSmartTextEditor_PreviewKeyDown;
            PreviewKeyDown += SfSmartTextEditor_PreviewKeyDown;
            GotFocus -= SfSmartTextEditor_GotFocus;
            GotFocus += SfSmartTextEditor_GotFocus;
            LostFocus -= SfSmartTextEditor_LostFocus;
            LostFocus += SfSmartTextEditor_LostFocus;
            SizeChanged -= SizeOrLocationChanged;
            SizeChanged += SizeOrLocationChanged;
        }
        /// <summary>
        /// Invoked to execute the XAML TextChangedCommand value
        /// </summary>
        private void ExecuteTextChangedCommand()
        {
            var command = TextChangedCommand;
            if (command == null)
            {
                return;
            }
            // A RoutedCommand is given this control as its target so routing starts here. The
            // parameter is always null.
            var textChangedCommand = command as RoutedCommand;
            if (textChangedCommand != null)
            {
                if (textChangedCommand.CanExecute(null, this))
                {
                    textChangedCommand.Execute(null, this);
                }
            }
            else if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                parentWindow.LocationChanged += SizeOrLocationChanged;
                parentWindow.SizeChanged += SizeOrLocationChanged;
                parentWindow.StateChanged += OnWindowStateChanged;
            }
        }

        /// <summary>
        /// Unhooks the window, so repeated loads (e.g. tab switching) do not add handlers; Loaded
        /// hooks it again.
        /// </summary>
        private void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            if (parentWindow == null) return;
            parentWindow.LocationChanged -= SizeOrLocationChanged;
            parentWindow.SizeChanged -= SizeOrLocationChanged;
            parentWindow.StateChanged -= OnWindowStateChanged;
            parentWindow = null;
        }

        private void SizeOrLocationChanged(object sender, EventArgs e)
        {
            UpdatePopupPosition();
        }

        /// <summary>
        /// Minimizing or maximizing moves the caret on screen, so the suggestion is dropped instead
        /// of repositioned.
        /// </summary>
        private void OnWindowStateChanged(object sender, EventArgs e)
        {
            SuggestionText = string.Empty;
            UpdateSuggestionVisibility();
        }

        private void SfSmartTextEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This must run before the suggestion is cleared and a new fetch scheduled, so the
            // pending reply is discarded.
            textChangeCount++;

            UpdatePlaceholderVisibility();
            SuggestionText = string.Empty;     // clear old suggestion on any change
            UpdateSuggestionVisibility();
            // Empty, whitespace-only or over-MaxLength text schedules no fetch, but the command
            // still runs.
            if (string.IsNullOrWhiteSpace(Text) || (MaxLength > 0 && Text.Length > MaxLength))
            {
                ExecuteTextChangedCommand();
                return;
            }
            // The stamp is set before the new debounce starts so that every older loop sees a
            // mismatch and exits.
            lastTextChangeTime = DateTime.Now;
            // Not awaited. The handler continues at the debounce's first delay.
            TriggerSuggestionsAsync(lastTextChangeTime);
            ExecuteTextChangedCommand();
        }

        private void SfSmartTextEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (string.IsNullOrEmpty(SuggestionText))
                return;
            // Accepting always appends at the end of Text, which is why suggestions are offered
            // only while the caret is at the end and must hold only the text still to type.
            // PreviewKeyDown sees Tab before focus navigation, and Handled stops Tab from leaving
            // the control.
            if (e.Key == Key.Right || e.Key == Key.Tab)
            {
                // Accept remaining suggestion
                AppendText(SuggestionText);
                // The caret is moved to the end so the next caret-at-end check passes.
                CaretIndex = Text.Length;
                SuggestionText = string.Empty;
                UpdateSuggestionVisibility();
                e.Handled = true;
            }
        }

        private void SfSmartTextEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdatePlaceholderVisibility();
        }

        private void SfSmartTextEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            if (popup != null && popup.IsOpen)
                popup.IsOpen = false;

            // drop suggestion
            SuggestionText = string.Empty;
            UpdateSuggestionVisibility();
            UpdatePlaceholderVisibility();
        }

        private void OnPopupAcceptClicked(object sender, MouseButtonEventArgs e)
        {
            // Clicks are ignored in Inline mode, where the popup is not used.
            if (SuggestionDisplayMode != SuggestionDisplayMode.Popup)
                return;

            if (!string.IsNullOrEmpty(SuggestionText))
            {
                AppendText(SuggestionText);
                CaretIndex = Text.Length;
                SuggestionText = string.Empty;
                if (popup != null)
                    popup.IsOpen = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// This callback runs only when the value actually changes. The explicit
        /// UpdateSuggestionVisibility calls elsewhere cover the cases where the text is already
        /// empty.
        /// </summary>
        private static void OnSuggestionTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SfSmartTextEditor)?.UpdateSuggestionVisibility();
        }

        private static void OnModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SfSmartTextEditor)?.UpdateSuggestionVisibility();
        }

        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only event handlers and cached references are released. There is no finalizer, so
        /// isDisposing false does nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if(isDisposing)
            {
                if (popup != null)
                {
                   popup.MouseLeftButtonDown -= OnPopupAcceptClicked;
                    popup = null;
                }
                if (inlineBlock != null)
                {
                    inlineBlock = null;
                }
                if (placeholderBlock != null)
                {
                    placeholderBlock = null;
                }
                currentText = null;
                suggestText = null;

                // Unsubscribe any parent window events
                if (parentWindow != null)
                {
                    parentWindow.StateChanged -= OnWindowStateChanged;
                    parentWindow.LocationChanged -= SizeOrLocationChanged;
                    parentWindow.SizeChanged -= SizeOrLocationChanged;
                    parentWindow = null;
                }

                // Unsubscribe control events
                Loaded -= OnControlLoaded;
                Unloaded -= OnControlUnloaded;
                TextChanged -= SfSmartTextEditor_TextChanged;
                PreviewKeyDown -= SfSmartTextEditor_PreviewKeyDown;
                GotFocus -= SfSmartTextEditor_GotFocus;
                LostFocus -= SfSmartTextEditor_LostFocus;
                SizeChanged -= SizeOrLocationChanged;
            }
        }
        #endregion
    }
}
