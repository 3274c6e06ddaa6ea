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
