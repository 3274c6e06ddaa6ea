/*
 * Resolves a channel's release metadata. The options supply seed hosts, pinned keys, scheme,
 * region and a signature switch. ResolveAsync builds a mirror content source for the requested
 * channel and fetches three metadata files in a fixed order: config, release, then bootstrapper.
 * Each is parsed by ManifestLoader, and all three are returned with that content source in a
 * ResolvedRelease.
 */
using FendaLor.Content;
using FendaLor.Crypto;
using FendaLor.Fs;
using FendaLor.Manifests;
using FendaLor.Publishing;
using Serilog;

namespace FendaLor.Engine;

/// <summary>
/// SeedHosts and PinnedKeys are required members and must be set in the initializer. Signatures are
/// required unless RequireSignatures is set to false, in which case the content source gets
/// ContentPolicy.DevelopmentInsecure.
/// </summary>
public sealed record GalralorClientOptions
{
    public required IReadOnlyList<string> SeedHosts { get; init; }
    public required IReadOnlyDictionary<string, byte[]> PinnedKeys { get; init; }
    public string Scheme { get; init; } = MirrorContentSource.Scheme;
    public string Region { get; init; } = "eu";
    public bool RequireSignatures { get; init; } = true;

    public GalralorClientOptions() { }
}

public sealed class GalralorClient
{
    private readonly GalralorClientOptions _options;
    private readonly HttpClient _http;
    private readonly ILogger _log;

    public GalralorClient(GalralorClientOptions options, HttpClient http, ILogger? log = null)
    {
        _options = options;
        _http = http;
        _log = log ?? LoggingSetup.Create();
    }

    /// <summary>Resolve config → version → bootstrap for a channel, verifying signatures and pins.</summary>
    public async Task<ResolvedRelease> ResolveAsync(string channel, CancellationToken ct = default)
    {
        // Single-channel mode: the empty string is the alias for "the one channel".
        bool isDefaultChannel = channel.Length == 0;

        // A new content source is built on each call, so state from an earlier resolve is not
        // reused. An empty channel string sets defaultChannel to true.
        var content = new MirrorContentSource(_options.Scheme, _options.Region, _options.SeedHosts,
            _options.PinnedKeys, channel, _http,
            _options.RequireSignatures ? ContentPolicy.None : ContentPolicy.DevelopmentInsecure,
            defaultChannel: isDefaultChannel);

        // Stage 0: signed config establishes trust parameters.
        var config = ManifestLoader.ConfigManifest(await content.GetMetadataBytesAsync(
            CdnKeys.Config, ct).ConfigureAwait(false));

        // Stage 1: current release
        var release = ManifestLoader.ReleaseManifest(await content.GetMetadataBytesAsync(
            GalralorMirrorLayout.ReleaseFile, ct).ConfigureAwait(false));

        // Stage 2: bootstrapper
        var bootstrapper = ManifestLoader.BootstrapperManifest(await content.GetMetadataBytesAsync(
            GalralorMirrorLayout.BootstrapperFile, ct).ConfigureAwait(false));

        return new ResolvedRelease(content, config, release, bootstrapper);
    }
}
