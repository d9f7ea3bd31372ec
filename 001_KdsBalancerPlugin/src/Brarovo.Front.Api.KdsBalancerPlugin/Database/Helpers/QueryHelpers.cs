/*
 * Builds the column list and a parenthesized values tuple for an INSERT of a model of type T,
 * writing values as inline SQL literals. The reflected property set is computed once per T and
 * shared by ColumnNames and GetColumnValues, so names and values always line up in the same order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Brarovo.Front.Api.KdsBalancerPlugin.Database.TypeHandlers;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Database.Helpers;

/// <summary>
/// Имена столбцов и значения модели в виде литералов SQL для INSERT.
/// </summary>
public static class QueryHelpers<T>
{
    /// <summary>
    /// Strings are kept, but every other enumerable property is excluded, such as Order.OrderItems,
    /// so navigation lists never become columns.
    /// </summary>
    private static readonly PropertyInfo[] Properties = typeof(T)
        .GetProperties(BindingFlags.Public | BindingFlags.Instance)
        .Where(p => p.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(p.PropertyType))
        .ToArray();

    public static string ColumnNames { get; } = string.Join(", ", Properties.Select(p => p.Name));

    public static string GetColumnValues(T model) =>
        "(" + string.Join(", ", Properties.Select(p => ToLiteral(p.GetValue(model)))) + ")";

    /// <summary>
    /// Enum and DateTime both implement IFormattable, so their cases must stay above the
    /// IFormattable case. Otherwise an enum would be written by name and a date in a different
    /// format. A decimal such as 1.5 is written as 1.5 whatever the current culture is.
    /// </summary>
    private static string ToLiteral(object value)
    {
        switch (value)
        {
            case null:
                return "NULL";
            case bool b:
                return b ? "1" : "0";
            case Enum e:
                return Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            case DateTime d:
                return Quote(d.ToString(DateTimeTypeHandler.Format, CultureInfo.InvariantCulture));
            case Guid g:
                return Quote(g.ToString());
            case string s:
                return Quote(s);
            case IFormattable f:
                return f.ToString(null, CultureInfo.InvariantCulture);
            default:
                return Quote(value.ToString());
        }
    }

    /// <summary>
    /// Doubles embedded single quotes, so O'Brien becomes 'O''Brien'.
    /// </summary>
    private static string Quote(string value) => "'" + value.Replace("'", "''") + "'";
}
