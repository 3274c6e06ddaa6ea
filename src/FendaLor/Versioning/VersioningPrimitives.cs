/*
 * Holds value types for release channels, version numbers and release sequence numbers. Channel
 * exposes three preset instances, and PackageVersion keeps its numeric parts, pre-release labels
 * and build text next to the raw string.
 */
namespace FendaLor.Versioning;

public readonly partial struct Channel : IEquatable<Channel>
{
    public static readonly Channel Live = new("live");
    public static readonly Channel Beta = new("beta");
    public static readonly Channel Canary = new("canary");

    private readonly string _name;
    public string Name { get; }
    /// <summary>
    /// The constructor is private, so channels come only from members of this type such as the
    /// presets; default(Channel) has a null Name.
    /// </summary>
    private Channel(string name) { _name = name; Name = name; }
}

public sealed partial class PackageVersion : IComparable<PackageVersion>, IEquatable<PackageVersion>
{
    public int Major => _major;
    public int Minor => _minor;
    public int Patch => _patch;
    public IReadOnlyList<string> PreRelease => _pre;
    public string? Build => _build;
    public string Raw => _raw;

    /// <summary>
    /// True once at least one pre-release label is present.
    /// </summary>
    public bool IsPreRelease => _pre.Count > 0;

    private readonly int _major;
    private readonly int _minor;
    private readonly int _patch;
    private readonly IReadOnlyList<string> _pre;
    private readonly string? _build;
    private readonly string _raw;

    private PackageVersion(int major, int minor, int patch, string[] pre, string? build, string raw)
    {
        _major = major;
        _minor = minor;
        _patch = patch;
        // The array is stored, not copied, so later changes to it show through PreRelease.
        _pre = pre;
        _build = build;
        _raw = raw;
    }
}

public readonly partial record struct ReleaseSeq(long Value) : IComparable<ReleaseSeq>;
