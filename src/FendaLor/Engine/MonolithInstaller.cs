using FendaLor.Abstractions;
using FendaLor.Diff;
using FendaLor.Fs;
using FendaLor.Locking;
using FendaLor.Manifests;
using FendaLor.Process;
using FendaLor.State;
using FendaLor.Transaction;
using Serilog;

namespace FendaLor.Engine;

/// <summary>
/// Monolith install/update engine. Downloads the version archive, verifies its aggregate SHA256
/// against the manifest, extracts it into a staging dir, then promotes the staging dir to the
/// versions dir. There is no per-file diff: the archive is the unit.
/// </summary>
public sealed class MonolithInstaller
{
    /// <summary>Companion of <c>"@client"</c>: content the consumer's own platform decision handles, this one unconditionally.</summary>
    public const string MacAppPackage = "@macapp";

    private readonly InstallPaths _paths;
    private readonly IContentSource _content;
    private readonly StateStore _state;
    private readonly RecoveryService _recovery;
    private readonly IArchiveExtractor _extractor;
    private readonly ILogger _log;
    private readonly IClock _clock;

    public MonolithInstaller(InstallPaths paths, IContentSource content, StateStore state,
        RecoveryService recovery, IArchiveExtractor extractor, ILogger? log = null, IClock? clock = null)
    {
        _paths = paths;
        _content = content;
        _state = state;
        _recovery = recovery;
        _extractor = extractor;
        _log = log ?? LoggingSetup.Create(paths.LogPath);
        _clock = clock ?? new SystemClock();
    }

    /// <summary>
    /// Installs the release's macOS app under the install lock into
    /// <c>versions/&lt;version&gt;</c> and records it in the install state. A download that fails
    /// its size or hash check promotes nothing and leaves the state as it was.
    /// </summary>
    public async Task<LocalInstallState> InstallAsync(ReleaseManifest release,
        IProgress<UpdateProgress>? progress = null, CancellationToken ct = default)
    {
        MonolithRef app = release.MacApp
            ?? throw new InvalidDataException($"Release {release.ReleaseId} has no macApp archive.");
        _paths.EnsureControlDirs();
        using var installLock = InstallLock.Acquire(_paths.LockFile, InstallLock.DefaultTimeout, ct);

        string txnId = Guid.NewGuid().ToString("N");
        string archive = Path.Combine(_paths.ControlDir, "updates", txnId + ".zip");
        string staging = Path.Combine(_paths.ControlDir, "staged", txnId);
        string versionDir = Path.Combine(_paths.Root, "versions", app.Version);
        try
        {
            _log.Information("Downloading {Bundle} {Version} of release {Release}", app.BundleName, app.Version, release.ReleaseId);
            await _content.DownloadToFileAsync(app.Artifact.Key, archive, app.Artifact.Hash,
                progress is null ? null : new DownloadProgressAdapter(progress, app.Artifact.Size), ct).ConfigureAwait(false);
            if (new FileInfo(archive).Length != app.Artifact.Size)
                throw new InvalidDataException($"Archive size {new FileInfo(archive).Length} differs from the manifest's {app.Artifact.Size}.");

            progress?.Report(new UpdateProgress(UpdateProgress.Install, app.BundleName));
            await _extractor.ExtractAsync(archive, staging, ct).ConfigureAwait(false);
            Directory.CreateDirectory(Path.GetDirectoryName(versionDir)!);
            AtomicFile.MoveDirectory(staging, versionDir);
            _log.Information("Promoted {Version} into {Dir}", app.Version, versionDir);

            LocalInstallState state = _state.Load();
            state.Channel = release.Channel;
            state.ReleaseSeq = release.ReleaseSeq;
            state.ReleaseId = release.ReleaseId;
            state.Packages[MacAppPackage] = new InstalledPackage(MacAppPackage, app.Version, app.Artifact.Hash);
            _state.Save(state);
            progress?.Report(new UpdateProgress(UpdateProgress.Done, app.BundleName));
            return state;
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Install of release {Release} failed", release.ReleaseId);
            throw;
        }
        finally
        {
            AtomicFile.Delete(archive);
            AtomicFile.DeleteDirectory(staging);
        }
    }

    /// <summary>
    /// When a host sends no length, the fallback total still gives a fraction, e.g. 50 MB received
    /// against a 200 MB fallback reports 0.25.
    /// </summary>
    private sealed class DownloadProgressAdapter : IProgress<ContentProgress>
    {
        private IProgress<UpdateProgress> _outer;
        private long _fallbackTotal;

        public DownloadProgressAdapter(IProgress<UpdateProgress> outer, long fallbackTotal)
        {
            _outer = outer;
            _fallbackTotal = fallbackTotal;
        }

        public void Report(ContentProgress p)
        {
            // With neither size positive, Fraction stays null so consumers show indeterminate
            // progress instead of dividing by zero.
            long? total = p.TotalBytes is > 0 ? p.TotalBytes : _fallbackTotal > 0 ? _fallbackTotal : null;
            _outer.Report(new UpdateProgress(
                UpdateProgress.Download, p.Item, p.BytesReceived, total,
                total is > 0 ? (double)p.BytesReceived / total.Value : null));
        }
    }
}
