namespace FendaLor.Abstractions;

/// <summary>
///     Seam between the publisher's zipping step and an installer's unzipping step.
/// </summary>
public interface IArchiveExtractor
{
    /// <summary>
    /// Implementations should honour the token.
    /// </summary>
    Task  ExtractAsync(string archivePath, string destinationDir, CancellationToken ct = default);
}
