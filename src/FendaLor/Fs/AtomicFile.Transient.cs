namespace FendaLor.Fs;

public static partial class AtomicFile
{
    /// <summary>Win32 codes of a sharing or lock violation, carried in the low word of HResult.</summary>
    private const int SharingViolation = 32;
    private const int LockViolation = 33;

    /// <summary>
    /// True for a failure that goes away once another process lets go of the file: a sharing or
    /// lock violation. A missing file, a missing folder or a refused access is not transient.
    /// </summary>
    public static bool IsTransient(Exception ex) =>
        ex is IOException and not FileNotFoundException and not DirectoryNotFoundException
        && (ex.HResult & 0xFFFF) is SharingViolation or LockViolation;
}
