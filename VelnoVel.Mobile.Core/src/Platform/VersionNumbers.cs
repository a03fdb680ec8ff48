/*
 * Turns version texts, such as the stored settings version and the package version name, into four
 * integers ordered part by part with Major first; the app updater's less-than test picks an update
 * launch this way. Equality and all six operators run through one comparison, in which null ranks
 * below every version.
 */
using System;
using System.Globalization;
using System.Linq;

namespace VelnoVel.Mobile.Core.Platform
{
    /// <summary>
    /// A version "Major.Minor.Revision.Build"; parts that are left out count as 0. Versions compare part by part.
    /// </summary>
    public sealed class VersionNumbers : IComparable<VersionNumbers>, IEquatable<VersionNumbers>
    {
        public VersionNumbers(int major, int minor = 0, int revision = 0, int build = 0)
        {
            Major = major;
            Minor = minor;
            Revision = revision;
            Build = build;
        }

        public int Major { get; }

        public int Minor { get; }

        public int Revision { get; }

        public int Build { get; }

        /// <summary>
        /// Reads up to four dot-separated numbers; text after the digits of a part ("2-beta") is ignored. Throws
        /// FormatException for an empty text or a part that does not start with a digit.
        /// </summary>
        public static VersionNumbers Parse(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                throw new FormatException("A version number is required");
            }

            // Example: " 1.9.0-rc.7.3 " is trimmed and split into five parts; only the first four
            // are parsed, giving 1, 9, 0 and 7, and "3" is never read.
            var parts = version.Trim().Split('.').Take(4).Select(ParsePart).ToArray();
            // Split always yields at least one part, so parts[0] exists; missing parts become 0,
            // so "2" is 2.0.0.0.
            return new VersionNumbers(parts[0], Part(parts, 1), Part(parts, 2), Part(parts, 3));
        }

        public int CompareTo(VersionNumbers other)
        {
            // An instance ranks above null, as Compare expects.
            if (other is null)
            {
                return 1;
            }
            var result = Major.CompareTo(other.Major);
            if (result == 0) result = Minor.CompareTo(other.Minor);
            if (result == 0) result = Revision.CompareTo(other.Revision);
            if (result == 0) result = Build.CompareTo(other.Build);
            return result;
        }

        public bool Equals(VersionNumbers other) => CompareTo(other) == 0;

        public override bool Equals(object obj) => Equals(obj as VersionNumbers);

        public override int GetHashCode() => HashCode.Combine(Major, Minor, Revision, Build);

        public override string ToString()
        {
            return Build == 0
                ? string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Revision)
                : string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", Major, Minor, Revision, Build);
        }

        /// <summary>
        /// A null version is lower than any other.
        /// </summary>
        public static int Compare(VersionNumbers left, VersionNumbers right)
        {
            return left is null ? (right is null ? 0 : -1) : left.CompareTo(right);
        }

        public static bool operator <(VersionNumbers left, VersionNumbers right) => Compare(left, right) < 0;

        public static bool operator >(VersionNumbers left, VersionNumbers right) => Compare(left, right) > 0;

        public static bool operator <=(VersionNumbers left, VersionNumbers right) => Compare(left, right) <= 0;

        public static bool operator >=(VersionNumbers left, VersionNumbers right) => Compare(left, right) >= 0;

        /// <summary>
        /// Goes through Compare, so a null on either side does not throw and two nulls are equal.
        /// </summary>
        public static bool operator ==(VersionNumbers left, VersionNumbers right) => Compare(left, right) == 0;

        public static bool operator !=(VersionNumbers left, VersionNumbers right) => Compare(left, right) != 0;

        private static int Part(int[] parts, int index) => index < parts.Length ? parts[index] : 0;

        private static int ParsePart(string part)
        {
            // The part is trimmed before its digits are taken, so "1. 2" reads as 1.2.
            var digits = new string(part.Trim().TakeWhile(char.IsDigit).ToArray());
            if (digits.Length == 0)
            {
                throw new FormatException("Invalid version part '" + part + "'");
            }
            // A digit run beyond int's range makes int.Parse throw OverflowException.
            return int.Parse(digits, NumberStyles.None, CultureInfo.InvariantCulture);
        }
    }
}
