using Microsoft.Extensions.AI;
using Syncfusion.Data;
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

    [Theory]
    [InlineData(10, "9", FilterType.GreaterThan, true)]          // converted to the cell's type: numbers, not text
    [InlineData("Germany", "germany", FilterType.Equals, true)]  // text ignores case unless asked
    [InlineData("Germany", "man", FilterType.Contains, true)]
    [InlineData(null, "x", FilterType.NotEquals, true)]          // a null side allows only (Not)Equals
    [InlineData(null, "x", FilterType.LessThan, false)]
    [InlineData(5, "abc", FilterType.GreaterThan, false)]        // unconvertible value: only Equals may pass
    public void Rule_comparison_follows_the_cell_type(object? cell, object rule, FilterType op, bool expected)
        => Assert.Equal(expected, FallbackCompare.CompareObjects(cell!, rule, op, false, System.Globalization.CultureInfo.InvariantCulture));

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
