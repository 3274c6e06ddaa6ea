namespace FendaLor.Diff;

/// <summary>What to do with one path: <see cref="Skip" />, <see cref="Sync" />, or <see cref="Remove" />.
/// </summary>
public enum PackageAction
{
    /// <summary>
    /// Skip leaves the path as it is.
    /// </summary>
    Skip,
    Sync,
    Remove
}
