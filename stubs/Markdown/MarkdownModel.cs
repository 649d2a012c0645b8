// Stand-in for the vendor's Syncfusion.Office.Markdown document model, which is not available
// here: the blocks and inlines that the markdown viewer (SfMarkdownViewer) walks, filled by
// MarkdownDocument from Markdig's parse.
namespace Syncfusion.Office.Markdown;

public class MdImportSettings
{
}

public interface IMdBlock
{
}

public interface IMdInline
{
}

public enum MdParagraphStyle { Normal, Heading1, Heading2, Heading3, Heading4, Heading5, Heading6 }

public enum MdSubSuperScript { None, Superscript, Subscript }

public enum MdColumnAlignment { Left, Center, Right }

/// <summary>
/// A paragraph, heading, list item or task item. Quotes and lists are flattened: each paragraph
/// carries its list level and quote level.
/// </summary>
public class MdParagraph : IMdBlock
{
    public MdParagraphStyle StyleName { get; set; }
    public List<IMdInline> Inlines { get; } = new();

    /// <summary>Set on list items (null elsewhere and on task items).</summary>
    public MdListFormat? ListFormat { get; set; }

    /// <summary>Set on task items ("- [ ]" / "- [x]").</summary>
    public MdTaskItemProperties? TaskItemProperties { get; set; }

    public bool HasBlockquote { get; set; }

    /// <summary>Quote nesting depth, 0 outside quotes.</summary>
    public int BlockQuoteLevel { get; set; }

    /// <summary>True on the first paragraph of a quote that starts apart from the one before it.</summary>
    public bool BlockQuoteHasLeadingSpace { get; set; }
}

public class MdListFormat
{
    /// <summary>Zero-based nesting level.</summary>
    public int ListLevel { get; set; }
    public bool IsNumbered { get; set; }
}

public class MdTaskItemProperties
{
    public bool IsChecked { get; set; }
}

public class MdCodeBlock : IMdBlock
{
    public List<string> Lines { get; } = new();

    /// <summary>The fence's info string ("mermaid", "csharp", ...); the viewer reads it by reflection.</summary>
    internal string? Language { get; set; }
}

public class MdThematicBreak : IMdBlock
{
}

public class MdTable : IMdBlock
{
    public List<MdColumnAlignment> ColumnAlignments { get; } = new();

    /// <summary>The header row first.</summary>
    public List<MdTableRow> Rows { get; } = new();
}

public class MdTableRow
{
    public List<MdTableCell> Cells { get; } = new();
}

public class MdTableCell
{
    public List<IMdInline> Items { get; } = new();
}

public class MdTextRange : IMdInline
{
    public string Text { get; set; } = string.Empty;
    public MdTextFormat TextFormat { get; set; } = new();
}

public record MdTextFormat
{
    public bool Bold { get; init; }
    public bool Italic { get; init; }
    public bool StrikeThrough { get; init; }
    public bool CodeSpan { get; init; }
    public MdSubSuperScript SubSuperScriptType { get; init; }
}

public class MdHyperlink : IMdInline
{
    public string DisplayText { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
}

public class MdPicture : IMdInline
{
    public string AltText { get; set; } = string.Empty;

    /// <summary>The image file's bytes; null when the image could not be read.</summary>
    public byte[]? ImageBytes { get; set; }
}
