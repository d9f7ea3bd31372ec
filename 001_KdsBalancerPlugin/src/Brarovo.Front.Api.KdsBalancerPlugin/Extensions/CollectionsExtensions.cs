/*
 * Small helpers for dictionaries of lists or arrays and for string collections: key lookups that
 * give an empty array instead of failing on a missing key, a case-insensitive membership test, and
 * a null-or-empty check for read-only collections.
 */
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Extensions
{
    internal static class CollectionsExtensions
    {
        public static IReadOnlyCollection<TValue> GetValuesOrEmpty<TKey, TValue>(
            this Dictionary<TKey, List<TValue>> dictionary, TKey key)
        {
            // A missing key yields the shared empty array, so callers can enumerate the result
            // without a null check. A present key returns the stored list itself.
            return dictionary.TryGetValue(key, out var values) ? values : System.Array.Empty<TValue>();
        }

        public static IReadOnlyCollection<TValue> GetValuesOrEmpty<TKey, TValue>(
            this Dictionary<TKey, TValue[]> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out var values) ? values : System.Array.Empty<TValue>();
        }

        public static bool ContainsIgnoringCase(this IEnumerable<string> collection, string value)
        {
            // The comparison is ordinal and ignores case, so "queued" matches "QUEUED".
            return collection.Any(element => element.Equals(value, System.StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsNullOrEmpty<TValue>(this IReadOnlyCollection<TValue> collection)
        {
            // A null collection counts as empty.
            return collection == null || collection.Count == 0;
        }
    }
}
