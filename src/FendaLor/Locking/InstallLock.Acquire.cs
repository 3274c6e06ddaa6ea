namespace FendaLor.Locking;

public sealed partial class InstallLock
{
    /// <summary>
    /// How long an install waits for another one holding the lock before it gives up.
    /// </summary>
    public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Takes the lock file exclusively, retrying while another holder has it; throws
    /// <see cref="TimeoutException" /> when the timeout passes first.
    /// </summary>
    public static InstallLock Acquire(string lockFile, TimeSpan timeout, CancellationToken ct = default)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(lockFile))!);
        var deadline = DateTime.UtcNow + timeout;
        while (true)
        {
            try
            {
                return new InstallLock(new FileStream(lockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None));
            }
            catch (IOException) when (DateTime.UtcNow < deadline)
            {
                Task.Delay(100, ct).GetAwaiter().GetResult();
            }
            catch (IOException ex)
            {
                throw new TimeoutException($"Install lock {lockFile} is held by another install.", ex);
            }
        }
    }
}
