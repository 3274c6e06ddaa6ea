/*
 * Bundles the content source with the three parsed manifests from one GalralorClient.ResolveAsync
 * call.
 */
using FendaLor.Abstractions;
using FendaLor.Fs;
using FendaLor.Locking;
using FendaLor.Manifests;
using FendaLor.State;
using FendaLor.Transaction;
using Serilog;

namespace FendaLor.Engine;

public sealed record ResolvedRelease(
    IContentSource Content,
    ConfigManifest Config,
    ReleaseManifest Release,
    BootstrapperManifest Bootstrapper);
