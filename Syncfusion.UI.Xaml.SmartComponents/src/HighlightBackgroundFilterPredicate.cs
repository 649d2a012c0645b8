using Syncfusion.Data;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    /// <summary>A highlight rule of the reply: the column, its color and the rule a record must pass.</summary>
    internal class HighlightBackgroundFilterPredicate
    {
        public string ColumnName { get; set; }
        public string HighlightColor { get; set; }
        public FilterPredicate HighlightFilterPredicate { get; set; }
    }
}
