/*
 * Evaluates one filter rule against a runtime value when no grid view is available. The fallback
 * predicate built by PredicateBuilder calls CompareObjects with the value read by MinimalAccessor,
 * plus the rule's value, operator, case flag and culture as constants. Nulls and strings are
 * handled first. For other values, ConvertToType converts the right side to the left side's type,
 * and the pair is ordered through IComparable. Any conversion or comparison error is swallowed,
 * and the check ends in a plain equality test.
 */
using System;
using System.Globalization;
using Syncfusion.Data;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    internal static class FallbackCompare
    {
        public static bool CompareObjects(object left, object right, FilterType op, bool caseSensitive, CultureInfo culture)
        {
            // When either side is null, only Equals and NotEquals can be true; every other
            // operator, including Contains, yields false.
            if (left == null || right == null)
            {
                if (op == FilterType.Equals)
                    return object.Equals(left, right);
                return op == FilterType.NotEquals && !object.Equals(left, right);
            }

            if (left is string leftText)
            {
                // A non-string right side is formatted with the given culture, so 12.5 under de-DE
                // becomes "12,5" before the text tests.
                var rightText = right as string ?? Convert.ToString(right, culture) ?? string.Empty;
                // The equality and substring tests use the current culture rather than the culture
                // argument; only the ordering below uses the argument.
                var comparison = caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;

                if (op == FilterType.Equals)
                    return string.Equals(leftText, rightText, comparison);
                if (op == FilterType.NotEquals)
                    return !string.Equals(leftText, rightText, comparison);
                if (op == FilterType.Contains)
                    return leftText.IndexOf(rightText, comparison) >= 0;
                if (op == FilterType.StartsWith)
                    return leftText.StartsWith(rightText, comparison);
                if (op == FilterType.EndsWith)
                    return leftText.EndsWith(rightText, comparison);

                // Operators not handled above fall through to ordering. CompareOptions.None makes
                // the order case-sensitive whatever caseSensitive says. For example, "b" against
                // "a" gives 1, so GreaterThan and GreaterThanOrEqual are true.
                int textOrder = Math.Sign(string.Compare(leftText, rightText, culture, CompareOptions.None));
                if (textOrder > 0)
                    return op == FilterType.GreaterThan || op == FilterType.GreaterThanOrEqual;
                if (textOrder == 0)
                    return op == FilterType.Equals || op == FilterType.GreaterThanOrEqual || op == FilterType.LessThanOrEqual;
                return op == FilterType.LessThan || op == FilterType.LessThanOrEqual;
            }

            try
            {
                var leftType = left.GetType();
                var targetType = Nullable.GetUnderlyingType(leftType) ?? leftType;
                // Example: left int 5 and right "3" convert to int 3, CompareTo gives 1, so
                // GreaterThan is true.
                object converted = leftType != typeof(object)
                    ? ConvertToType(right, targetType, culture)
                    : right;

                // Ordering runs only when the conversion produced exactly the left type; otherwise
                // control drops to the equality test at the end.
                if (left is IComparable comparableLeft && converted is IComparable comparableRight && converted.GetType() == targetType)
                {
                    int order = comparableLeft.CompareTo(comparableRight);
                    switch (op)
                    {
                        case FilterType.Equals:
                            return order == 0;
                        case FilterType.NotEquals:
                            return order != 0;
                        case FilterType.GreaterThan:
                            return order > 0;
                        case FilterType.GreaterThanOrEqual:
                            return order >= 0;
                        case FilterType.LessThan:
                            return order < 0;
                        case FilterType.LessThanOrEqual:
                            return order <= 0;
                        default:
                            return false;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached after a failed conversion or a pair that cannot be ordered. For example,
            // left 5 and right "abc" throws FormatException, which is swallowed, and 5 never
            // equals "abc".
            return op == FilterType.Equals && object.Equals(left, right);
        }

        /// <summary>
        /// Enums accept a case-insensitive name or a number of the underlying type, and a Guid is
        /// parsed from text. Anything else goes through Convert.ChangeType, whose exceptions reach
        /// the caller's catch.
        /// </summary>
        private static object ConvertToType(object value, Type targetType, CultureInfo culture)
        {
            if (value == null)
                return null;

            if (targetType.IsEnum)
            {
                if (value is string name)
                    return Enum.Parse(targetType, name, true);
                return Enum.ToObject(targetType, Convert.ChangeType(value, Enum.GetUnderlyingType(targetType), culture));
            }

            if (targetType == typeof(Guid) && value is string text && Guid.TryParse(text, out var guid))
                return guid;

            return Convert.ChangeType(value, targetType, culture);
        }
    }
}
