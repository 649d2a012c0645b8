/*
 * Reads a possibly dotted property path from an arbitrary item, for the fallback predicate used
 * when no CollectionViewAdv exists. TryGetValueAsObjectExpression wraps a call to GetValueByPath
 * in an expression over a fresh parameter of the element type. PredicateBuilder later rebinds that
 * parameter through ParameterRebinder. GetValueByPath resolves the path one segment at a time and
 * returns null as soon as a segment cannot be resolved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;

namespace Syncfusion.UI.Xaml.SmartComponents
{
    internal static class MinimalAccessor
    {
        public static bool TryGetValueAsObjectExpression(Type elementType, string mappingName, out ParameterExpression param, out Expression valueAsObjectExpr)
        {
            // The out parameter is a new instance, so expressions using it must be rebound to the
            // caller's parameter before compiling.
            param = Expression.Parameter(elementType, "x");
            // NonPublic is needed because GetValueByPath is private.
            var getter = typeof(MinimalAccessor).GetMethod(nameof(GetValueByPath), BindingFlags.Static | BindingFlags.NonPublic);
            valueAsObjectExpr = Expression.Call(
                getter,
                Expression.Convert(param, typeof(object)),
                Expression.Constant(mappingName, typeof(string)));
            return true;
        }

        private static object GetValueByPath(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
                return null;

            object current = item;
            // Example: "Address.City" reads Address from the item, then City from that value.
            foreach (var part in path.Split('.'))
            {
                if (current == null)
                    return null;

                // Data rows are looked up by column name, and a missing column yields null instead
                // of an exception.
                if (current is DataRowView rowView)
                {
                    if (!rowView.DataView.Table.Columns.Contains(part))
                        return null;
                    current = rowView[part];
                }
                else if (current is DataRow row)
                {
                    if (!row.Table.Columns.Contains(part))
                        return null;
                    current = row[part];
                }
                else if (current is IDictionary<string, object> dictionary)
                {
                    if (!dictionary.TryGetValue(part, out var value))
                        return null;
                    current = value;
                }
                else
                {
                    var properties = TypeDescriptor.GetProperties(current);
                    // An exact-case descriptor match is tried before a case-insensitive one.
                    var descriptor = properties.Find(part, false) ?? properties.Find(part, true);
                    if (descriptor != null)
                    {
                        current = descriptor.GetValue(current);
                    }
                    else
                    {
                        // Plain reflection is the last resort: it finds public instance
                        // properties, ignoring case, that the descriptor collection does not
                        // expose.
                        var property = current.GetType().GetProperty(part, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                        if (property == null)
                            return null;
                        current = property.GetValue(current);
                    }
                }
            }

            return current;
        }
    }
}
