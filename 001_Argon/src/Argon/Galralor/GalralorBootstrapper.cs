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

    public InstallPaths Paths { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    public ReleaseManifest Release { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    public BootstrapperManifest Bootstrapper { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    public IContentSource Content { [MethodImpl(MethodImplOptions.NoInlining)] get; }

    /// <summary>
    /// Private, so instances come only from inside this class.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private GalralorBootstrapper(ResolvedRelease resolved, InstallPaths paths,
        StateStore state, RecoveryService recovery, SelfUpdater selfUpdater, Serilog.ILogger log) { }
}
