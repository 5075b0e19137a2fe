/*
 * Orders dotted version strings part by part. Numeric parts compare as integers and any other part
 * compares ordinally. When all shared parts match, the string with more parts is larger unless
 * forceAllParts is false. Compare wraps both strings in instances and returns a negative, zero or
 * positive result; a null string throws ArgumentNullException.
 */
using System;
using System.Linq;
using AiUnity.Common.Extensions;
using PeldaRia;

namespace Sydenor.Backend.Updater
{
    /// <summary>
    /// This class compares two version strings.
    /// It assumes that user can extend the versioning with more digits (as https://semver.org/).
    /// Compared versions should have the same number of chars (excluding dots chars as separators).
    /// </summary>
    public class VersionComparer : IComparable<VersionComparer>, IEquatable<VersionComparer>
    {
        private VersionComparer(string version)
        {
            this.Version = version ?? throw new ArgumentNullException(nameof(version), "Version can not be null");
        }

        private string Version { get; }

        public static int Compare(string version1, string version2, bool forceAllParts = true)
        {
            return new VersionComparer(version1).CompareTo(new VersionComparer(version2), forceAllParts);
        }

        private static string NullToEmpty(string s)
        {
            return (!string.IsNullOrEmpty(s)) ? s : "";
        }

        // https://msdn.microsoft.com/en-us/library/4d7sx9hd%28v=vs.110%29.aspx
        public int CompareTo(VersionComparer other)
        {
            return CompareTo(other, true);
        }

        /// <summary>
        /// Identical strings return 0 at once. For "1.10.0" against "1.9.0", the second parts give
        /// 10 &gt; 9, so the result is positive. For "1.2" against "1.2.0", the shared parts match
        /// and the result is -1, or 0 when forceAllParts is false.
        /// </summary>
        private int CompareTo(VersionComparer other, bool forceAllParts)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other), "Other version can not be null");
            }
            if (this.Equals(other))
            {
                return 0;
            }

            var parts = NullToEmpty(this.Version).Split('.');
            var partsOther = NullToEmpty(other.Version).Split('.');
            var minLength = Math.Min(parts.Length, partsOther.Length);

            for (var i = 0; i < minLength; i++)
            {
                var numCompare = ComparePart(parts[i], partsOther[i]);
                if (numCompare != 0)
                {
                    return numCompare;
                }
            }

            // If minor and major version are equal, first version is "greater" if it has more parts
            return (forceAllParts) ? parts.Length.CompareTo(partsOther.Length) : 0;
        }

        /// <summary>
        /// Equality is exact ordinal string equality, so "1.0" and "1.00" are unequal here, yet
        /// Compare returns 0 for them because 0 and 00 parse to the same integer.
        /// </summary>
        public bool Equals(VersionComparer other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return this.Version.Equals(other.Version);
        }

        /// <summary>
        /// Both parts must parse as int for numeric order. "10" against "9a" falls back to ordinal
        /// comparison, where '1' sorts before '9'.
        /// </summary>
        private static int ComparePart(string thisPart, string otherPart)
        {
            if (int.TryParse(thisPart, out var thisValue) && int.TryParse(otherPart, out var otherValue))
            {
                return thisValue.CompareTo(otherValue);
            }

            return string.Compare(thisPart, otherPart, StringComparison.Ordinal);
        }
    }
}
