/*
 * Covers the smart-component helpers: AIResponseParser turning a JSON reply into actions and
 * filter and highlight rules, the compiled-predicate cache keyed by rule, FallbackCompare's value
 * comparison, and the text editor's suggestions with and without AI. Replies come from constant
 * strings or from FixedReply, so no model is ever called.
 */
using Microsoft.Extensions.AI;
using Syncfusion.Data;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.SmartComponents;

namespace EvvaTix.Erp.Jalraria.Tests.SmartComponents;

public class SmartComponentsTests
{
    /// <summary>
    /// One multi-step reply with two filters, a sort, two row highlights and a PDF export. Its keys
    /// mix camel and Pascal casing, and its filter values mix text, a number and null.
    /// </summary>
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
        // Action types keep the order of the steps in the reply, and "exporttopdf" is read as
        // ExportToPDF.
        var steps = AIResponseParser.ParseAction(Reply)!.Steps;
        Assert.Equal(new[] { AIActionType.FILTER, AIActionType.FILTER, AIActionType.SORT, AIActionType.HIGHLIGHTROW, AIActionType.HIGHLIGHTROW, AIActionType.ExportToPDF },
            steps.Select(s => s.ActionType));

        var filters = AIResponseParser.ParseFilterPredicates(Reply);
        Assert.Equal(new[] { "Country", "Total" }, filters.Select(f => f.ColumnName));
        // The Country filter takes its PredicateType from the JSON. The Total filter's integer 9
        // is read as a long, and its behavior as StronglyTyped.
        Assert.Equal(PredicateType.OrElse, filters[0].FilterPredicate.PredicateType);
        Assert.Equal(9L, filters[1].FilterPredicate.FilterValue);
        Assert.Equal(FilterBehavior.StronglyTyped, filters[1].FilterPredicate.FilterBehavior);

        var rows = AIResponseParser.ParseRowHighlightPredicates(Reply);
        Assert.Equal("LightPink", rows[0].HighlightColor);
        // The second highlight gives operator "OR" instead of a PredicateType and still reads as
        // OrElse.
        Assert.Equal(PredicateType.OrElse, rows[1].HighlightFilterPredicate.PredicateType);
        // This reply holds only row highlights, so it yields no cell highlight rules.
        Assert.Empty(AIResponseParser.ParseHighlightPredicates(Reply));
    }

    [Fact]
    public void Highlight_step_in_the_prompts_styling_fields_gives_a_rule()
    {
        // The flat fields filterCondition and filterValue are enough to make a cell rule, and 100
        // is read as a long.
        var cell = Assert.Single(AIResponseParser.ParseHighlightPredicates(
            """{ "action": "highlightCell", "columnName": "Total", "filterCondition": "GreaterThan", "filterValue": 100 }"""));
        Assert.Equal(FilterType.GreaterThan, cell.HighlightFilterPredicate.FilterType);
        Assert.Equal(100L, cell.HighlightFilterPredicate.FilterValue);
    }

    private sealed record Line(decimal Total);

    [Fact]
    public void Rules_differing_only_in_typing_get_their_own_compiled_check()
    {
        // As the highlight converters do: the compiled check is taken from the cache by the rules' key.
        bool Matches(FilterBehavior behavior)
        {
            // Both calls use the same value, operator and column and differ only in
            // FilterBehavior. MakeKey has to separate them, otherwise GetOrAdd would hand the
            // second call the first call's compiled check.
            var rule = new FilterPredicate { FilterType = FilterType.Equals, FilterValue = "999.50", FilterBehavior = behavior };
            var x = System.Linq.Expressions.Expression.Parameter(typeof(Line), "x");
            var check = PredicateCache.GetOrAdd(PredicateCache.MakeKey(typeof(Line), "Total", [rule]), () => System.Linq.Expressions.Expression.Lambda(
                Array.Empty<Line>().AsQueryable().Predicate(x, "Total", rule.FilterValue, rule.FilterType, rule.FilterBehavior, false, typeof(Line)), x).Compile());
            // With strong typing, "999.50" compared against the decimal 999.5 matches. With string
            // typing it does not match.
            return (bool)check.DynamicInvoke(new Line(999.5m))!;
        }
        Assert.True(Matches(FilterBehavior.StronglyTyped));
        Assert.False(Matches(FilterBehavior.StringTyped));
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

    /// <summary>
    /// Returns the given reply whatever the prompt, so only the inference service's reply handling
    /// is exercised.
    /// </summary>
    private sealed class FixedReply(string reply) : IChatInferenceService
    {
        public Task<string> GenerateResponseAsync(List<ChatMessage> chatMessages) => Task.FromResult(reply);
    }

    /// <summary>
    /// The suggestion is the text between "OK:[" and "]END_INSERTION", with its leading space kept.
    /// A think block followed by NO_PREDICTION gives an empty string.
    /// </summary>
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
        // The seed comes from the sentence after "Hi. ". The stored phrase matches it despite the
        // different capital letter, and only the part after the typed "tha" is returned.
        const string text = "Hi. tha";
        var candidate = SmartTextEditorHelper.BuildUserPhraseSuggestion(text, SmartTextEditorHelper.ExtractCompletionSeed(text), new List<string> { "Thanks for your help" });
        Assert.Equal("nks for your help", SmartTextEditorHelper.GetSuffixIfStartsWith(text, candidate!));
    }
}
