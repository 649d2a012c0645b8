/*
 * Renders markdown as a WPF FlowDocument inside the RichTextBox supplied by the control template.
 * When Source changes or the template is applied, UpdateDisplay turns Source into markdown text (a
 * local file, an http/https download, or the string itself), parses it with MarkdownDocument and
 * walks the top-level blocks, passing paragraphs, code blocks, thematic breaks and tables to
 * render methods that append to the document. Paragraph rendering keeps state between calls (the
 * list stack, the current list item and the block-quote stack), so consecutive list or quote
 * paragraphs nest into shared containers. That state is reset before every rebuild and at each
 * non-paragraph block. Inline content goes through RenderInline, which also routes hyperlink
 * clicks to the HyperlinkClicked event, and Settings.Apply runs once over the finished document.
 * The settings classes at the end hold default brushes, a border thickness and a font weight as
 * dependency properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text;
using Syncfusion.Office.Markdown;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Syncfusion.UI.Xaml.Markdown
{
    /// <summary>
    /// Represents a control that displays markdown content.
    /// </summary>
    public class SfMarkdownViewer : Control
    {
        /// <summary>
        /// Identifies the Source dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(string), typeof(SfMarkdownViewer), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnMarkdownSourceChanged)));

        /// <summary>
        /// Identifies the Settings DependencyProperty
        /// </summary>
        internal static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(MarkdownStyleSettings), typeof(SfMarkdownViewer));

        /// <summary>
        /// Open lists, innermost on top. Its count equals ListLevel + 1 of the last list paragraph.
        /// Any plain paragraph or other block clears it, so a list interrupted by ordinary text
        /// restarts as a new root list. Task items leave it untouched.
        /// </summary>
        Stack<List> listStack = new Stack<List>();

        /// <summary>
        /// Identifies the DependencyProperty.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MermaidBlockTemplateProperty =
            DependencyProperty.Register("MermaidBlockTemplate", typeof(System.Windows.DataTemplate), typeof(SfMarkdownViewer));

        /// <summary>
        /// Open block-quote sections, innermost on top. Its count matches the BlockQuoteLevel of
        /// the last quoted paragraph, and any unquoted paragraph or other block clears it.
        /// </summary>
        Stack<Section> blockQuoteStack = new Stack<Section>();

        /// <summary>
        /// Taken from the template part "PART_Content"; stays null until OnApplyTemplate, and while
        /// null UpdateDisplay does nothing.
        /// </summary>
        private RichTextBox richTextBox;

        /// <summary>
        /// Last list item created, used as the parent when the next list paragraph is one level
        /// deeper; set to null whenever a list is popped or the lists are closed.
        /// </summary>
        private ListItem currentListItem;
        /// <summary>
        /// Set to true after a quoted paragraph is placed and reset to false whenever the quote
        /// chain is cleared.
        /// </summary>
        private bool isPreviousParagraphQuoted;

        /// <summary>
        /// Initializes a new instance of the SfMarkdownViewer class.
        /// </summary>
        public SfMarkdownViewer()
        {
            // Points theme style lookup at this type, which is where the template containing
            // "PART_Content" comes from.
            this.DefaultStyleKey = typeof(SfMarkdownViewer);
            // Settings is registered with no default value, so it reads null here and each viewer
            // gets its own MarkdownStyleSettings instance.
            if (this.Settings == null)
                this.Settings = new MarkdownStyleSettings();
        }

        /// <summary>
        /// Event raised when a hyperlink is clicked
        /// </summary>
        public event EventHandler<MarkdownHyperlinkClickedEventArgs>? HyperlinkClicked;

        /// <summary>
        /// Gets or sets markdown text.
        /// </summary>
        public string Source
        {
            get
            {
                return (string)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        internal MarkdownStyleSettings Settings
        {
            get
            {
                return (MarkdownStyleSettings)GetValue(SettingsProperty);
            }
            set
            {
                SetValue(SettingsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the data template for mermaid block
        /// </summary>
        public System.Windows.DataTemplate MermaidBlockTemplate
        {
            get
            {
                return (System.Windows.DataTemplate)GetValue(MermaidBlockTemplateProperty);
            }
            set
            {
                SetValue(MermaidBlockTemplateProperty, value);
            }
        }

        /// <summary>
        /// Property-changed callback for Source; every assignment of a new value rebuilds the whole
        /// document.
        /// </summary>
        private static void OnMarkdownSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SfMarkdownViewer markdownViewer)
            {
                markdownViewer.UpdateDisplay();
            }
        }

        /// <summary>
        /// Applies the template and sets up the control
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The "as" cast leaves richTextBox null if the template lacks a RichTextBox named
            // PART_Content, and rendering is then skipped.
            richTextBox = GetTemplateChild("PART_Content") as RichTextBox;
            // Renders any Source that was set before the template existed, since earlier
            // UpdateDisplay calls returned early.
            UpdateDisplay();
        }

        /// <summary>
        /// Resolves Source in a fixed order: a path that exists on disk wins, then an absolute http
        /// or https URL, and anything else is treated as markdown text. For example "# Title" is
        /// neither a file nor an absolute URL, so it is returned unchanged.
        /// </summary>
        private string GetMarkdownText(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
                return string.Empty;

            // Check if it's a local file path
            if (File.Exists(source))
            {
                // Reads the file with File.ReadAllText, which detects a byte-order mark and
                // otherwise decodes as UTF-8.
                return File.ReadAllText(source);
            }

            // Check if it's a URL
            if (Uri.TryCreate(source, UriKind.Absolute, out Uri uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // Download from URL
                using (WebClient client = new WebClient() { Encoding = System.Text.Encoding.UTF8 })
                {
                    // Added before the request so the server receives a User-Agent header on the
                    // download.
                    client.Headers.Add("User-Agent", "WpfMarkdownViewer/1.0");
                    // Downloads synchronously on the calling thread, so the rebuild waits for the
                    // response; a failed request throws out of UpdateDisplay.
                    return client.DownloadString(uri);
                }
            }

            // If it's neither a file nor a URL, assume it's markdown text
            return source;
        }

        /// <summary>
        /// Rebuilds the document from scratch: clear blocks and nesting state, resolve the text,
        /// parse it, render each top-level block in order, then apply styling. Block types other
        /// than the four handled below add nothing, though they still close open lists and quotes.
        /// </summary>
        private void UpdateDisplay()
        {
            if (richTextBox == null)
                return;

            var document = richTextBox.Document;
            // Old content is removed first, so an empty or whitespace Source leaves a blank
            // document.
            document.Blocks.Clear();
            // Clears nesting state left from the previous build so the first list or quote starts
            // a new root container.
            CloseListsAndQuotes();

            // Get markdown text from source or files
            string sourceText = GetMarkdownText(Source);

            // If no markdown text, return empty document
            if (string.IsNullOrWhiteSpace(sourceText))
                return;

            // Convert the markdown text to a FlowDocument
            MdImportSettings importSettings = new MdImportSettings();
            // MarkdownDocument reads from a stream, so the text is encoded to UTF-8 bytes in
            // memory.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(sourceText)))
            {
                MarkdownDocument markdownDocument = new MarkdownDocument(stream, importSettings);
                if (markdownDocument.Blocks != null)
                {
                    foreach (IMdBlock block in markdownDocument.Blocks)
                    {
                        // Any other block ends the open lists and quotes, so that later items
                        // are not put before it.
                        if (block is not MdParagraph)
                            CloseListsAndQuotes();

                        if (block is MdParagraph paragraph)
                        {
                            RenderParagraph(paragraph, document);
                        }
                        else if (block is MdCodeBlock codeblock)
                        {
                            RenderCodeBlock(codeblock, document);
                        }
                        else if (block is MdThematicBreak thematicBreak)
                        {
                            RenderThematicBreak(thematicBreak, document);
                        }
                        else if (block is MdTable table)
                        {
                            RenderTable(table, document);
                        }
                    }
                }
            }
            // Runs only after every block has been added, so styling covers the full document; it
            // is skipped when the text is empty because of the early return above.
            Settings.Apply(document);
        }

        /// <summary>
        /// Resets all cross-paragraph nesting state; the next list or quote paragraph then builds
        /// new root containers at the end of the document.
        /// </summary>
        private void CloseListsAndQuotes()
        {
            listStack.Clear();
            currentListItem = null;
            blockQuoteStack.Clear();
            isPreviousParagraphQuoted = false;
        }

        /// <summary>
        /// Joins the code lines with Environment.NewLine; for a "mermaid" block it hands the joined
        /// text to MermaidBlockTemplate as Content, otherwise it shows the text in a TextBlock
        /// inside a Border tagged "CodeBlock".
        /// </summary>
        private void RenderCodeBlock(MdCodeBlock mdCodeBlock, FlowDocument document)
        {
            string codeText = string.Join(System.Environment.NewLine, mdCodeBlock.Lines);

            // Get the Language property via reflection since it is internal
            var languageProp = mdCodeBlock.GetType().GetProperty("Language", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // If the property is not found, languageProp is null and language becomes null, which
            // falls through to the default rendering.
            string? language = languageProp?.GetValue(mdCodeBlock) as string;
            // The comparison is case-sensitive, and with no template set even a mermaid block is
            // shown as plain code.
            if (language == "mermaid" && MermaidBlockTemplate != null)
            {
                var blockUIContainer = new BlockUIContainer();
                var contentControl = new ContentControl
                {
                    ContentTemplate = MermaidBlockTemplate,
                    Content = codeText
                };
                blockUIContainer.Child = contentControl;
                document.Blocks.Add(blockUIContainer);
                return;
            }

            // Default code block rendering
            TextBlock textBlock = new TextBlock { Text = codeText };
            // The tag is the only thing that marks this Border as a code block.
            var border = new Border { Tag = "CodeBlock" };
            border.Child = textBlock;
            BlockUIContainer container = new BlockUIContainer(border);
            document.Blocks.Add(container);
        }

        private void RenderThematicBreak(MdThematicBreak mdThematicBreak, FlowDocument document)
        {
            // The empty Border tagged "ThematicBreak" carries no content of its own.
            var blockUIContainer = new BlockUIContainer(new Border { Tag = "ThematicBreak" });
            document.Blocks.Add(blockUIContainer);
        }

        /// <summary>
        /// Handles three paragraph kinds in turn: list items, task items, then everything else,
        /// including headings and block quotes. List and quote paragraphs rely on state left by
        /// earlier calls to find their parent container.
        /// </summary>
        private void RenderParagraph(MdParagraph markdownParagraph, FlowDocument document)
        {
            if (markdownParagraph.ListFormat != null)
            {
                // ListLevel is zero-based, so the number of open lists needed is one more; for
                // example ListLevel 1 needs two lists on the stack.
                int requiredDepth = markdownParagraph.ListFormat.ListLevel + 1; // nesting depth

                // 1) Pop lists that are too deep
                while (listStack.Count > requiredDepth)
                {
                    // Dropping back a level discards the deeper list; the next item then goes into
                    // the shallower list that is now on top.
                    listStack.Pop();
                    currentListItem = null;
                }

                // 2) Push missing parent lists (work out marker style)
                while (listStack.Count < requiredDepth)
                {
                    // Depth of the list being created, counted from 1 at the root.
                    int depth = listStack.Count + 1;
                    TextMarkerStyle markerStyle;
                    // All lists pushed in one call take their style from this paragraph's
                    // IsNumbered, so a numbered item that starts two levels deep gets two numbered
                    // parent lists.
                    if (!markdownParagraph.ListFormat.IsNumbered)
                    {
                        // Bullets by depth: depth 1 disc, depth 2 circle, depth 3 and deeper box.
                        markerStyle = depth switch
                        {
                            1 => TextMarkerStyle.Disc, // root bullet
                            2 => TextMarkerStyle.Circle,
                            _ => TextMarkerStyle.Box
                        };
                    }
                    else
                    {
                        // Numbering by depth: 1 decimal, 2 lower roman, 3 lower latin, 4 and
                        // deeper upper latin.
                        markerStyle = depth switch
                        {
                            1 => TextMarkerStyle.Decimal, // root numbering
                            2 => TextMarkerStyle.LowerRoman, // i., ii., ...
                            3 => TextMarkerStyle.LowerLatin, // a, b, c
                            _ => TextMarkerStyle.UpperLatin
                        };
                    }

                    var newList = new List { MarkerStyle = markerStyle };

                    // attach to parent or document
                    if (listStack.Count == 0)
                        document.Blocks.Add(newList);
                    // Trace for levels 0, 1, 0: the first item pushes a root list onto an empty
                    // stack; the second needs depth 2, and because the first item holds its
                    // paragraph the new list is nested inside that item; the third pops back to
                    // depth 1 and is added to the root list.
                    if (currentListItem != null && currentListItem.Blocks.Count > 0)
                        currentListItem.Blocks.Add(newList); // nest under existing item
                    else if (listStack.Count == 1)
                        document.Blocks.Add(newList);

                    // The new list becomes the innermost, so any further loop pass nests beneath
                    // it.
                    listStack.Push(newList);
                }

                // 3) Current (deepest) list for new item
                List? currentlist = listStack.Peek();

                // 4) Create list item and content
                var listItem = new ListItem();
                // The tag is the only marker that sets list items apart from other blocks.
                listItem.Tag = "ListContent";
                var listParagraph = new Paragraph();
                foreach (IMdInline inline in markdownParagraph.Inlines)
                    RenderInline(inline, listParagraph);

                listItem.Blocks.Add(listParagraph);
                currentlist.ListItems.Add(listItem);
                // Recorded so that a deeper item coming next can nest its list inside this item.
                currentListItem = listItem;
                return;
            }
            else if (markdownParagraph.TaskItemProperties != null)
            {
                // A task item is written as its own top-level paragraph: a checkbox followed by
                // the rendered inlines.
                Paragraph settingParagraph = new Paragraph();
                // The checkbox starts in the parsed checked state; the markdown source is not
                // changed if it is toggled.
                CheckBox checkBox = new CheckBox { IsChecked = markdownParagraph.TaskItemProperties.IsChecked };
                InlineUIContainer inlineUIContainer = new InlineUIContainer(checkBox)
                {
                    BaselineAlignment = BaselineAlignment.Center
                };

                // The checkbox is added before the text so it appears to the left of the item
                // content.
                settingParagraph.Inlines.Add(inlineUIContainer);
                foreach (IMdInline inline in markdownParagraph.Inlines)
                    RenderInline(inline, settingParagraph);
                document.Blocks.Add(settingParagraph);
                return;
            }
            else
            {
                // An ordinary paragraph ends any open list, so a later list item starts a new root
                // list.
                listStack.Clear();
                currentListItem = null;

                string? headerType = null;
                Block block = new Paragraph();

                foreach (IMdInline inline in markdownParagraph.Inlines)
                {
                    // The style does not change between inlines, so the tag is the same on every
                    // pass; a paragraph with no inlines never enters the loop and gets no heading
                    // tag.
                    switch (markdownParagraph.StyleName)
                    {
                        case MdParagraphStyle.Heading1:
                            headerType = "H1";
                            break;
                        case MdParagraphStyle.Heading2:
                            headerType = "H2";
                            break;
                        case MdParagraphStyle.Heading3:
                            headerType = "H3";
                            break;
                        case MdParagraphStyle.Heading4:
                            headerType = "H4";
                            break;
                        case MdParagraphStyle.Heading5:
                            headerType = "H5";
                            break;
                        case MdParagraphStyle.Heading6:
                            headerType = "H6";
                            break;
                    }
                    if (headerType != null)
                    {
                        // Heading levels are stored only as the tags "H1" to "H6" on the
                        // paragraph.
                        block.Tag = headerType;
                    }

                    RenderInline(inline, (Paragraph)block);
                }

                // Nesting depth of the quote, where 1 is a single level of quoting.
                int currentLevel = markdownParagraph.BlockQuoteLevel;
                bool isQuoted = markdownParagraph.BlockQuoteHasLeadingSpace;
                // A paragraph counts as quoted only if it is flagged as a blockquote and its level
                // is at least 1.
                bool isBlockquote = markdownParagraph.HasBlockquote && (currentLevel >= 1);

                if(!isBlockquote)
                {
                    // Non-quoted paragraphs also end the quote chain, so a later quote begins a
                    // new root section.
                    blockQuoteStack.Clear();// Reset the chain whenever a new blockquote starts.
                    isPreviousParagraphQuoted = false;
                    document.Blocks.Add(block);
                    return;
                }

                // A level-1 quote with a leading space always starts a new chain and gets an empty
                // paragraph placed before it.
                if (isBlockquote && isQuoted && currentLevel == 1)
                {
                    blockQuoteStack.Clear(); // Reset the chain whenever a new blockquote starts.
                    isPreviousParagraphQuoted = false;
                    document.Blocks.Add(new Paragraph()); // Add a newline at the start of each new blockquote.
                }

                // Pop sections that are part of the current chain but need replacing 
                while (blockQuoteStack.Count > currentLevel)
                {
                    // Trace for levels 1, 2, 1: the first builds a root section; the second nests
                    // a new section in it; the third pops the inner one here and goes back into
                    // the root section.
                    blockQuoteStack.Pop();
                }

                // Create and nest sections based on current levels
                while (blockQuoteStack.Count < currentLevel)
                {
                    // Only the outermost section is attached to the document; deeper sections go
                    // inside the section above them.
                    var isRoot = blockQuoteStack.Count == 0;

                    // The tag is the only marker that sets quote sections apart from other
                    // sections.
                    var newSection = new Section { Tag = "BlockQuote" };

                    if (isRoot)
                    {
                        document.Blocks.Add(newSection);
                    }
                    else
                    {
                        blockQuoteStack.Peek().Blocks.Add(newSection);
                    }

                    blockQuoteStack.Push(newSection);
                }

                // Add the paragraph specifically into the innermost Section container
                if (blockQuoteStack.Count > 0)
                {
                    // The paragraph goes into the innermost section, matching its quote level.
                    blockQuoteStack.Peek().Blocks.Add(block);
                }
                else
                {
                    document.Blocks.Add(block);
                }
                isPreviousParagraphQuoted = isBlockquote;
            }
        }

        /// <summary>
        /// Appends one parsed inline to the paragraph: formatted text runs, code spans, hyperlinks
        /// and images; any other inline type is added as the text of its ToString.
        /// </summary>
        private void RenderInline(IMdInline inline, Paragraph paragraph)
        {
            if (inline is MdTextRange textRange)
            {
                // The pattern turns each <br>, <br/> or < br / > tag, together with the whitespace
                // around it, into one line break; for example "a <br/> b" becomes "a", a newline,
                // then "b".
                Run run = new Run(Regex.Replace(textRange.Text, @"\s*<\s*br\s*/?\s*>\s*", Environment.NewLine));

                if (textRange.TextFormat.Bold || textRange.TextFormat.Italic)
                {
                    if (textRange.TextFormat.Bold)
                        run.FontWeight = System.Windows.FontWeights.Bold;

                    if (textRange.TextFormat.Italic)
                        run.FontStyle = FontStyles.Italic;
                }

                if (textRange.TextFormat.StrikeThrough)
                {
                    run.TextDecorations = System.Windows.TextDecorations.Strikethrough;
                }

                if (textRange.TextFormat.SubSuperScriptType == MdSubSuperScript.Superscript)
                {
                    run.BaselineAlignment = System.Windows.BaselineAlignment.Superscript;
                    // Superscript and subscript runs get a fixed size of 10 independent of the
                    // surrounding text.
                    run.FontSize = 10;
                }

                if (textRange.TextFormat.SubSuperScriptType == MdSubSuperScript.Subscript)
                {
                    run.BaselineAlignment = BaselineAlignment.Subscript;
                    run.FontSize = 10;
                }

                if (textRange.TextFormat.CodeSpan)
                {
                    // A code span is wrapped in a TextBlock inside a Border tagged "codespan", so
                    // it sits inline as one UI element instead of as a plain run.
                    var textblock = new TextBlock();
                    var borderTemp = new Border { Tag = "codespan" };
                    borderTemp.Child = textblock;
                    textblock.Inlines.Add(run);
                    InlineUIContainer inlineUIContainer = new InlineUIContainer(borderTemp)
                    {
                        BaselineAlignment = System.Windows.BaselineAlignment.Center
                    };
                    paragraph.Inlines.Add(inlineUIContainer);
                }
                else
                {
                    paragraph.Inlines.Add(run);
                }
            }
            else if (inline is MdHyperlink hyperlink)
            {
                // RelativeOrAbsolute lets links such as "docs/page.md" be kept as relative URIs.
                var link = new Hyperlink(new Run(hyperlink.DisplayText))
                {
                    NavigateUri = new Uri(hyperlink.Url, UriKind.RelativeOrAbsolute)
                };

                link.RequestNavigate += (sender, e) =>
                {
                    // A relative link has no AbsoluteUri; it is handed on as written.
                    string url = e.Uri.IsAbsoluteUri ? e.Uri.AbsoluteUri : e.Uri.OriginalString;
                    var args = new MarkdownHyperlinkClickedEventArgs(url);
                    // Handlers run before any default action and may set Cancel to suppress it.
                    HyperlinkClicked?.Invoke(this, args);

                    if (!args.Cancel)
                    {
                        // Absolute http, https and mailto links are opened through the shell; any
                        // other link, relative ones included, is copied to the clipboard instead.
                        if (IsBrowsableUri(e.Uri))
                        {
                            try
                            {
                                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                            }
                            catch (Exception)
                            {
                                // If launching the link fails, its address is copied to the
                                // clipboard.
                                Clipboard.SetText(e.Uri.AbsoluteUri);
                            }
                        }
                        else
                        {
                            Clipboard.SetText(url);
                        }
                    }
                    // Marks the navigation as handled in every case, including when a handler
                    // cancels it.
                    e.Handled = true;
                };
                paragraph.Inlines.Add(link);
            }
            else if (inline is MdPicture picture)
            {
                // A picture with no image data falls back to the text "![alt]", for example
                // "![logo]" for alt text "logo".
                if (picture.ImageBytes == null || picture.ImageBytes.Length == 0)
                {
                    paragraph.Inlines.Add(new Run("![" + picture.AltText + "]"));
                    return;
                }
                var bitmap = new BitmapImage();
                using (MemoryStream stream = new MemoryStream(picture.ImageBytes))
                {
                    bitmap.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the stream can be disposed
                    // when the using block ends.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = stream;
                    bitmap.EndInit();
                    // Freezing makes the bitmap read-only, so the same image can be used from
                    // other threads.
                    bitmap.Freeze();
                }

                // The width is set to the bitmap's pixel width, and Uniform keeps the aspect ratio
                // if the layout shrinks it.
                var image = new System.Windows.Controls.Image
                {
                    Source = bitmap,
                    Width = bitmap.PixelWidth,
                    Stretch = Stretch.Uniform
                };

                var inlineUIContainer = new InlineUIContainer(image)
                {
                    BaselineAlignment = System.Windows.BaselineAlignment.Center
                };

                paragraph.Inlines.Add(inlineUIContainer);
                // The paragraph holding the image is marked with this tag, which replaces any tag
                // set on it earlier.
                paragraph.Tag = "ImageContainer";
            }
            else
            {
                paragraph.Inlines.Add(new Run(inline.ToString()));
            }
        }

        /// <summary>
        /// True only for absolute URIs with an http, https or mailto scheme; "mailto:a@b" passes,
        /// while a relative "page.md" or a "file:" URI does not.
        /// </summary>
        private static bool IsBrowsableUri(Uri uri)
        {
            return uri != null && uri.IsAbsoluteUri &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto);
        }

        /// <summary>
        /// Builds a FlowDocument table with one column per column alignment and one row per
        /// markdown row, rendering each cell's inlines into one paragraph.
        /// </summary>
        private void RenderTable(MdTable table, FlowDocument document)
        {
            var flowDocTable = new System.Windows.Documents.Table();

            // Add one column for each column alignment
            int columnCount = table.ColumnAlignments.Count;
            for (int i = 0; i < columnCount; i++)
            {
                // The column count comes from the alignments list; the alignment values themselves
                // are not applied to the cells.
                flowDocTable.Columns.Add(new TableColumn());
            }

            var tableRowGroup = new TableRowGroup();
            // All rows, header included, go into one row group.
            flowDocTable.RowGroups.Add(tableRowGroup);

            // Iterate through all rows of the table
            for (int i = 0; i < table.Rows.Count; i++)
            {
                var flowRow = new TableRow();
                if (i == 0)
                {
                    // Row 0 is treated as the header row.
                    flowRow.Tag = "TableHeader";
                }
                else
                {
                    flowRow.Tag = "TableContent";
                }

                tableRowGroup.Rows.Add(flowRow);

                foreach (MdTableCell markdownCell in table.Rows[i].Cells)
                {
                    var flowCell = new TableCell();
                    var cellParagraph = new Paragraph();

                    foreach (IMdInline inline in markdownCell.Items)
                    {
                        // Cell content is rendered with the same inline logic as paragraphs, so
                        // links, code spans and images work inside cells.
                        RenderInline(inline, cellParagraph);
                    }

                    flowCell.Blocks.Add(cellParagraph);
                    flowRow.Cells.Add(flowCell);
                }
            }

            document.Blocks.Add(flowDocTable);
        }
    }

    /// <summary>
    /// Font settings for code blocks, adding a background brush as a dependency property.
    /// </summary>
    internal class CodeBlockSettings : FontSettings
    {
        internal System.Windows.Media.SolidColorBrush Background
        {
            get
            {
                return (System.Windows.Media.SolidColorBrush)this.GetValue(CodeBlockSettings.BackgroundProperty);
            }
            set
            {
                this.SetValue(CodeBlockSettings.BackgroundProperty, value);
            }
        }

        /// <summary>
        /// The default brush is created once in the property metadata, so every instance that keeps
        /// the default reads the same brush object.
        /// </summary>
        internal static readonly System.Windows.DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(System.Windows.Media.SolidColorBrush), typeof(CodeBlockSettings), new PropertyMetadata(new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#F2F2F2"))));
    }

    /// <summary>
    /// Border settings for block quotes: a brush and a thickness, each with a default in metadata.
    /// </summary>
    internal class BlockQuoteSettings : DependencyObject
    {
        internal static readonly System.Windows.DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(System.Windows.Media.SolidColorBrush), typeof(BlockQuoteSettings), new PropertyMetadata(new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0E000000"))));

        internal System.Windows.Media.SolidColorBrush BorderBrush
        {
            get
            {
                return (System.Windows.Media.SolidColorBrush)this.GetValue(BlockQuoteSettings.BorderBrushProperty);
            }
            set
            {
                this.SetValue(BlockQuoteSettings.BorderBrushProperty, value);
            }
        }

        /// <summary>
        /// The default Thickness(4, 0, 0, 0) sets only the left side, giving a 4-unit bar on the
        /// left edge.
        /// </summary>
        internal static readonly System.Windows.DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness", typeof(System.Windows.Thickness), typeof(BlockQuoteSettings), new PropertyMetadata(new System.Windows.Thickness(4d, 0, 0, 0)));
        internal System.Windows.Thickness BorderThickness
        {
            get
            {
                return (System.Windows.Thickness)this.GetValue(BlockQuoteSettings.BorderThicknessProperty);
            }
            set
            {
                this.SetValue(BlockQuoteSettings.BorderThicknessProperty, value);
            }
        }
    }

    /// <summary>
    /// Font settings for inline quotes, with their own background brush property and default.
    /// </summary>
    internal class InlineQuoteSettings : FontSettings
    {
        internal static readonly System.Windows.DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(System.Windows.Media.SolidColorBrush), typeof(InlineQuoteSettings), new PropertyMetadata(new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FAEDFF"))));

        internal System.Windows.Media.SolidColorBrush Background
        {
            get
            {
                return (System.Windows.Media.SolidColorBrush)this.GetValue(InlineQuoteSettings.BackgroundProperty);
            }
            set
            {
                this.SetValue(InlineQuoteSettings.BackgroundProperty, value);
            }
        }
    }

    internal class LinkSettings : FontSettings
    {
        /// <summary>
        /// Foreground is set as a local value in the constructor, so each LinkSettings instance has
        /// its own brush.
        /// </summary>
        public LinkSettings()
        {
            this.Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF003E92"));
        }
    }

    internal class HeaderSettings : FontSettings
    {
        public HeaderSettings()
        {
            // Headers default to bold; the weight is set per instance in the constructor.
            this.FontWeight = System.Windows.FontWeights.Bold;
        }
    }

    /// <summary>
    /// Adds nothing to FontSettings; it exists as a separate type for paragraph styling.
    /// </summary>
    internal class ParagraphSettings : FontSettings
    {
        public ParagraphSettings()
        {
        }
    }

    /// <summary>
    /// Adds nothing to FontSettings; it exists as a separate type for list styling.
    /// </summary>
    internal class ListSettings: FontSettings
    {
        public ListSettings()
        {
        }
    }
}
