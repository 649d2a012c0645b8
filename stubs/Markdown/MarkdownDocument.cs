// Stand-in for the vendor's Syncfusion.Office.Markdown parser, which is not available here. The
// parsing is Markdig's; this only flattens Markdig's tree into the model in MarkdownModel.cs.
using System.IO;
using System.Net.Http;
using System.Windows.Media.Imaging;
using Markdig;
using Markdig.Extensions.Tables;
using Markdig.Extensions.TaskLists;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

namespace Syncfusion.Office.Markdown;

public class MarkdownDocument
{
    private static readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder()
        .UsePipeTables().UseTaskLists().UseEmphasisExtras().UseAutoLinks().Build();

    private static readonly HttpClient Http = new();

    // Set on entering a top-level quote; taken by the quote's first paragraph.
    private bool quoteStart;

    public MarkdownDocument(Stream stream, MdImportSettings settings)
    {
        using var reader = new StreamReader(stream);
        AddBlocks(Markdig.Markdown.Parse(reader.ReadToEnd(), Pipeline), 0, -1, false);
    }

    public List<IMdBlock> Blocks { get; } = new();

    // quoteLevel: quote depth; listLevel: zero-based list depth, -1 outside lists.
    private void AddBlocks(ContainerBlock container, int quoteLevel, int listLevel, bool numbered)
    {
        foreach (Block block in container)
        {
            switch (block)
            {
                case QuoteBlock quote:
                    quoteStart |= quoteLevel == 0;
                    AddBlocks(quote, quoteLevel + 1, listLevel, numbered);
                    break;
                case ListBlock list:
                    AddBlocks(list, quoteLevel, listLevel + 1, list.IsOrdered);
                    break;
                case Table table:
                    Blocks.Add(ToTable(table));
                    break;
                case ContainerBlock other:
                    AddBlocks(other, quoteLevel, listLevel, numbered);
                    break;
                case ThematicBreakBlock:
                    Blocks.Add(new MdThematicBreak());
                    break;
                case CodeBlock code:
                    var codeBlock = new MdCodeBlock { Language = (code as FencedCodeBlock)?.Info };
                    for (int i = 0; i < code.Lines.Count; i++)
                        codeBlock.Lines.Add(code.Lines.Lines[i].Slice.ToString());
                    Blocks.Add(codeBlock);
                    break;
                case HeadingBlock heading:
                    AddParagraph(heading, (MdParagraphStyle)Math.Clamp(heading.Level, 1, 6), quoteLevel, listLevel, numbered);
                    break;
                case ParagraphBlock paragraph:
                    AddParagraph(paragraph, MdParagraphStyle.Normal, quoteLevel, listLevel, numbered);
                    break;
            }
        }
    }

    private void AddParagraph(LeafBlock leaf, MdParagraphStyle style, int quoteLevel, int listLevel, bool numbered)
    {
        var paragraph = new MdParagraph
        {
            StyleName = style,
            HasBlockquote = quoteLevel > 0,
            BlockQuoteLevel = quoteLevel,
            BlockQuoteHasLeadingSpace = quoteStart && quoteLevel > 0
        };
        if (quoteLevel > 0)
            quoteStart = false;
        if (leaf.Inline?.FirstChild is TaskList task)
            paragraph.TaskItemProperties = new MdTaskItemProperties { IsChecked = task.Checked };
        else if (listLevel >= 0)
            paragraph.ListFormat = new MdListFormat { ListLevel = listLevel, IsNumbered = numbered };
        AddInlines(leaf.Inline, new MdTextFormat(), paragraph.Inlines);
        Blocks.Add(paragraph);
    }

