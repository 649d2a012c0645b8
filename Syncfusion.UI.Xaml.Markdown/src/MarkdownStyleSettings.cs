/*
 * Styles a FlowDocument that SfMarkdownViewer built by walking its blocks and matching each
 * element's Tag to one settings object. Apply first puts the paragraph look on the document
 * itself, so any element given nothing later inherits it. ApplyBlocks then recurses through
 * paragraphs, lists, sections and UI containers, passing tables to ApplyTable, which walks its
 * cells' blocks back through ApplyBlocks, and passing each paragraph's inlines to ApplyInlines.
 * Fonts are written as local values, which outrank the inherited document look, while borders,
 * backgrounds and padding are set directly on the tagged elements.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Syncfusion.UI.Xaml.Markdown
{
    /// <summary>
    /// The look of a rendered document: one settings object for each kind of element. Apply gives
    /// each element that SfMarkdownViewer built the look of the settings its tag names.
    /// </summary>
    internal class MarkdownStyleSettings
    {
        /// <summary>
        /// The header levels differ here only by default size, from 28 for H1 down to 14 for H6, so
        /// a paragraph tagged "H3" gets 20.
        /// </summary>
        internal HeaderSettings H1 { get; } = new HeaderSettings { FontSize = 28d };
        internal HeaderSettings H2 { get; } = new HeaderSettings { FontSize = 24d };
        internal HeaderSettings H3 { get; } = new HeaderSettings { FontSize = 20d };
        internal HeaderSettings H4 { get; } = new HeaderSettings { FontSize = 18d };
        internal HeaderSettings H5 { get; } = new HeaderSettings { FontSize = 16d };
        internal HeaderSettings H6 { get; } = new HeaderSettings { FontSize = 14d };
        /// <summary>
        /// Serves both as the document-wide look in Apply and as the look of paragraphs tagged
        /// "ImageContainer".
        /// </summary>
        internal ParagraphSettings Paragraph { get; } = new ParagraphSettings();
        internal ListSettings List { get; } = new ListSettings();
        internal CodeBlockSettings CodeBlock { get; } = new CodeBlockSettings();
        /// <summary>Code spans ("codespan").</summary>
        internal InlineQuoteSettings InlineQuote { get; } = new InlineQuoteSettings();
        internal BlockQuoteSettings BlockQuote { get; } = new BlockQuoteSettings();
        internal LinkSettings Link { get; } = new LinkSettings();
        internal TableSettings Table { get; } = new TableSettings();
        internal ThematicSettings ThematicBreak { get; } = new ThematicSettings();

        /// <summary>
        /// The paragraph look is the document's, inherited by every element that has no look of
        /// its own.
        /// </summary>
        internal void Apply(FlowDocument document)
        {
            // Set before the walk so that untagged paragraphs, list items and table cells, which
            // get nothing below, keep this font through inheritance.
            ApplyFont(Paragraph, document);
            ApplyBlocks(document.Blocks);
        }

        private void ApplyBlocks(IEnumerable<Block> blocks)
        {
            foreach (Block block in blocks)
            {
                switch (block)
                {
                    case System.Windows.Documents.Paragraph paragraph:
                        // Only header and image paragraphs get a font of their own; any other tag,
                        // or none, yields null and the paragraph keeps what it inherits.
                        FontSettings? font = paragraph.Tag switch
                        {
                            "H1" => H1, "H2" => H2, "H3" => H3, "H4" => H4, "H5" => H5, "H6" => H6,
                            "ImageContainer" => Paragraph,
                            _ => null
                        };
                        if (font != null)
                            ApplyFont(font, paragraph);
                        // Inlines are visited whether or not the paragraph got a font, so links
                        // and code spans in plain text are styled too.
                        ApplyInlines(paragraph.Inlines);
                        break;
                    case System.Windows.Documents.List list:
                        // Recursing into each item's blocks reaches nested lists and the
                        // paragraphs inside items; only items tagged "ListContent" get the list
                        // font.
                        foreach (ListItem item in list.ListItems)
                        {
                            if ("ListContent".Equals(item.Tag))
                                ApplyFont(List, item);
                            ApplyBlocks(item.Blocks);
                        }
                        break;
                    case Section section:
                        // Only sections tagged "BlockQuote" get the border and 12 units of left
                        // padding, but every section's blocks are walked, so a quote inside a
                        // quote is styled at both levels.
                        if ("BlockQuote".Equals(section.Tag))
                        {
                            section.BorderBrush = BlockQuote.BorderBrush;
                            section.BorderThickness = BlockQuote.BorderThickness;
                            section.Padding = new Thickness(12, 0, 0, 0);
                        }
                        ApplyBlocks(section.Blocks);
                        break;
                    case System.Windows.Documents.Table table:
                        ApplyTable(table);
                        break;
                    // Code blocks and breaks are Borders wrapped in a BlockUIContainer; a
                    // container with any other child, or a Border with another tag, is left as it
                    // is.
                    case BlockUIContainer { Child: Border border }:
                        if ("CodeBlock".Equals(border.Tag))
                        {
                            border.Background = CodeBlock.Background;
                            border.Padding = new Thickness(8);
                            if (border.Child is TextBlock code)
                                ApplyFont(CodeBlock, code);
                        }
                        else if ("ThematicBreak".Equals(border.Tag))
                        {
                            border.BorderBrush = ThematicBreak.BorderBrush;
                            // Only the bottom edge is drawn, so the break shows as one horizontal
                            // line of the configured thickness.
                            border.BorderThickness = new Thickness(0, 0, 0, ThematicBreak.BorderThickness);
                        }
                        break;
                }
            }
        }

        private void ApplyTable(System.Windows.Documents.Table table)
        {
            table.Background = Table.Background;
            // With no spacing, the 1-unit borders of neighboring cells meet and read as grid
            // lines.
            table.CellSpacing = 0;
            foreach (TableRowGroup group in table.RowGroups)
            {
                foreach (TableRow row in group.Rows)
                {
                    // The font goes on the row so the untagged paragraphs in its cells inherit it;
                    // rows with any other tag keep the table's inherited font.
                    if ("TableHeader".Equals(row.Tag))
                        ApplyFont(Table.HeaderStyle, row);
                    else if ("TableContent".Equals(row.Tag))
                        ApplyFont(Table.ContentStyle, row);
                    foreach (TableCell cell in row.Cells)
                    {
                        cell.BorderBrush = Table.BorderBrush;
                        cell.BorderThickness = new Thickness(1);
                        cell.Padding = new Thickness(6, 2, 6, 2);
                        ApplyBlocks(cell.Blocks);
                    }
                }
            }
        }

        /// <summary>
        /// Only the direct members of the collection are visited, so a link or code span inside a
        /// Span such as bold or italic is not reached.
        /// </summary>
        private void ApplyInlines(InlineCollection inlines)
        {
            foreach (Inline inline in inlines)
            {
                if (inline is Hyperlink link)
                {
                    // Size, weight and style stay those of the text around the link.
                    link.Foreground = Link.Foreground;
                    if (Link.FontDecoration != null)
                        link.TextDecorations = Link.FontDecoration;
                }
                else if (inline is InlineUIContainer { Child: Border border } && "codespan".Equals(border.Tag))
                {
                    // Code spans are Borders in an InlineUIContainer tagged "codespan"; the inner
                    // TextBlock gets the inline-quote font.
                    border.Background = InlineQuote.Background;
                    border.Padding = new Thickness(3, 0, 3, 0);
                    if (border.Child is TextBlock code)
                        ApplyFont(InlineQuote, code);
                }
            }
        }

        /// <summary>
        /// TextBlock, FlowDocument and the text elements share TextElement's font properties, so
        /// one setter serves them all; values set on a run (bold, italic, ...) still win.
        /// </summary>
        private static void ApplyFont(FontSettings font, DependencyObject element)
        {
            element.SetValue(TextElement.FontSizeProperty, font.FontSize);
            element.SetValue(TextElement.ForegroundProperty, font.Foreground);
            element.SetValue(TextElement.FontWeightProperty, font.FontWeight);
            element.SetValue(TextElement.FontStyleProperty, font.FontStyle);
            // A null FontDecoration leaves any decoration already on the element in place rather
            // than clearing it.
            if (font.FontDecoration != null)
                element.SetValue(Inline.TextDecorationsProperty, font.FontDecoration);
        }
    }
}
