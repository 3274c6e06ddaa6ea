using FendaLor.Fs;

namespace FendaLor.Integrity;

/// <summary>
/// Single-file steps of a transaction, each leaving either the old or the new file in place.
/// </summary>
public static class IoAtomic
{
    /// <summary>
    /// Puts the staged file at target, keeping the old target as backup when there was one.
    /// </summary>
    public static void ReplaceAtomic(string target, string staged, string backup)
    {
        if (File.Exists(target))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(backup))!);
            File.Replace(staged, target, backup, ignoreMetadataErrors: true);
        }
        else
        {
            AtomicFile.Move(staged, target);
        }
    }

    public static void DeleteIfExists(string path) => AtomicFile.Delete(path);

    /// <summary>
    /// Copies beside the destination first, then moves the copy into place.
    /// </summary>
    public static void CopyAtomic(string source, string destination)
    {
        string tmp = destination + ".tmp";
        File.Copy(source, tmp, overwrite: true);
        AtomicFile.Move(tmp, destination);
    }
}
