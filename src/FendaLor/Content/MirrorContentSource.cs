using FendaLor.Abstractions;
using FendaLor.Crypto;

namespace FendaLor.Content;

/// <summary>
/// None relaxes nothing: every manifest must carry a valid signature by a pinned key.
/// DevelopmentInsecure accepts manifests without checking their signatures.
/// </summary>
public enum ContentPolicy
{
    None,
    DevelopmentInsecure
}

/// <summary>
/// Where a channel's manifests sit on a mirror. A named channel is a folder of its own; the
/// single-channel alias (the empty channel) uses the mirror root.
/// </summary>
public static class GalralorMirrorLayout
{
    public const string ReleaseFile = "v1/releases/latest.json";
    public const string BootstrapperFile = "v1/bootstrapper/latest.json";

    public static string Key(string channel, bool defaultChannel, string file) =>
        defaultChannel ? file : $"{channel}/{file}";
}

/// <summary>
/// Content read over HTTP from the seed hosts, trying each host in turn until one answers.
/// </summary>
public sealed class MirrorContentSource : IContentSource
{
    /// <summary>URL scheme used when none is configured.</summary>
    public const string Scheme = "https";

    private readonly string _scheme;
    private readonly string _region;
    private readonly IReadOnlyList<string> _seedHosts;
    private readonly IReadOnlyDictionary<string, byte[]> _pinnedKeys;
    private readonly string _channel;
    private readonly HttpClient _http;
    private readonly ContentPolicy _policy;
    private readonly bool _defaultChannel;

    public MirrorContentSource(string scheme, string region, IReadOnlyList<string> seedHosts,
        IReadOnlyDictionary<string, byte[]> pinnedKeys, string channel, HttpClient http,
        ContentPolicy policy, bool defaultChannel = false)
    {
        _scheme = scheme;
        _region = region;
        _seedHosts = seedHosts;
        _pinnedKeys = pinnedKeys;
        _channel = channel;
        _http = http;
        _policy = policy;
        _defaultChannel = defaultChannel;
    }

    public Task<byte[]> GetBytesAsync(string key, CancellationToken ct = default) =>
        FromMirrorsAsync(key, url => _http.GetByteArrayAsync(url, ct));

    /// <summary>
    /// Reads one of the channel's manifests and checks its signature unless the policy is
    /// DevelopmentInsecure.
    /// </summary>
    public async Task<byte[]> GetMetadataBytesAsync(string file, CancellationToken ct = default)
    {
        byte[] bytes = await GetBytesAsync(GalralorMirrorLayout.Key(_channel, _defaultChannel, file), ct)
            .ConfigureAwait(false);
        if (_policy != ContentPolicy.DevelopmentInsecure)
            ManifestSigning.Verify(bytes, _pinnedKeys);
        return bytes;
    }

    public Task DownloadToFileAsync(string key, string destinationPath, string? expectedSha256 = null,
        IProgress<ContentProgress>? progress = null, CancellationToken ct = default) =>
        FromMirrorsAsync(key, async url =>
        {
            using var response = await _http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct)
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            await using var body = await response.Content.ReadAsStreamAsync(ct).ConfigureAwait(false);
            return await ContentDownload.DownloadStreamToFileAsync(destinationPath, ct, progress,
                response.Content.Headers.ContentLength, body, expectedSha256).ConfigureAwait(false);
        });

    /// <summary>A host that cannot be reached or answers with an error passes the key to the next.</summary>
    private async Task<T> FromMirrorsAsync<T>(string key, Func<string, Task<T>> fetch)
    {
        var failures = new List<Exception>();
        foreach (string host in _seedHosts)
        {
            try
            {
                return await fetch($"{_scheme}://{host}/{key}").ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                failures.Add(ex);
            }
        }
        throw new AggregateException($"No seed host served '{key}'.", failures);
    }
}
