/*
 * Asks a chat model for the next few words at the cursor and turns its reply into insertable text.
 * BuildPrompt assembles a system message defining the OK:[...]END_INSERTION and NO_PREDICTION
 * reply forms, three fixed example exchanges, and the real query. GetInsertionSuggestionAsync
 * sends these messages and strips think blocks and the end marker. It then rejects any reply not
 * in the OK form, keeps at most the first sentence, and removes the wrapper. An empty string means
 * there is no suggestion.
 */
namespace Syncfusion.UI.Xaml.SmartComponents
{
    using Microsoft.Extensions.DependencyInjection;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Microsoft.Extensions.AI;
    using System.Threading.Tasks;
    using System.Text.RegularExpressions;

    internal class SmartTextEditorInference
    {
        // Gets AI suggestions for missing details based on the current text and specific user phrases
        internal virtual async Task<string> GetInsertionSuggestionAsync(
       IChatInferenceService inference,
       string userRole,
       List<string> userPhrases,
       string textBefore)
        {
            // After the call, non-greedy Singleline matching removes every <think>...</think>
            // block, including multi-line ones, before the OK:[ check.
            string rawResponse = await inference.GenerateResponseAsync(BuildPrompt(userRole, userPhrases, textBefore));

            //  Clean up <think> section
            rawResponse = Regex.Replace(rawResponse, @"<think>.*?</think>", string.Empty, RegexOptions.Singleline).Trim();
            // Drop the end marker the prompt asks for, so it never reaches the suggestion.
            rawResponse = rawResponse.Replace("END_INSERTION", string.Empty).Trim();

            //  Validate known patterns
            if (rawResponse.Length <= 5 || !rawResponse.StartsWith("OK:[", StringComparison.Ordinal))
            {
                // Any other reply, including NO_PREDICTION, yields an empty string. The length
                // test rejects an empty prediction: "OK:[]" has length 5.
                return string.Empty;
            }

            //  Extract until first ., ?, or !
            int sentenceEndIndex = rawResponse.IndexOfAny(new[] { '.', '?', '!' });
            // Cuts after the first '.', '?' or '!' only when a space follows, keeping a single
            // sentence: "OK:[Hi there. More]" becomes "OK:[Hi there.". In "OK:[ this weekend!]"
            // the '!' is followed by ']', so nothing is cut.
            if (sentenceEndIndex > 0 && rawResponse.Length > sentenceEndIndex + 1 && rawResponse[sentenceEndIndex + 1] == ' ')
            {
                rawResponse = rawResponse.Substring(0, sentenceEndIndex + 1);
            }

            //  Strip OK:[ and trailing ]
            string processed = rawResponse.Substring(4).TrimEnd(']', ' ');

            //  Trim leading space only if textBefore ended with space
            if (textBefore.Length > 0 && textBefore[textBefore.Length - 1] == ' ')
            {
                // Avoids a double space when the user already typed one. Otherwise the leading
                // space the prompt asks for is kept, so " this weekend!" after "see you" joins as
                // "see you this weekend!".
                processed = processed.TrimStart(' ');
            }

            return processed;
        }

        // Builds the AI prompt for generating suggestions based on user context and phrases
        private static List<ChatMessage> BuildPrompt(
        string userRole,
        List<string> userPhrases,
        string textBefore)
        {
            // A blank role falls back to a generic writer. Phrases are joined with " | " to match
            // the example messages, or become "(none)".
            string role = string.IsNullOrWhiteSpace(userRole) ? "General writer" : userRole.Trim();
            string phrases = (userPhrases != null && userPhrases.Count > 0)
                             ? string.Join(" | ", userPhrases)
                             : "(none)";

            // The ^^^ marker shows the model where the cursor is. It is appended to the text
            // unless the text already contains it, so a caller-placed marker is kept where it is.
            string before = string.IsNullOrEmpty(textBefore)
                            ? "^^^"
                            : (textBefore.Contains("^^^") ? textBefore : textBefore + "^^^");

            var systemText = new StringBuilder()
                .AppendLine("You are an inline autocompletion engine that predicts only the next few words the user will type at the ^^^ cursor.")
                .AppendLine("Respond using one of these formats:")
                .AppendLine(" • OK:[prediction]END_INSERTION  (only when very confident)")
                .AppendLine(" • NO_PREDICTION END_INSERTION  (when confidence is low)")
                .AppendLine("If a detail is missing but the structure is obvious, place NEED_INFO where the user must supply it.")
                .AppendLine("Strict rules:")
                .AppendLine("1. Do NOT repeat text that already appears before the cursor.")
                .AppendLine("2. Keep predictions concise (≈2–20 words) and natural to the ROLE.")
                .AppendLine("3. Only use USER_PHRASES when a phrase is clearly the next words in the current sentence or strongly implied by context. Otherwise ignore them.")
                .AppendLine("4. Never invent new facts. If unsure, return NO_PREDICTION END_INSERTION.")
                .AppendLine("5. Ensure a proper White space is present in the start of the prediction when needed");

            // The three example pairs show a confident completion, a refusal where the saved
            // phrases do not fit, and a completion that starts with a space.
            var messages = new List<ChatMessage>
            {
                // System instructions
                new ChatMessage(ChatRole.System, systemText.ToString()),

                // Few-shot – greeting case with single user phrase
                new ChatMessage(ChatRole.User,
                    "ROLE: Customer support representative\n" +
                    "USER_TEXT_BEFORE: Thanks for contacting us about the billing issue. ^^^\n" +
                    "USER_PHRASES: thank you for contacting us | please share the details"),
                new ChatMessage(ChatRole.Assistant,
                    "OK:[Please share the order number or any error message you received.]END_INSERTION"),

                // Few-shot – user phrases do NOT apply here
                new ChatMessage(ChatRole.User,
                    "ROLE: Technical maintainer\n" +
                    "USER_TEXT_BEFORE: GitHub link: https://github.com/example/issue^^^\n" +
                    "USER_PHRASES: Thank you for contacting us. | Please share the details."),
                new ChatMessage(ChatRole.Assistant,
                    "NO_PREDICTION END_INSERTION"),

                // Few-shot – casual tone, no user phrases
                new ChatMessage(ChatRole.User,
                    "ROLE: Casual friend\n" +
                    "USER_TEXT_BEFORE: Can't wait to see you^^^\n" +
                    "USER_PHRASES: (none)"),
                new ChatMessage(ChatRole.Assistant,
                    "OK:[ this weekend!]END_INSERTION")
            };

            // Actual query
            var userMsg = new StringBuilder()
                .Append("ROLE: ").AppendLine(role)
                .Append("USER_TEXT_BEFORE: ").AppendLine(before)
                .Append("USER_PHRASES: ").AppendLine(phrases);

            // The real query is added after the examples, so it is the last user turn the model
            // answers.
            messages.Add(new ChatMessage(ChatRole.User, userMsg.ToString()));
            return messages;
        }
    }
}
