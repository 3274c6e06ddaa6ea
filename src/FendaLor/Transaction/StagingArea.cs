/*
 * Lays out per-transaction staged and backup folders under the control folder and writes staged
 * file bytes into the staged one.
 */
using FendaLor.Integrity;
using FendaLor.State;

namespace FendaLor.Transaction;

public sealed class StagingArea
{
    private readonly string _stagedDir;
    private readonly string _backupDir;

    public string StagedDir { get; }
    public string BackupDir { get; }

    public StagingArea(InstallPaths paths, string txnId)
    {
        _stagedDir = Path.Combine(paths.ControlDir, "staged", txnId);
        _backupDir = Path.Combine(paths.ControlDir, "backup", txnId);
        StagedDir = _stagedDir;
        BackupDir = _backupDir;
    }

    public void WriteStaged(string token, byte[] bytes)
    {
        // Drops the first seven characters of the token and turns backslashes into the platform
        // separator. A token shorter than seven characters throws, and FileMode.Create overwrites
        // an existing staged file.
        var rel = token[7..].Replace('\\', Path.DirectorySeparatorChar);
        var path = Path.Combine(_stagedDir, rel);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        using var fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
        fs.Write(bytes);
    }
}