    private static MdTable ToTable(Table table)
    {
        var result = new MdTable();
        foreach (TableColumnDefinition column in table.ColumnDefinitions)
        {
            result.ColumnAlignments.Add(column.Alignment switch
            {
                TableColumnAlign.Center => MdColumnAlignment.Center,
                TableColumnAlign.Right => MdColumnAlignment.Right,
                _ => MdColumnAlignment.Left
            });
        }
        foreach (TableRow row in table.OfType<TableRow>())
        {
            var resultRow = new MdTableRow();
            foreach (TableCell cell in row.OfType<TableCell>())
            {
                var resultCell = new MdTableCell();
                foreach (LeafBlock leaf in cell.OfType<LeafBlock>())
                    AddInlines(leaf.Inline, new MdTextFormat(), resultCell.Items);
                resultRow.Cells.Add(resultCell);
            }
            result.Rows.Add(resultRow);
        }
        return result;
    }

    private static void AddInlines(ContainerInline? container, MdTextFormat format, List<IMdInline> items)
    {
        if (container == null)
            return;
        foreach (Inline inline in container)
        {
            switch (inline)
            {
                case LiteralInline literal:
                    items.Add(new MdTextRange { Text = literal.Content.ToString(), TextFormat = format });
                    break;
                case CodeInline code:
                    items.Add(new MdTextRange { Text = code.Content, TextFormat = format with { CodeSpan = true } });
                    break;
                case HtmlEntityInline entity:
                    items.Add(new MdTextRange { Text = entity.Transcoded.ToString(), TextFormat = format });
                    break;
                case HtmlInline html:
                    // Raw tags stay text; the viewer turns <br> into a line break.
                    items.Add(new MdTextRange { Text = html.Tag, TextFormat = format });
                    break;
                case LineBreakInline lineBreak:
                    items.Add(new MdTextRange { Text = lineBreak.IsHard ? Environment.NewLine : " ", TextFormat = format });
                    break;
                case AutolinkInline autolink:
                    items.Add(new MdHyperlink { DisplayText = autolink.Url, Url = autolink.IsEmail ? "mailto:" + autolink.Url : autolink.Url });
                    break;
                case LinkInline { IsImage: true } image:
                    items.Add(new MdPicture { AltText = PlainText(image), ImageBytes = LoadImage(image.Url) });
                    break;
                case LinkInline link:
                    items.Add(new MdHyperlink { DisplayText = PlainText(link), Url = link.Url ?? string.Empty });
                    break;
                case EmphasisInline emphasis:
                    AddInlines(emphasis, Emphasize(format, emphasis), items);
                    break;
                case TaskList:
                    break; // shown as the paragraph's check box
                case ContainerInline other:
                    AddInlines(other, format, items);
                    break;
            }
        }
    }

    private static MdTextFormat Emphasize(MdTextFormat format, EmphasisInline emphasis) =>
        (emphasis.DelimiterChar, emphasis.DelimiterCount) switch
        {
            ('~', 2) => format with { StrikeThrough = true },
            ('~', _) => format with { SubSuperScriptType = MdSubSuperScript.Subscript },
            ('^', _) => format with { SubSuperScriptType = MdSubSuperScript.Superscript },
            ('*' or '_', 1) => format with { Italic = true },
            ('*' or '_', _) => format with { Bold = true },
            _ => format // inserted (++) and marked (==) text have no format here
        };

    private static string PlainText(ContainerInline container) =>
        string.Concat(container.Descendants<Inline>().Select(inline => inline switch
        {
            LiteralInline literal => literal.Content.ToString(),
            CodeInline code => code.Content,
            _ => string.Empty
        }));

    // An http(s) address is downloaded, anything else is read as a file path; null when neither works
    // or when WPF cannot decode the bytes (an SVG, an HTML error page).
    private static byte[]? LoadImage(string? url)
    {
        if (string.IsNullOrEmpty(url))
            return null;
        try
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri? uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return Decodable(Http.GetByteArrayAsync(uri).GetAwaiter().GetResult());
            return File.Exists(url) ? Decodable(File.ReadAllBytes(url)) : null;
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or IOException or UnauthorizedAccessException
            or NotSupportedException or FileFormatException or ArgumentException)
        {
            return null;
        }
    }

    // Throws when WPF has no decoder for the bytes or they are not a valid image.
    private static byte[] Decodable(byte[] bytes)
    {
        BitmapDecoder.Create(new MemoryStream(bytes), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        return bytes;
    }
}
