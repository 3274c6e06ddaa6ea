using System.Runtime.CompilerServices;

namespace FendaLor.Fs;

/// <summary>
/// Crash-safe file operations with Windows-friendly retry/backoff. Replaces the PowerShell
/// Copy-Item/Remove-Item loops with .NET file APIs wrapped in transient-failure retries
/// (e.g. antivirus or a game briefly holding a file open).
/// </summary>
public static partial class AtomicFile
{
    /// <summary>
    /// Retry allows up to eight retries after the first try, so an action runs at most nine times
    /// before a transient failure escapes.
    /// </summary>
    private const int RetryCount = 8;
    /// <summary>
    /// One delay per retry; the sum is 11350 ms, roughly eleven seconds of waiting before giving
    /// up.
    /// </summary>
    private static readonly int[] BackoffMs = [50, 100, 200, 400, 800, 1600, 3200, 5000];

    /// <summary>Writes bytes atomically: temp file in same dir, flushed, then atomically replaced.</summary>
    public static async Task WriteAllBytesAtomicAsync(string path, byte[] bytes, bool keepBackup = true, CancellationToken ct = default)
    {
        string? dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir))
            Directory.CreateDirectory(dir);

        // The temp file sits beside the target so the final replace or move stays on one volume; a
        // stale .tmp from an earlier run is truncated by FileMode.Create.
        string tmp = path + ".tmp";
        using (var stream = new FileStream(tmp, FileMode.Create, FileAccess.Write, FileShare.None,
            bufferSize: 64 * 1024, useAsync: true))
        {
            await stream.WriteAsync(bytes, ct).ConfigureAwait(false);
            // The data is flushed before the stream closes so the swap never promotes a partly
            // written temp file.
            await stream.FlushAsync(ct).ConfigureAwait(false);
        }

        // Atomic swap: keep a backup beside the final path, then replace.
        Swap(tmp, path, keepBackup);
    }

    private static void Swap(string tmp, string path, bool keepBackup)
    {
        // File.Replace needs an existing destination, so the first write of a path takes the plain
        // move instead.
        if (File.Exists(path))
        {
            // The backup name is fixed, so each replace overwrites the previous backup; only one
            // prior copy is kept.
            string backup = path + ".previous";
            Retry(() => File.Replace(tmp, path,
                destinationBackupFileName: keepBackup ? backup : null, ignoreMetadataErrors: true));
        }
        else
        {
            Retry(() => File.Move(tmp, path));
        }
    }

    /// <summary>Moves a file, retrying transient Windows file-lock races.</summary>
    public static void Move(string source, string destination, bool overwrite = true) =>
        Retry(() =>
        {
            // Delete-then-move is not a single step: if the move then fails, the destination is
            // already gone, and a retry runs both steps again.
            if (overwrite && File.Exists(destination))
                File.Delete(destination);
            File.Move(source, destination);
        });

    /// <summary>Deletes a file, tolerating read-only flags and transient locks.</summary>
    public static void Delete(string path) =>
        Retry(() =>
        {
            // A missing file is not an error, so deleting twice or deleting a path that never
            // existed succeeds quietly.
            if (File.Exists(path))
            {
                ClearReadOnly(path);
                File.Delete(path);
            }
        });

    /// <summary>Moves a directory (with retry). Used to retire a version directory instantly.</summary>
    public static void MoveDirectory(string source, string destination, bool overwrite = true) =>
        Retry(() =>
        {
            // An existing destination tree is removed first because Directory.Move fails when the
            // target exists.
            if (overwrite && Directory.Exists(destination))
                DeleteDirectory(destination);
            Directory.Move(source, destination);
        });

    /// <summary>Recursively deletes a directory, resetting read-only attributes first.</summary>
    public static void DeleteDirectory(string path) =>
        Retry(() =>
        {
            if (Directory.Exists(path))
            {
                var root = new DirectoryInfo(path);
                // Attributes are cleared on every entry first, because Directory.Delete fails on
                // read-only files; directories keep their Hidden and System flags.
                foreach (var entry in root.EnumerateFileSystemInfos("*", SearchOption.AllDirectories))
                    entry.Attributes = entry.Attributes.HasFlag(FileAttributes.Directory)
                        ? entry.Attributes & ~FileAttributes.ReadOnly
                        : entry.Attributes & ~(FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System);
                Directory.Delete(path, recursive: true);
            }
        });

    /// <summary>
    /// Failures are swallowed so the following delete raises the real error, which Retry can then
    /// classify.
    /// </summary>
    private static void ClearReadOnly(string path)
    {
        try
        {
            var attrs = File.GetAttributes(path);
            if (attrs.HasFlag(FileAttributes.ReadOnly))
                File.SetAttributes(path, attrs & ~FileAttributes.ReadOnly);
        }
        catch
        {
            // best effort
        }
    }

    private static void Retry(Action action)
    {
        // The catch filter lets non-transient errors, and transient ones after the last retry,
        // propagate with their original stack.
        for (int attempt = 0; ; attempt++)
        {
            try
            {
                action();
                return;
            }
            catch (Exception ex) when (IsTransient(ex) && attempt < RetryCount)
            {
                // The index is clamped so the last delay, 5000 ms, would repeat if RetryCount grew
                // past the table length.
                Thread.Sleep(BackoffMs[Math.Min(attempt, BackoffMs.Length - 1)]);
            }
        }
    }
}
