/*
 * Reads OSM-style string tags from a dictionary or from an object's tags. The methods either match
 * an exact key-value pair or parse a value with a try-parse delegate supplied by the caller. Each
 * method treats a null tag set as missing rather than throwing.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Utils.Extensions
{
    public static class OsmExtensions
    {
        public static bool ContainsOsmTag(this IDictionary<string, string> tags, string key, string value)
        {
            // The comparison uses string equality, which is ordinal and case-sensitive, so "Yes"
            // does not match "yes".
            return tags != null && tags.TryGetValue(key, out var found) && found == value;
        }

        public static bool ContainsOsmTag(this IDictionary<string, string> tags, OsmTag tag) => tags.ContainsOsmTag(tag.Key, tag.Value);

        /// <summary>
        /// Reads the tag and parses it; false when the tag is missing or does not parse.
        /// </summary>
        public static bool TryGetValue<T>(this IDictionary<string, string> tags, string key, TryParseHandler<T> parser, out T value)
        {
            if (tags != null && tags.TryGetValue(key, out var text) && parser(text, out value))
            {
                return true;
            }

            // The out value must be assigned on every path. A missing key and a failed parse both
            // yield default, for example 0 for long.
            value = default;
            return false;
        }

        public static bool TryGetValue(this IDictionary<string, string> tags, string key, TryParseHandler<long> parser, out long value)
        {
            return tags.TryGetValue<long>(key, parser, out value);
        }

        public static bool TryGetOsmValue<T>(this OsmObject osmObject, string key, TryParseHandler<T> parser, out T value)
        {
            return osmObject.Tags.TryGetValue(key, parser, out value);
        }

        public static bool TryGetOsmValue(this OsmObject osmObject, string key, out string value)
        {
            value = null;
            return osmObject.Tags != null && osmObject.Tags.TryGetValue(key, out value);
        }
    }
}
