using System.Data;
using System.Linq.Expressions;
using Microsoft.Extensions.AI;
using Syncfusion.Data;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.SmartComponents;

namespace EvvaTix.Erp.Jalraria.Tests.SmartComponents;

public class SmartComponentsTests
{
    private const string Reply = """
        { "action": "multi", "steps": [
          { "type": "filter", "columnName": "Country", "FilterPredicate": { "FilterType": "Equals", "FilterValue": "Germany", "PredicateType": "OrElse", "FilterBehavior": "StringTyped" } },
          { "type": "filter", "columnName": "Total", "FilterPredicate": { "FilterType": "GreaterThan", "FilterValue": 9, "FilterBehavior": "StronglyTyped" } },
          { "type": "sort", "columnName": "Total", "direction": "Descending" },
          { "type": "highlightRow", "columnName": "Country", "color": "LightPink", "HighlightFilterPredicate": { "FilterType": "Contains", "FilterValue": "an" } },
          { "type": "highlightRow", "columnName": "Country", "operator": "OR", "HighlightFilterPredicate": { "FilterType": "NotEquals", "FilterValue": null } },
          { "type": "exporttopdf" }
        ]}
        """;

    [Fact]
    public void Reply_steps_are_read_into_actions_and_rules()
    {
        var steps = AIResponseParser.ParseAction(Reply)!.Steps;
        Assert.Equal(new[] { AIActionType.FILTER, AIActionType.FILTER, AIActionType.SORT, AIActionType.HIGHLIGHTROW, AIActionType.HIGHLIGHTROW, AIActionType.ExportToPDF },
            steps.Select(s => s.ActionType));

        var filters = AIResponseParser.ParseFilterPredicates(Reply);
        Assert.Equal(new[] { "Country", "Total" }, filters.Select(f => f.ColumnName));
        Assert.Equal(PredicateType.OrElse, filters[0].FilterPredicate.PredicateType);
        Assert.Equal(9L, filters[1].FilterPredicate.FilterValue);
        Assert.Equal(FilterBehavior.StronglyTyped, filters[1].FilterPredicate.FilterBehavior);

        var rows = AIResponseParser.ParseRowHighlightPredicates(Reply);
        Assert.Equal("LightPink", rows[0].HighlightColor);
        Assert.Equal(PredicateType.OrElse, rows[1].HighlightFilterPredicate.PredicateType);
        Assert.Empty(AIResponseParser.ParseHighlightPredicates(Reply));
    }

    [Fact]
    public void Parsed_rules_filter_data_rows_by_the_cell_type()
    {
        var table = new DataTable();
        table.Columns.Add("Country", typeof(string));
        table.Columns.Add("Total", typeof(decimal));
        table.Rows.Add("Germany", 10m);
        table.Rows.Add("germany", 8.5m);
        table.Rows.Add(DBNull.Value, 100m);

        bool Passes(FilterPredicate rule, string column, DataRowView row)
        {
            var record = Expression.Parameter(typeof(DataRowView), "x");
            var body = Array.Empty<DataRowView>().AsQueryable().Predicate(record, column, rule.FilterValue, rule.FilterType,
                rule.FilterBehavior, rule.IsCaseSensitive, typeof(DataRowView));
            return Expression.Lambda<Func<DataRowView, bool>>(body, record).Compile()(row);
        }

        var filters = AIResponseParser.ParseFilterPredicates(Reply);
        var rows = table.DefaultView.Cast<DataRowView>().ToList();
        // Strongly typed: 10 > 9 as numbers (as text "10" < "9").
        Assert.Equal(new[] { true, false, true }, rows.Select(r => Passes(filters[1].FilterPredicate, "Total", r)));
        Assert.Equal(new[] { true, true, false }, rows.Select(r => Passes(filters[0].FilterPredicate, "Country", r)));
        var notNull = AIResponseParser.ParseRowHighlightPredicates(Reply)[1].HighlightFilterPredicate;
        Assert.Equal(new[] { true, true, false }, rows.Select(r => Passes(notNull, "Country", r)));
    }

    private sealed class FixedReply(string reply) : IChatInferenceService
    {
        public Task<string> GenerateResponseAsync(List<ChatMessage> chatMessages) => Task.FromResult(reply);
    }

    [Theory]
    [InlineData("OK:[ this weekend!]END_INSERTION", " this weekend!")]
    [InlineData("<think>no idea</think>NO_PREDICTION END_INSERTION", "")]
    public async Task Editor_suggestion_is_the_prediction_without_markers(string reply, string expected)
    {
        var suggestion = await new SmartTextEditorInference().GetInsertionSuggestionAsync(new FixedReply(reply), "Casual friend", new List<string>(), "Can't wait to see you");
        Assert.Equal(expected, suggestion);
    }

    [Fact]
    public void Without_AI_a_user_phrase_completes_the_current_sentence()
    {
        const string text = "Hi. tha";
        var candidate = SmartTextEditorHelper.BuildUserPhraseSuggestion(text, SmartTextEditorHelper.ExtractCompletionSeed(text), new List<string> { "Thanks for your help" });
        Assert.Equal("nks for your help", SmartTextEditorHelper.GetSuffixIfStartsWith(text, candidate!));
    }
}
