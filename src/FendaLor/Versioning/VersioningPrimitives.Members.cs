/*
 * Gives Channel ordinal equality, and gives PackageVersion its parsing, ordering and equality.
 * TryParse splits off build metadata at the first '+', then the pre-release at the first '-', then
 * checks the three-part core. CompareTo orders by core numbers and then by pre-release
 * identifiers. Equals and GetHashCode both ignore build metadata, so they stay consistent with
 * CompareTo.
 */
using System.Globalization;

namespace FendaLor.Versioning;

public readonly partial struct Channel
{
    /// <summary>
    /// The comparison is case-sensitive: "Stable" and "stable" are different channels.
    /// </summary>
    public bool Equals(Channel other) => string.Equals(Name, other.Name, StringComparison.Ordinal);
    public override bool Equals(object? obj) => obj is Channel other && Equals(other);
    /// <summary>
    /// A default Channel has a null Name and hashes to 0.
    /// </summary>
    public override int GetHashCode() => Name is null ? 0 : StringComparer.Ordinal.GetHashCode(Name);
}

/// <summary>
/// Semantic Versioning 2.0: MAJOR.MINOR.PATCH[-PRERELEASE][+BUILD]. Precedence ignores build
/// metadata, so two versions that differ only there are equal.
/// </summary>
public sealed partial class PackageVersion
{
    public static PackageVersion Parse(string text) =>
        TryParse(text, out var version) ? version : throw new FormatException($"'{text}' is not a semantic version.");

    public static bool TryParse(string? text, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out PackageVersion? version)
    {
        version = null;
        if (string.IsNullOrWhiteSpace(text)) return false;
        string rest = text.Trim();
        string? build = null;
        // The build part is cut first because it may itself contain '-': "1.0.0+a-b" has build
        // "a-b" and no pre-release.
        int plus = rest.IndexOf('+');
        if (plus >= 0)
        {
            build = rest[(plus + 1)..];
            rest = rest[..plus];
            if (!build.Split('.').All(IsIdentifier)) return false;
        }
        string[] pre = [];
        // Only the first '-' splits, so "1.0.0-rc-1" has the single pre-release identifier "rc-1".
        int dash = rest.IndexOf('-');
        if (dash >= 0)
        {
            pre = rest[(dash + 1)..].Split('.');
            rest = rest[..dash];
            // Empty identifiers, as in "1.0.0-a..b", fail IsIdentifier. Numeric identifiers with a
            // leading zero, such as "01", are rejected, but "0" is allowed.
            if (!pre.All(p => IsIdentifier(p) && !(IsNumeric(p) && p.Length > 1 && p[0] == '0'))) return false;
        }
        string[] core = rest.Split('.');
        // "1.2" and "1.02.3" fail here: the core needs exactly three numeric parts, none with a
        // leading zero.
        if (core.Length != 3 || !core.All(c => IsNumeric(c) && (c.Length == 1 || c[0] != '0'))) return false;
        // NumberStyles.None refuses signs and whitespace. A part above int.MaxValue fails to
        // parse, so TryParse returns false instead of overflowing.
        if (!int.TryParse(core[0], NumberStyles.None, CultureInfo.InvariantCulture, out int major)
            || !int.TryParse(core[1], NumberStyles.None, CultureInfo.InvariantCulture, out int minor)
            || !int.TryParse(core[2], NumberStyles.None, CultureInfo.InvariantCulture, out int patch))
            return false;
        // The untrimmed input text is kept as given.
        version = new PackageVersion(major, minor, patch, pre, build, text);
        return true;
    }

    public int CompareTo(PackageVersion? other)
    {
        if (other is null) return 1;
        int c = Major.CompareTo(other.Major);
        if (c == 0) c = Minor.CompareTo(other.Minor);
        if (c == 0) c = Patch.CompareTo(other.Patch);
        if (c != 0) return c;
        // A pre-release sorts below the release of the same core version.
        if (IsPreRelease != other.IsPreRelease) return IsPreRelease ? -1 : 1;
        // Shared identifiers are compared in order. If they all match, the longer list sorts
        // higher, so "1.0.0-alpha" < "1.0.0-alpha.1".
        for (int i = 0; i < Math.Min(PreRelease.Count, other.PreRelease.Count); i++)
        {
            c = CompareIdentifiers(PreRelease[i], other.PreRelease[i]);
            if (c != 0) return c;
        }
        return PreRelease.Count.CompareTo(other.PreRelease.Count);
    }

    /// <summary>
    /// Because CompareTo ignores build metadata, "1.0.0+a" equals "1.0.0+b", and GetHashCode leaves
    /// build out to match.
    /// </summary>
    public bool Equals(PackageVersion? other) => CompareTo(other) == 0;
    public override bool Equals(object? obj) => obj is PackageVersion other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(Major, Minor, Patch, string.Join('.', PreRelease));

    /// <summary>
    /// Numeric identifiers compare as numbers and sort below alphanumeric ones, which compare in
    /// ASCII order.
    /// </summary>
    private static int CompareIdentifiers(string a, string b)
    {
        bool an = IsNumeric(a), bn = IsNumeric(b);
        if (an && bn)
            return a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
        if (an != bn) return an ? -1 : 1;
        // Math.Sign turns the ordinal difference into -1, 0 or 1.
        return Math.Sign(string.CompareOrdinal(a, b));
    }

    private static bool IsNumeric(string s) => s.Length > 0 && s.All(char.IsAsciiDigit);
    private static bool IsIdentifier(string s) => s.Length > 0 && s.All(ch => char.IsAsciiLetterOrDigit(ch) || ch == '-');
}

public readonly partial record struct ReleaseSeq
{
    public int CompareTo(ReleaseSeq other) => Value.CompareTo(other.Value);
}
