using System.Runtime.InteropServices;
using FendaLor.Abstractions;
using FendaLor.Fs;
using FendaLor.Locking;
using FendaLor.Manifests;
using FendaLor.Process;
using FendaLor.State;
using FendaLor.Transaction;
using Serilog;

namespace FendaLor.Engine;

public sealed record BootstrapOptions
{
    /// <summary>
    /// Defaults to off, so a downgrade to a pinned older version has to be requested explicitly.
    /// </summary>
    public bool AllowRollback { get; init; } = false;
    public TimeSpan LockTimeout { get; init; } = InstallLock.DefaultTimeout;

    public BootstrapOptions() { }
}

public sealed class BootstrapFlow
{
    /// <summary>
    /// Evaluated once per process; the platform cannot change while it runs.
    /// </summary>
    private static readonly bool IsMac = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

    private readonly InstallPaths _paths;
    private readonly IContentSource _content;
    private readonly StateStore _state;
    private readonly RecoveryService _recovery;
    private readonly SelfUpdater _selfUpdater;
    private readonly IProcessRunner _runner;
    private readonly IArchiveExtractor _extractor;
    private readonly ILogger _log;
    private readonly IClock _clock;

    public BootstrapFlow(InstallPaths paths, IContentSource content, StateStore state,
        RecoveryService recovery, SelfUpdater selfUpdater, IProcessRunner runner,
        ILogger? log = null, IClock? clock = null, IArchiveExtractor? extractor = null)
    {
        _paths = paths;
        _content = content;
        _state = state;
        _recovery = recovery;
        _selfUpdater = selfUpdater;
        _runner = runner;
        // With no logger given, each flow builds its own logger on the install's log path.
        _log = log ?? LoggingSetup.Create(paths.LogPath);
        _clock = clock ?? new SystemClock();
        _extractor = extractor ?? DefaultExtractors.ForHost();
    }
}

public sealed class SelfUpdater
{
    private static readonly bool IsMac = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

    private readonly InstallPaths _paths;
    private readonly IContentSource _content;
    private readonly IArchiveExtractor _extractor;
    private readonly ILogger _log;

    public SelfUpdater(InstallPaths paths, IContentSource content, ILogger? log = null,
        IArchiveExtractor? extractor = null)
    {
        _paths = paths;
        _content = content;
        _log = log ?? LoggingSetup.Create(paths.LogPath);
        _extractor = extractor ?? DefaultExtractors.ForHost();
    }

    /// <summary>
    /// Deletes a .bootstrap.old left behind by the previous bootstrapper run. Must run at
    /// startup before the new copy, because the old exe is locked while it is running.
    /// </summary>
    public void CleanupOld()
    {
        // Only the application base directory is scanned, so leftovers elsewhere are not removed.
        foreach (string leftover in Directory.EnumerateFiles(AppContext.BaseDirectory, "*.bootstrap.old"))
        {
            try
            {
                AtomicFile.Delete(leftover);
                _log.Information("Removed leftover old bootstrapper {File}", leftover);
            }
            catch (Exception ex)
            {
                // A failed delete is logged and skipped so one locked leftover does not stop
                // startup; the next run tries again.
                _log.Warning("Could not remove old bootstrapper {File}: {Error}", leftover, ex.Message);
            }
        }
    }

