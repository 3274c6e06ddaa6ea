/*
 * Copies a source stream into a newly created file in 64 KiB reads, reporting progress after each
 * write and hashing the bytes with SHA-256 as they pass when a hash is expected. After the copy it
 * rejects a byte count that differs from a given total, an empty body unless the path ends in
 * .json, and a hash mismatch, then returns the destination path.
 */
namespace FendaLor.Content;

using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using FendaLor.Abstractions;

/// <summary>Shared body read: copies a stream to a file, optionally checking its SHA-256.</summary>
public static class  ContentDownload
{
    public static async Task<string>  DownloadStreamToFileAsync(
        string           destinationPath,
        CancellationToken ct,
        IProgress<ContentProgress>? progress,
        long?            total,
        Stream           source,
        string?          expectedSha256 = null)
    {
        // Trimming and lowercasing accepts padded or uppercase hex; any length other than 64 is
        // rejected before the file is created.
        var expected = expectedSha256?.Trim().ToLowerInvariant();
        if (expected is not null && expected.Length != 64)
            throw new ArgumentException("Expected SHA-256 must be 64 hex chars.", nameof(expectedSha256));

        // The hasher exists only when a hash is expected, so every later use is null-guarded.
        using var sha = expected is not null
            ? IncrementalHash.CreateHash(HashAlgorithmName.SHA256)
            : null;
        progress?.Report(new ContentProgress(0L, total, destinationPath));

        byte[] buffer  = new byte[64 * 1024];
        long   written = 0L;

        await using FileStream dest = new(
            destinationPath,
            FileMode.Create,
            FileAccess.Write,
            FileShare.None,
            bufferSize: buffer.Length,
            useAsync: true);

        while (true) {
            int read;

            try {
                read = await source.ReadAsync(buffer.AsMemory(0, buffer.Length), ct)
                              .ConfigureAwait(false);
            } catch (IOException ex) {
                // Wraps read failures so the message names the file being written; cancellation
                // passes through unchanged.
                throw new IOException($"Stream read failed mid-body for {destinationPath}.", ex);
            }

            if (read == 0) break;
            sha?.AppendData(buffer, 0, read);
            await dest.WriteAsync(buffer.AsMemory(0, read), ct).ConfigureAwait(false);
            written += read;
            progress?.Report(new ContentProgress(written, total, destinationPath));
        }

        // A null total skips this check; for example, total 1000 with 998 bytes read throws.
        if (total is { } t && written != t) {
            throw new IOException(
                $"Content size mismatch while copying to {destinationPath}. Expected {t}, received {written}.");
        }

        if (!destinationPath.EndsWith(".json", StringComparison.OrdinalIgnoreCase)
            && written == 0L) {
            throw new IOException($"Zero-byte body for {destinationPath}.");
        }

        if (expected is not null) {
            // Lowercasing the computed hex matches the normalized expected value, so the
            // comparison ignores case.
            var actual = Convert.ToHexString(sha!.GetHashAndReset()).ToLowerInvariant();
            if (actual != expected)
                throw new InvalidDataException("SHA-256 mismatch for downloaded content.");
        }

        return destinationPath;
    }
}
