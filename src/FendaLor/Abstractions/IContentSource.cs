namespace FendaLor.Abstractions;

/// <summary>
///     Launcher-agnostic content reads.
/// </summary>
public interface IContentSource
{
    /// <summary>Small in-memory read (manifests, config, index).</summary>
    Task<byte[]>  GetBytesAsync(string key, CancellationToken ct = default);

    /// <summary>
    /// Streams the content for key to destinationPath; a non-null expectedSha256 asks for a SHA-256
    /// check.
    /// </summary>
    Task  DownloadToFileAsync(
        string                      key,
        string                      destinationPath,
        string?                     expectedSha256 = null,
        IProgress<ContentProgress>? progress = null,
        CancellationToken           ct = default);
}

/// <summary>
/// One progress report of a content read; TotalBytes is null when the size is unknown.
/// </summary>
public sealed record ContentProgress(long BytesReceived, long? TotalBytes, string? Item = null);
