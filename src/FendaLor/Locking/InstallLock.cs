using System;
using System.IO;

namespace FendaLor.Locking;

/// <summary>
/// An exclusive filesystem lock for install/upgrade operations.
/// The lock is held while the underlying file stream is open.
/// </summary>
public sealed partial class InstallLock : IDisposable
{
    /// <summary>
    /// The lock lasts exactly as long as this stream stays open; disposing it releases the install.
    /// </summary>
    private readonly FileStream _stream;

    private InstallLock(FileStream stream)
    {
        _stream = stream;
    }

    /// <summary>
    /// Closing the stream releases the lock; disposal is the only release path.
    /// </summary>
    public void Dispose()
    {
        _stream.Dispose();
    }
}
