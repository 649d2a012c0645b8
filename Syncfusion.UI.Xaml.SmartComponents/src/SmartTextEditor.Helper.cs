/*
 * Stateless string helpers for inline completion. ExtractCompletionSeed takes the fragment typed
 * since the last sentence delimiter. BuildUserPhraseSuggestion swaps that fragment for a matching
 * saved phrase to give the full text. GetSuffixIfStartsWith and IsCaretAtEnd work out what remains
 * to show and whether the caret position allows showing it.
 */
#nullable enable
namespace Syncfusion.UI.Xaml.SmartComponents
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class SmartTextEditorHelper
    {
        private static readonly char[] SentenceDelimiters = { '\n', '.', '?', '!', ';', ':', ',' };

        // Finds the seed text before the cursor (between sentence delimiters)
        internal static string ExtractCompletionSeed(string currentText)
        {
            if (string.IsNullOrEmpty(currentText))
                return string.Empty;

            int lastDelimiterIndex = -1;
            // Scans backward for the nearest delimiter. If there is none, lastDelimiterIndex stays
            // -1 and the seed starts at index 0. Example: "Hello, wor" finds ',' at 5, skips the
            // space at 6 and returns "wor".
            for (int i = currentText.Length - 1; i >= 0; i--)
            {
                if (Array.IndexOf(SentenceDelimiters, currentText[i]) >= 0)
                {
                    lastDelimiterIndex = i;
                    break;
                }
            }

            // skip delimiter + whitespace
            int start = lastDelimiterIndex + 1;
            while (start < currentText.Length && char.IsWhiteSpace(currentText[start]))
                start++;

            // Text ending in a delimiter or whitespace yields an empty seed.
            return start < currentText.Length
                 ? currentText.Substring(start) : string.Empty;
        }

        // Builds the complete user phrase suggestion if it matches the current context
        internal static string? BuildUserPhraseSuggestion(string currentText, string completionSeed, IList<string> userPhrases)
        {
            if (string.IsNullOrEmpty(completionSeed) || userPhrases == null || userPhrases.Count == 0)
                return null;

            // The first phrase in list order that starts with the seed (ignoring case) and is
            // longer than it wins.
            foreach (string phrase in userPhrases)
            {
                if (string.IsNullOrEmpty(phrase))
                    continue;

                if (phrase.StartsWith(completionSeed, StringComparison.OrdinalIgnoreCase) &&
                    phrase.Length > completionSeed.Length)
                {
                    // If the text ends with the seed exactly, the seed is cut off before the
                    // phrase is appended: "Hello, wor" with phrase "world peace" gives "Hello,
                    // world peace". Otherwise the whole phrase is appended to the full text.
                    int trimLength = currentText.EndsWith(completionSeed, StringComparison.Ordinal)
                                   ? currentText.Length - completionSeed.Length
                                   : currentText.Length;

                    trimLength = Math.Max(trimLength, 0);

                    string prefix = trimLength > 0 ? currentText[..trimLength] : string.Empty;
                    return prefix + phrase;
                }
            }

            return null;
        }

        // Returns true when the caret is at the end of the text (nothing follows)
        internal static bool IsCaretAtEnd(string text, int caretIndex)
        {
            int len = text?.Length ?? 0;
            // A null text counts as length 0, so any caret index of 0 or more is at the end.
            return caretIndex >= len;
        }

        // Returns the suffix of candidate that the user hasn’t typed yet (case-insensitive)
        internal static string? GetSuffixIfStartsWith(string currentText, string candidate)
        {
            if (string.IsNullOrEmpty(currentText) || string.IsNullOrEmpty(candidate))
                return null;

            // Example: text "Tha" and candidate "Thanks" return "nks". A candidate only as long as
            // the text returns null.
            if (candidate.StartsWith(currentText, StringComparison.OrdinalIgnoreCase) &&
                candidate.Length > currentText.Length)
                return candidate.Substring(currentText.Length);

            return null;
        }
    }
}
