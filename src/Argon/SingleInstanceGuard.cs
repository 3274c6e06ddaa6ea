namespace Argon;

/// <summary>
/// Keeps one installer running at a time by holding a file open.
/// </summary>
public static class SingleInstanceGuard
{
    /// <summary>
    /// The held stream is the lock; it must stay open for the life of the process.
    /// </summary>
    private static FileStream? _lock;
}
