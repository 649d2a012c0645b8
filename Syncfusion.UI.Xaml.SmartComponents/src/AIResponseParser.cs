/*
 * Turns the model's reply text into AIActionModels and highlight rules for SfSmartDataGrid.
 * ParseAction reads the root object, recursing into a "steps" array; the other entry points parse
 * the text again, flatten it to the steps or the root alone, and keep one action type. Each value
 * is copied to a string, number or bool before the JsonDocument is disposed, so no result refers
 * to it. Missing keys, JSON nulls and unknown enum names give null or a default; only malformed
 * JSON throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Syncfusion.Data;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    /// <summary>
    /// Reads the JSON reply whose keys SfSmartDataGridAIService's prompt fixes. Key names are
    /// matched without regard to case; enum values by name, also without regard to case.
    /// </summary>
    internal static class AIResponseParser
    {
        /// <summary>The reply as one action; null when it is not a JSON object.</summary>
        internal static AIActionModels ParseAction(string json)
        {
            // Malformed text throws JsonException here; a root array or scalar parses but yields
            // null.
            using var document = JsonDocument.Parse(json);
            return document.RootElement.ValueKind == JsonValueKind.Object ? ReadAction(document.RootElement) : null;
        }

        /// <summary>The filter rules of the reply, in order: its own or those of its steps.</summary>
        internal static List<AIActionModels> ParseFilterPredicates(string json)
            => Actions(json).Where(a => a.ActionType == AIActionType.FILTER && a.FilterPredicate != null).ToList();

        /// <summary>
        /// Each call parses the text anew, so the rules returned are fresh objects.
        /// </summary>
        internal static List<HighlightBackgroundFilterPredicate> ParseHighlightPredicates(string json)
            => Highlights(json, AIActionType.HIGHLIGHTCELL).ToList();

        /// <summary>Row rules; a step's "operator" (AND/OR) sets how its rule joins the previous one.</summary>
        internal static List<HighlightBackgroundFilterPredicate> ParseRowHighlightPredicates(string json)
            => Highlights(json, AIActionType.HIGHLIGHTROW).ToList();

        private static IEnumerable<HighlightBackgroundFilterPredicate> Highlights(string json, AIActionType type)
        {
            // Lazy: nothing is parsed until the caller enumerates, which the ToList of each entry
            // point does at once.
            foreach (var action in Actions(json).Where(a => a.ActionType == type && a.HighlightFilterPredicate != null))
            {
                // Any operator other than OR, in any case, gives AndAlso; with no operator the
                // predicate keeps its own PredicateType, which is AndAlso by default.
                if (type == AIActionType.HIGHLIGHTROW && !string.IsNullOrEmpty(action.Operator))
                    action.HighlightFilterPredicate.PredicateType = action.Operator.Equals("OR", StringComparison.OrdinalIgnoreCase) ? PredicateType.OrElse : PredicateType.AndAlso;
                yield return new HighlightBackgroundFilterPredicate { ColumnName = action.ColumnName, HighlightColor = action.HighlightColor, HighlightFilterPredicate = action.HighlightFilterPredicate };
            }
        }

        /// <summary>The reply's steps when it has any, else the reply itself.</summary>
        private static List<AIActionModels> Actions(string json)
        {
            var action = ParseAction(json);
            if (action == null) return new List<AIActionModels>();
            // When steps exist, the root's own fields are not acted on; steps nested below the
            // first level are read but not flattened.
            return action.Steps.Count > 0 ? action.Steps : new List<AIActionModels> { action };
        }

        private static AIActionModels ReadAction(JsonElement element)
        {
            // Steps name their kind by "type" and the root by "action"; a step with both keys uses
            // "action".
            var action = new AIActionModels
            {
                Action = Text(element, "action") ?? Text(element, "type"),
                ColumnName = Text(element, "columnName"),
                Direction = Text(element, "direction"),
                GroupBy = Text(element, "groupBy"),
                Operation = Text(element, "operation"),
                Operator = Text(element, "operator"),
                Message = Text(element, "message"),
                HighlightColor = Text(element, "HighlightColor") ?? Text(element, "color"),
                FilterPredicate = ReadPredicate(Property(element, "FilterPredicate")),
                // The prompt's styling fields (filterCondition, filterValue) stand in for a missing HighlightFilterPredicate.
                HighlightFilterPredicate = ReadPredicate(Property(element, "HighlightFilterPredicate"))
                    ?? (Property(element, "filterCondition") is null ? null : new FilterPredicate
                    {
                        FilterType = Enum<FilterType>(element, "filterCondition", FilterType.Equals),
                        FilterValue = Value(Property(element, "filterValue")),
                        PredicateType = PredicateType.AndAlso,
                    }),
            };
            // Non-object entries are skipped; each object is read by this same method, so steps
            // may hold their own steps.
            if (Property(element, "steps") is { ValueKind: JsonValueKind.Array } steps)
                action.Steps.AddRange(steps.EnumerateArray().Where(s => s.ValueKind == JsonValueKind.Object).Select(ReadAction));
            return action;
        }

        private static FilterPredicate ReadPredicate(JsonElement? element)
        {
            // Anything but an object, including a missing key or a JSON null, gives no predicate.
            if (element is not { ValueKind: JsonValueKind.Object } rule) return null;
            return new FilterPredicate
            {
                FilterType = Enum<FilterType>(rule, "FilterType", FilterType.Equals),
                FilterValue = Value(Property(rule, "FilterValue")),
                PredicateType = Enum<PredicateType>(rule, "PredicateType", PredicateType.AndAlso),
                FilterBehavior = Enum<FilterBehavior>(rule, "FilterBehavior", FilterBehavior.StringTyped),
                IsCaseSensitive = Property(rule, "IsCaseSensitive") is { ValueKind: JsonValueKind.True },
                FilterMode = Enum<ColumnFilter>(rule, "FilterMode", ColumnFilter.Value),
            };
        }

        /// <summary>
        /// Numbers become long when whole and in range, else decimal, else double, so 42 gives 42L
        /// and 2.5 gives 2.5m; arrays and objects come back as raw JSON text.
        /// </summary>
        private static object Value(JsonElement? element) => element switch
        {
            null => null,
            { ValueKind: JsonValueKind.String } e => e.GetString(),
            { ValueKind: JsonValueKind.Number } e => e.TryGetInt64(out var whole) ? whole : e.TryGetDecimal(out var number) ? number : e.GetDouble(),
            { ValueKind: JsonValueKind.True } => true,
            { ValueKind: JsonValueKind.False } => false,
            { ValueKind: JsonValueKind.Null } => null,
            { } e => e.GetRawText(),
        };

        /// <summary>
        /// TryParse also accepts numeric text, so IsDefined is needed: "99" parses but falls back
        /// unless a member has that value. A missing key gives null text, which fails TryParse and
        /// falls back too.
        /// </summary>
        private static T Enum<T>(JsonElement element, string name, T fallback) where T : struct, System.Enum
            => System.Enum.TryParse(Text(element, name), true, out T value) && System.Enum.IsDefined(value) ? value : fallback;

        /// <summary>
        /// Non-string values come back as raw JSON, so the number 5 reads as "5"; a missing key or
        /// JSON null gives null.
        /// </summary>
        private static string Text(JsonElement element, string name)
            => Property(element, name) is { } value ? (value.ValueKind == JsonValueKind.String ? value.GetString() : value.ValueKind == JsonValueKind.Null ? null : value.GetRawText()) : null;

        /// <summary>
        /// JsonElement.TryGetProperty matches case-sensitively, hence the scan; the first matching
        /// key wins if a name repeats. The element must be an object, as EnumerateObject throws
        /// otherwise.
        /// </summary>
        private static JsonElement? Property(JsonElement element, string name)
        {
            foreach (var property in element.EnumerateObject())
                if (property.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return property.Value;
            return null;
        }
    }
}
