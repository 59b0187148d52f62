/*
 * A key=value pair that Unity can serialize through its private fields. Two tags are equal when
 * both strings match ordinally, two null keys included, and the hash combines the same two fields,
 * so it agrees with equality.
 */
using System;
using UnityEngine;

namespace MapOperator.Runtime.Data
{
    /// <summary>
    /// One OpenStreetMap key=value tag. A value type, so a stored copy does not change when the
    /// original is reused.
    /// </summary>
    [Serializable]
    public struct OsmTag : IEquatable<OsmTag>
    {
        [SerializeField] private string key;
        [SerializeField] private string value;

        public string Key
        {
            get => key;
            set => key = value;
        }

        public string Value
        {
            get => value;
            set => this.value = value;
        }

        public OsmTag(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        public bool Equals(OsmTag other) => string.Equals(key, other.key) && string.Equals(value, other.value);

        public override bool Equals(object obj) => obj is OsmTag other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(key, value);

        public static bool operator ==(OsmTag a, OsmTag b) => a.Equals(b);

        public static bool operator !=(OsmTag a, OsmTag b) => !a.Equals(b);

        /// <summary>
        /// Prints like "highway=primary"; a null part prints as empty.
        /// </summary>
        public override string ToString() => $"{key}={value}";
    }
}