    /// <summary>
    /// Stages and applies a verified new bootstrapper. The running process cannot overwrite
    /// its own exe on Windows, so the swap is: stage new next to current → rename current to
    /// <c>.bootstrap.old</c> → rename staged into place → relaunch → new process cleans up
    /// the old file on startup.
    /// </summary>
    public void Swap()
    {
        // macOS replaces the whole bundle instead of renaming the executable, so the Windows
        // rename steps below never run there.
        if (IsMac)
        {
            SwapMacBundle();
            return;
        }

        // The staged file must already exist beside the current executable; this method only
        // renames and never downloads.
        string staged = _paths.BootstrapperExe + ".bootstrap.new";
        string old = _paths.BootstrapperExe + ".bootstrap.old";

        _log.Information("Staging bootstrapper swap: {Staged}", staged);

        // An old file still here would make the rename of the running exe fail, since Move deletes
        // an existing destination first.
        if (File.Exists(old)) AtomicFile.Delete(old);                 // may linger from this run
        // Windows allows renaming a running exe but not overwriting it; this frees the expected
        // name for the new copy.
        AtomicFile.Move(_paths.BootstrapperExe, old);                    // rename running exe → old
        try
        {
            AtomicFile.Move(staged, _paths.BootstrapperExe);             // rename new → expected name
            _log.Information("Bootstrapper swap complete; new binary in place");
        }
        catch
        {
            // Roll back: restore the running exe so the next launch still works.
            try { AtomicFile.Move(old, _paths.BootstrapperExe); } catch { }
            // Rethrown after the restore attempt so the caller still sees the original failure
            // even if the rollback also failed.
            throw;
        }
    }

    /// <summary>
    /// macOS self-update is a WHOLE-BUNDLE swap, never a bare-binary rename (that silently breaks
    /// codesign + Gatekeeper). The verified self-update content is an extracted FendaLor.app:
    /// stage it beside the running bundle on the same volume, then atomically exchange. The running
    /// process (whose pages are mapped out of the old file) is untouched.
    /// </summary>
    private void SwapMacBundle()
    {
        // Both values are asserted non-null; on macOS this code requires the process to be running
        // from inside a bundle.
        string liveBundle = AppHost.MacBundlePath!;
        string parent = Path.GetDirectoryName(liveBundle)!;
        string stagedBundle = Path.Combine(parent, ".FendaLor.app.staged");
        string oldBundle = Path.Combine(parent, AppHost.MacCardinalBundleName + ".old");

        _log.Information("Staging macOS bundle swap: {Staged}", stagedBundle);

        // Replace any leftover from a previous attempt. Read-only files inside an .app subtree
        // would make Directory.Delete fail.
        if (Directory.Exists(oldBundle)) AtomicFile.DeleteDirectory(oldBundle);

        // Rollback happens only once the live bundle has been moved away; if the first move fails,
        // nothing is restored.
        bool backedUpOld = false;
        try
        {
            _log.Information("Backing up running bundle to {Old}", oldBundle);
            Directory.Move(liveBundle, oldBundle);
            backedUpOld = true;

            _log.Information("Promoting staged bundle into place");
            Directory.Move(stagedBundle, liveBundle);

            // The executable bit is set again after promotion so the new bundle can start even if
            // extraction dropped the mode.
            AppHost.TrySetExecutableFlag(AppHost.StableExecutablePath);

            _log.Information("Bundle swap complete. Old bundle preserved at {Old}", oldBundle);
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Bundle swap failed");
            if (backedUpOld)
            {
                // This restore is not wrapped in a try, so if it throws, that exception replaces
                // the original one.
                Directory.Move(oldBundle, liveBundle); // restore running bundle
                _log.Warning("Restored running bundle at {Path}", liveBundle);
            }
            throw;
        }
    }

    private sealed class ContentProgressAdapter : IProgress<ContentProgress>
    {
        private IProgress<UpdateProgress> _outer;
        private long _fallbackTotal;

        public ContentProgressAdapter(IProgress<UpdateProgress> outer, long fallbackTotal)
        {
            _outer = outer;
            _fallbackTotal = fallbackTotal;
        }

        public void Report(ContentProgress p)
        {
            // The reported size is used when it is positive; otherwise the expected size is used,
            // and 0 or less in both means unknown.
            long? total = p.TotalBytes is > 0 ? p.TotalBytes : _fallbackTotal > 0 ? _fallbackTotal : null;
            _outer.Report(new UpdateProgress(
                UpdateProgress.Download, p.Item, p.BytesReceived, total,
                total is > 0 ? (double)p.BytesReceived / total.Value : null));
        }
    }
}
