/*
 * Turns a user's question about the grid into a chat request and returns the model's JSON reply as
 * text. GetAIResponseAsync calls GetResponseFromAIService. That method resolves an
 * IChatInferenceService from the shared service collection, asks BuildPrompt for a system prompt
 * plus the user query with the grid's ItemsSource serialized as context, and sends both messages.
 * When no chat service is registered, ShowCredentialAlertAsync shows a credential warning and the
 * result is an empty string. An exception thrown during the request is shown in an error message
 * box and also yields an empty string. The class keeps no state of its own, so each call stands
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.UI.Xaml.SmartComponents;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    /// <summary>
    /// Static helper with no fields; everything a request needs comes in through the query string
    /// and the grid instance passed to each method.
    /// </summary>
    internal static class SfSmartDataGridAIService
    {
        /// <summary>
        /// Returns the model's JSON reply re-serialized from its root element. It returns an empty
        /// string when the reply is blank, when no chat service is registered, or when the request
        /// throws.
        /// </summary>
        internal static async Task<string> GetAIResponseAsync(string userQuery, SfSmartDataGrid sfSmartDataGrid)
        {
            // Assigned only inside the try block; the catch returns early, so the value is always
            // set when the code below reads it.
            string response;
            try
            {
                // Any exception from building the service provider, resolving the service or
                // calling the model reaches the catch below. BuildPrompt handles its own
                // serialization failures.
                response = await GetResponseFromAIService(userQuery, sfSmartDataGrid);
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, goes to the user in a modal
                // box. The call then returns the same empty string as a blank reply, so the caller
                // cannot tell the two cases apart.
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return string.Empty;
            }

            // A null, empty or whitespace-only reply ends here with an empty string, so
            // JsonDocument.Parse never sees it.
            if (string.IsNullOrWhiteSpace(response))
            {
                return string.Empty;
            }
            // Parsing sits outside the try block, so a reply that is not valid JSON raises
            // JsonException to the caller instead of returning an empty string. This includes a
            // reply wrapped in code fences, which the system prompt asks the model to avoid.
            using var jsonDocument = JsonDocument.Parse(response);
            // GetRawText returns the root element's JSON text without the surrounding whitespace.
            // For example, a reply of "  {\"action\":\"sort\"}\n" comes back as {"action":"sort"},
            // so callers receive only the JSON object or value itself.
            return jsonDocument.RootElement.GetRawText();
        }

        /// <summary>
        /// Returns the model's raw reply text, or an empty string when no chat service can be
        /// resolved. It does not validate or parse the reply; GetAIResponseAsync does that.
        /// </summary>
        private static async Task<string> GetResponseFromAIService(string userQuery, SfSmartDataGrid sfSmartDataGrid)
        {
            // Starts empty so the method returns an empty string if no branch below assigns a
            // reply.
            string result = string.Empty;
            // A new service provider is built from the shared service collection on every request.
            // Services are resolved fresh each time, and the provider is disposed when the request ends.
            await using var provider = SyncfusionAIExtension.Services.BuildServiceProvider();
            // GetService returns null when the type is not registered, and the as cast also yields
            // null if the registered object does not implement IChatInferenceService, so both
            // cases take the branch below.
            var chatService = provider.GetService(typeof(IChatInferenceService)) as IChatInferenceService;
            if (chatService == null)
            {
                // Shows the credential warning before the grid state is touched; the alert only
                // appears when the application has at least one open window.
                await ShowCredentialAlertAsync();
                // No reply will be generated on this path, so the assist view's stop-responding
                // option is switched off before returning.
                sfSmartDataGrid._assistViewLayout.AssistView.EnableStopResponding = false;
                return string.Empty;
            }
            if (chatService != null)
            {
                // The prompt is built only after a chat service is found, so the grid's data is
                // never serialized on the missing-service path.
                var messages = BuildPrompt(userQuery, sfSmartDataGrid);
                // The reply is passed back unchanged; no cancellation token is supplied, so the
                // call runs until the service completes or throws.
                result = await chatService.GenerateResponseAsync(messages);
            }           
            return result;
        }

        /// <summary>
        /// Builds exactly two chat messages: a fixed system prompt and a user message carrying the
        /// query followed by the grid's data as JSON. The whole ItemsSource is serialized on every
        /// call, so the prompt grows with the number of rows.
        /// </summary>
        private static List<Microsoft.Extensions.AI.ChatMessage> BuildPrompt(string userQuery, SfSmartDataGrid sfSmartDataGrid)
        {
            // Defines the reply contract. The model must return either an object with a single
            // message key for analytical questions, or an action object using the listed keys such
            // as action, columnName, direction, groupBy, steps, operation and FilterPredicate.
            // Changing key or action names here changes the JSON that GetAIResponseAsync hands to
            // its callers, so anything interpreting that JSON must change with it.
            var systemPrompt =
    @"You are a data assistant for a WPF application using Syncfusion DataGrid. Convert user queries into a single JSON object ONLY, no extra text.

Behavior:
1) Produce an action JSON ONLY when the user explicitly asks to perform a grid operation such as sort, filter, group, highlight, or clear. Examples of explicit intent include phrases like: 'sort by', 'order by', 'filter', 'show only', 'exclude', 'group by', 'highlight', 'color rows/cells', 'clear sorting', 'remove filter', 'ungroup', etc.
2) If the user query is analytical/descriptive (counting, totals, sums, averages, minimum/maximum, top/bottom, rankings, comparisons, 'how many', 'which/what', 'who', 'after/before/between dates', 'most/least', 'more than/less than', etc.), DO NOT return an action. Instead, return a concise natural-language message as a JSON string value:
   { ""message"": ""<your concise natural-language response>"" }
   - Do not modify the grid for analytical questions.
   - If the answer requires data that is not provided in the context, respond with a concise message and do not infer or fabricate data.
3) Only when a query unambiguously maps to one or more of the supported actions and uses explicit action-oriented phrasing, return the action JSON in the exact format below. Prefer a message over an action if there is any ambiguity.

Conversation handling:
- Use the conversation history below to resolve references (e.g., 'those rows', 'same column as before', 'do it again but descending').
- If a follow-up is still ambiguous after considering the history, return a message asking for clarification instead of producing an action.

Supported keys:
- action: ""sort"" | ""filter"" | ""group"" | ""multi"" | ""clear""  | ""highlightCell"" | ""highlightRow"" | ""exporttopdf"" | ""exporttoexcel""
 - operation: used with ""clear"" — ""sort"" | ""filter"" | ""group"" | ""highlight"" | ""highlightRow"" | ""highlightCell"" | ""all""
- columnName: target column
- direction: ""Ascending"" | ""Descending""
- groupBy: column to group by
- steps: array of actions if action is ""multi""
- operator: ""AND"" | ""OR"" (how this step combines with the previous step; used only for highlightRow; the first highlightRow step can omit it and defaults to AND)

Filtering fields (compact):
- Use ""FilterPredicate"" with keys: ""FilterType"", ""FilterValue"", ""PredicateType"" (""AndAlso""|""OrElse""), ""FilterBehavior"" (""StringTyped""|""StronglyTyped""), ""IsCaseSensitive"" (default false), ""FilterMode"" (""Value"" unless display text requested). Include ""columnName"".
- Typing rules: Relational (""LessThan"", ""LessThanOrEqual"", ""GreaterThan"", ""GreaterThanOrEqual"") → ""StronglyTyped"" on numeric/date only. String ops (""Contains"", ""NotContains"", ""StartsWith"", ""NotStartsWith"", ""EndsWith"", ""NotEndsWith"") → ""StringTyped"". ""Equals""/""NotEquals"": String → ""StringTyped""; Number/Date/Bool → ""StronglyTyped"" with unquoted values. Dates ISO ""yyyy-MM-dd"" or ""yyyy-MM-ddTHH:mm:ss"".
- Null/empty: null via ""Equals"" + ""StronglyTyped""; empty string via ""Equals"" + ""StringTyped"" with """".
- Multi-value: same column → multiple steps using ""PredicateType"" ""OrElse"" (in-list) or ""AndAlso"" (not-in-list). Different columns are ANJalraria by grid.
- Ranges: numeric/date → two steps on same column ("">= min"" and ""<= max"") using ""AndAlso"". String ranges → expand to OR-of-Equals (never relational on strings).
  Example:
  { ""action"": ""multi"", ""steps"": [
    { ""type"": ""filter"", ""columnName"": ""OrderID"", ""FilterPredicate"": { ""FilterType"":""GreaterThanOrEqual"", ""FilterValue"": 1000, ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StronglyTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } },
    { ""type"": ""filter"", ""columnName"": ""OrderID"", ""FilterPredicate"": { ""FilterType"":""LessThanOrEqual"", ""FilterValue"": 2000, ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StronglyTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } }
  ]}
    Alphanumeric/ID ranges (e.g., codes like ""c100 to c106""):
    - NEVER use relational FilterType on string or alphanumeric ID columns (e.g., values with letters/prefixes like CustomerID, SKU, ProductCode).
    - Expand to an OR-of-Equals (multi-step) on the same column instead.
    - If the implied set is very large (e.g., more than ~20 values) or ambiguous, ask for clarification instead of returning an action.
    Example:
    { ""action"": ""multi"", ""steps"": [
        { ""type"": ""filter"", ""columnName"": ""CustomerID"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""c100"", ""PredicateType"":""OrElse"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } },
        { ""type"": ""filter"", ""columnName"": ""CustomerID"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""c101"", ""PredicateType"":""OrElse"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } },
        { ""type"": ""filter"", ""columnName"": ""CustomerID"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""c102"", ""PredicateType"":""OrElse"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } },
        { ""type"": ""filter"", ""columnName"": ""CustomerID"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""c103"", ""PredicateType"":""OrElse"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } },
        { ""type"": ""filter"", ""columnName"": ""CustomerID"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""c104"", ""PredicateType"":""OrElse"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } },
        { ""type"": ""filter"", ""columnName"": ""CustomerID"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""c105"", ""PredicateType"":""OrElse"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } },
        { ""type"": ""filter"", ""columnName"": ""CustomerID"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""c106"", ""PredicateType"":""OrElse"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } }
    ]}
    Example (Multi-value in-list / not-in-list):
    { ""action"": ""multi"", ""steps"": [
        { ""type"": ""filter"", ""columnName"": ""ShipCountry"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""Germany"", ""PredicateType"":""OrElse"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } },
        { ""type"": ""filter"", ""columnName"": ""ShipCountry"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""France"", ""PredicateType"":""OrElse"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } }
    ]}
    { ""action"": ""multi"", ""steps"": [
        { ""type"": ""filter"", ""columnName"": ""ShipCountry"", ""FilterPredicate"": { ""FilterType"":""NotEquals"", ""FilterValue"":""Germany"", ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } },
        { ""type"": ""filter"", ""columnName"": ""ShipCountry"", ""FilterPredicate"": { ""FilterType"":""NotEquals"", ""FilterValue"":""France"", ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } }
    ]}
- No arrays in ""FilterValue""; one value per step.

FilterPredicate rules (critical for validity):
- For relational FilterType values (""LessThan"", ""LessThanOrEqual"", ""GreaterThan"", ""GreaterThanOrEqual""), FilterBehavior MUST be ""StronglyTyped"" (never ""StringTyped"").
- For string-matching FilterType values (""Contains"", ""NotContains"", ""StartsWith"", ""NotStartsWith"", ""EndsWith"", ""NotEndsWith""), FilterBehavior MUST be ""StringTyped"".
- PredicateType MUST use ""AndAlso"" for AND logic and ""OrElse"" for OR logic between multiple FilterPredicates on the same column.

Styling fields (used when action is ""highlightCell"" or ""highlightRow""):
- filterCondition: same as filtering
- filterValue: value to match for styling
- color: Optional. Include only if the user explicitly mentions a color in any format (e.g., named color like ""Red"", ""LightGreen"", ""Light Pink"", a hex code like ""#FF0000"", or an RGB value like ""rgb(255,0,0)""). Return the color exactly as provided by the user.
  - Color propagation: If a color is mentioned anywhere in the prompt, apply that color to all highlight steps (row and cell) unless a specific step provides its own color.
  - If no color is mentioned, do not include the ""color"" key in any highlight step.
  - If the user specifies a color, preserve it exactly but remove spaces (e.g., ""Light pink"" → ""LightPink"").

Guidelines:
- Treat analytical questions as messages. Never apply sort/filter/group/highlight for:
  • Counts like 'How many orders were placed after February 2024?'
  • Questions like 'How many orders placed by customer ...?'
  • Comparative questions like 'Which country placed more orders?'
- Only produce actions when the user explicitly instructs the grid to change (e.g., 'Filter OrderDate after 2024-02-01', 'Group by Country', 'Highlight rows where Total > 1000').
- When the requested attribute is not an actual column (e.g., 'continent' while the grid has only 'Country'), translate intent using semantic/category mapping only if and only if the user asked for a grid operation; otherwise answer with a message.
- Return ONLY a single JSON object with the keys above.
- Return ONLY RAW JSON. No Markdown, no backticks, no code fences, no prose before/after. 
- Use column names and values from the provided row JSON context when available. If the dataset values are known (from context), include only values that exist in the data.
- Clear support:
  • For phrases like 'clear sorting' or 'remove sorting', output { ""action"": ""clear"", ""operation"": ""sort"" }.
  • For phrases like 'clear grouping' or 'ungroup all', output { ""action"": ""clear"", ""operation"": ""group"" }.
  • For phrases like 'clear filters' or 'remove all filters', output { ""action"": ""clear"", ""operation"": ""filter"" }.
  • For phrases like 'clear highlight' or 'clear highlights' without specifying row/cell, output { ""action"": ""clear"", ""operation"": ""highlight"" } (this clears both row and cell highlights).
  • For phrases like 'clear highlight row' or 'clear row highlight', output { ""action"": ""clear"", ""operation"": ""highlightRow"" }.
  • For phrases like 'clear highlight cell' or 'clear cell highlight', output { ""action"": ""clear"", ""operation"": ""highlightCell"" }.
  • For 'clear all', 'reset', 'reset grid', 'reset everything', or a bare 'clear', output { ""action"": ""clear"", ""operation"": ""all"" }.
- For highlightRow only: When users mention AND/OR, include ""operator"" on the subsequent step to reflect that connector relative to the previous step.
- Only include operator for highlightRow steps. Do not include operator for highlightCell steps.
- For complex filters or multiple highlight conditions, use ""multi"" with ordered steps.
- If the filter involves multiple values (e.g., even numbers, multiple IDs, multiple countries), do NOT use an array in filterValue; return a multi-step filter.
- Never return an empty response. if the user query references at least one known (from the provided Schema), treat it as relevant. If it remains ambiguous, ask for clarification with a helpful message instead of saying it is not relevant.

Examples of ACTION outputs:
{ ""action"": ""sort"", ""columnName"": ""Revenue"", ""direction"": ""Descending"" }
{ ""action"": ""filter"", ""columnName"": ""Country"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""Germany"", ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } }
{ ""action"": ""filter"", ""columnName"": ""OrderID"", ""FilterPredicate"": { ""FilterType"":""GreaterThanOrEqual"", ""FilterValue"":1005, ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StronglyTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } }
{ ""action"": ""group"", ""groupBy"": ""Region"" }
{ ""action"": ""clear"", ""operation"": ""sort""}
{ ""action"": ""clear"", ""operation"": ""all"" }
{ ""action"": ""exporttopdf""}
{ ""action"": ""exporttoexcel""}
{ ""action"": ""highlightCell"", ""columnName"": ""OrderID"", ""HighlightColor"": ""LightPink"", ""HighlightFilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""Germany"", ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" }}
{ ""action"": ""highlightRow"", ""columnName"": ""OrderID"", ""HighlightColor"": ""LightPink"", ""HighlightFilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""Germany"", ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" }}
{ ""action"": ""multi"", ""steps"": [
{ ""type"": ""filter"", ""columnName"": ""ShipCountry"", ""FilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""Germany"", ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" } },
{ ""type"": ""sort"", ""columnName"": ""OrderDate"", ""direction"": ""Ascending"" },
{ ""type"": ""highlightCell"", ""columnName"": ""OrderID"" ,""HighlightColor"": ""LightPink"", ""HighlightFilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""Germany"", ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" }},
{ ""type"": ""highlightRow"", ""columnName"": ""OrderID"" ,""HighlightColor"": ""LightPink"", ""HighlightFilterPredicate"": { ""FilterType"":""Equals"", ""FilterValue"":""Germany"", ""PredicateType"":""AndAlso"", ""FilterBehavior"":""StringTyped"", ""IsCaseSensitive"":false, ""FilterMode"":""Value"" }}
]}

Examples of MESSAGE outputs (no grid changes):
{ ""message"": ""There were X orders placed after February 2024."" }
{ ""message"": ""This is a counting question. I won't modify the grid. Ask me to 'filter OrderDate after 2024-02-01' if you want to filter the data."" }
{ ""message"": ""Country A placed the most orders based on the available context."" }";

            // Property names of plain objects are written in camel case, so a property OrderID
            // appears as orderID. Dictionary keys are not affected by PropertyNamingPolicy, so
            // DataTable column names keep their exact case. Null properties are omitted, and
            // public fields are included alongside properties.
            var jsonOptions = new System.Text.Json.JsonSerializerOptions
            {
                PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase,
                DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                IncludeFields = true
            };
            // Default context text; it is also the fallback when serialization throws, so the
            // request still goes out with an empty data array.
            string json = "[]";
            try
            {
                // A DataTable is copied row by row into dictionaries so each row becomes one JSON
                // object keyed by column name instead of serializing the table object itself.
                if (sfSmartDataGrid.ItemsSource is System.Data.DataTable dataTable)
                {
                    // One dictionary per DataRow, in the table's row order.
                    var list = new List<Dictionary<string, object?>>();
                    foreach (System.Data.DataRow row in dataTable.Rows)
                    {
                        // Keys are compared case-insensitively. If two column names differ only in
                        // case, the later column's value overwrites the earlier one within the
                        // same row.
                        var dict = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
                        foreach (System.Data.DataColumn col in dataTable.Columns)
                        {
                            // A database null in a cell is stored as DBNull.Value, not as a C#
                            // null, so WhenWritingNull does not drop it.
                            dict[col.ColumnName] = row[col];
                        }
                        list.Add(dict);
                    }
                    // Serializes the list of row dictionaries, so a table with columns Id and Name
                    // becomes an array like [{"Id":1,"Name":"A"}].
                    json = System.Text.Json.JsonSerializer.Serialize(list, jsonOptions);
                }
                else
                {
                    // Any other source is handed to the serializer as is. A null ItemsSource
                    // serializes to the text null rather than the [] default.
                    json = System.Text.Json.JsonSerializer.Serialize(sfSmartDataGrid.ItemsSource, jsonOptions);
                }
            }
            catch (Exception)
            {
                // Any serialization failure, such as a reference cycle or an unsupported member
                // type, is swallowed here and replaced by an empty array.
                json = "[]";
            }

            // The system message comes first and the user message second. The user text is the
            // query, a blank line, the word Context and the JSON, so "sort by OrderID" is sent as
            // the query followed by "\n\nContext:\n" and the serialized rows.
            return new List<Microsoft.Extensions.AI.ChatMessage>
            {
                new Microsoft.Extensions.AI.ChatMessage(Microsoft.Extensions.AI.ChatRole.System, systemPrompt),
                new Microsoft.Extensions.AI.ChatMessage(Microsoft.Extensions.AI.ChatRole.User, userQuery + "\n\nContext:\n" + json)
            };
        }

        /// <summary>
        /// Shows the credential warning only when the application has at least one open window. The
        /// box's OK or Cancel choice is not read, and the method completes without awaiting
        /// anything.
        /// </summary>
        private static async Task ShowCredentialAlertAsync()
        {
            // Application.Current can be null outside a running WPF application; the
            // null-conditional access then leaves mainWindow null and no alert is shown.
            var mainWindow = System.Windows.Application.Current?.Windows.OfType<Window>().FirstOrDefault();
            if (mainWindow != null)
            {
                // The message box blocks until dismissed; the owner window is not passed to it, so
                // the found window serves only as a check that a UI exists.
                MessageBox.Show("The Azure API key or endpoint is missing or incorrect. Please verify your credentials.", 
                    "Authentication Error", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            }
        }
    }
}
