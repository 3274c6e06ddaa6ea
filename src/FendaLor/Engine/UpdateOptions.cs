using FendaLor.Abstractions;
using FendaLor.Diff;
using FendaLor.Fs;
using FendaLor.Locking;
using FendaLor.Manifests;
using FendaLor.Transaction;
using Serilog;

namespace FendaLor.Engine;

public sealed record UpdateOptions
{
    public bool AllowRollback { get; init; } = false;   // permit pinned-older downgrade
    /// <summary>
    /// Defaults to three downloads at a time.
    /// </summary>
    public int DownloadParallelism { get; init; } = 3;
}

public sealed record UpdateResult(
    UpdateOutcome Outcome,
    UpdatePlan Plan,
    int FileOperations);

/// <summary>
/// The release an update moves to and what it does with each package.
/// </summary>
public sealed record UpdatePlan(
    ReleaseManifest Target,
    IReadOnlyDictionary<string, PackageAction> Actions);

public sealed record UpdateProgress(
    string Phase,
    string? Item = null,
    long BytesReceived = 0,
    long? TotalBytes = null,
    double? Fraction = null)
{
    /// <summary>
    /// Phase names are plain strings so progress consumers can compare them without a shared enum.
    /// </summary>
    public const string Plan = "plan";
    public const string Download = "download";
    public const string Install = "install";
    public const string Done = "done";

    /// <summary>
    /// Display text of this report: "Percent: N" while a fraction is known, else the phase name.
    /// </summary>
    public string Progress => Fraction is { } f ? $"Percent: {Math.Round(f * 100):0}" : Phase;
}
