using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Syncfusion.Data;
using Syncfusion.UI.Xaml.Grid;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    /// <summary>
    /// Process-wide cache of compiled rule checks; entries are never removed, so each distinct rule
    /// set adds one delegate for the life of the process.
    /// </summary>
    internal static class PredicateCache
    {
        // Thread-safe cache: key -> compiled delegate with single parameter of type elementType
        private static readonly ConcurrentDictionary<string, Delegate> _cache = new ConcurrentDictionary<string, Delegate>();

        public static Delegate GetOrAdd(string key, Func<Delegate> factory)
        {
            return _cache.GetOrAdd(key, _ => factory());
        }

        public static string MakeKey(Type elementType, string mappingName, IEnumerable<FilterPredicate> rules, System.Globalization.CultureInfo culture = null)
        {
            // A null filter value is written as "?" and any other value after "=", so a null value
            // and the literal text "?" get different keys.
            var rulesKey = string.Join("|", rules.Select(r => $"{(int)r.FilterMode}:{(int)r.FilterType}:{(int)r.FilterBehavior}:{(r.FilterValue == null ? "?" : "=" + r.FilterValue)}:{r.IsCaseSensitive}:{(int)r.PredicateType}"));
            // The culture is part of the key, as the fallback check compiles it in as a constant.
            return $"{elementType.FullName}::{mappingName}::{rulesKey}::{culture?.Name}";
        }
    }
}
