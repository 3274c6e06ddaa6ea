using System.Runtime.CompilerServices;
using System.Net.Http;
using FendaLor.Abstractions;
using FendaLor.Engine;
using FendaLor.Manifests;
using FendaLor.State;
using FendaLor.Transaction;

namespace Argon.Galralor;

/// <summary>
/// Install-time wiring: resolved release, install state, recovery and self-update.
/// </summary>
public sealed class GalralorBootstrapper
{
    /// <summary>
    /// The release the bootstrapper was built from; Release and Bootstrapper come from it.
    /// </summary>
    private readonly ResolvedRelease _resolved;
    private readonly StateStore _state;
    private readonly RecoveryService _recovery;
    private readonly SelfUpdater _selfUpdater;
    private readonly Serilog.ILogger _log;
    /// <summary>
    /// Kept separately from the public Paths property, which has its own backing store.
    /// </summary>
    private readonly InstallPaths _paths;
    private static readonly GalralorBootstrapper Instance = new();
    private Task? _initRun;

    public InstallPaths Paths { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    public ReleaseManifest Release { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    public BootstrapperManifest Bootstrapper { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    public IContentSource Content { [MethodImpl(MethodImplOptions.NoInlining)] get; }

    /// <summary>
    /// Private, so instances come only from inside this class.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private GalralorBootstrapper(ResolvedRelease resolved, InstallPaths paths,
        StateStore state, RecoveryService recovery, SelfUpdater selfUpdater, Serilog.ILogger log)
    {
        _resolved = resolved;
        _paths = Paths = paths;
        _state = state;
        _recovery = recovery;
        _selfUpdater = selfUpdater;
        _log = log;
        Release = resolved.Release;
        Bootstrapper = resolved.Bootstrapper;
        Content = resolved.Content;
    }

    /// <summary>
    /// The process-wide instance that runs the init; the session's bootstrapper comes from the constructor above.
    /// </summary>
#pragma warning disable CS8618
    private GalralorBootstrapper() { }
#pragma warning restore CS8618

    public static GalralorBootstrapper GetInstance() => Instance;

    /// <summary>
    /// Started once; awaiting it again gives the same run. A failure is logged and shown on the error page, and
    /// leaves GalralorSession.Current unset.
    /// </summary>
    public Task RunInitProcedureAsync()
    {
        lock (this) return _initRun ??= Task.Run(InitAsync);
    }

    private static async Task InitAsync()
    {
        Serilog.ILogger log = Serilog.Log.Logger;
        try
        {
            var runtime = InstallerRuntimeConfig.Load();
            var paths = new InstallPaths(StatePaths.Default.State, runtime.BootstrapperFileName);
            log = LoggingSetup.Create(paths.LogPath);
            var resolved = await new GalralorClient(new GalralorClientOptions
            {
                SeedHosts = GalralorSettings.SeedHosts,
                PinnedKeys = runtime.PinnedKeys.ToDictionary(k => k.Key, k => Convert.FromBase64String(k.Value)),
                Scheme = runtime.Scheme,
            }, new HttpClient(), log).ResolveAsync(GalralorSettings.Channel);
            var selfUpdater = new SelfUpdater(paths, resolved.Content, log);
            selfUpdater.CleanupOld();
            var state = new StateStore(paths);
            GalralorSession.Current = new GalralorBootstrapper(resolved, paths, state,
                new RecoveryService(paths, state, log), selfUpdater, log);
            log.Information("Resolved release {Release} for channel {Channel}", resolved.Release.ReleaseId, GalralorSettings.Channel);
        }
        catch (Exception e)
        {
            log.Error(e, "Installer init failed");
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => Argon.ErrorThrow.Throw(e));
        }
    }

    /// <summary>
    /// Installs the resolved release's macOS app, then runs the macOS integration steps.
    /// </summary>
    public async Task InstallAsync(IProgress<UpdateProgress> progress)
    {
        await new MonolithInstaller(_paths, Content, _state, _recovery, DefaultExtractors.ForHost(), _log)
            .InstallAsync(Release, progress);
        MacIntegration.AfterInstall(_paths, _log);
    }
}
