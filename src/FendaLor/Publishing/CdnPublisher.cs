/*
 * Writes signed manifests as JSON files under a local CDN root, mapping slash-separated keys to
 * file paths. Releases and configs each go to a sequence-numbered file and to a fixed latest key.
 */
using System.Text;
using FendaLor.Crypto;
using FendaLor.Integrity;
using FendaLor.Manifests;
using FendaLor.Versioning;

namespace FendaLor.Publishing;

public sealed class CdnIndex
{
    private readonly string _root;
    public CdnIndex(string cdnRoot) => _root = cdnRoot;
}

public sealed class CdnPublisher
{
    private readonly string _root;

    public CdnPublisher(string cdnRoot) => _root = cdnRoot;

    public void PublishRelease(ReleaseManifest signedRelease)
    {
        // The sequence is zero-padded to eight digits, so 42 becomes "00000042.json" and names
        // sort by sequence; this copy is written before latest.
        WriteText($"v1/releases/{signedRelease.ReleaseSeq:D8}.json", signedRelease.ToJson());
        WriteText("v1/releases/latest.json", signedRelease.ToJson());
    }

    public void PublishBootstrapperManifest(BootstrapperManifest signedBoot) => WriteText("v1/bootstrapper/latest.json", signedBoot.ToJson());

    public void PublishConfig(ConfigManifest signedConfig)
    {
        WriteText($"v1/config/{signedConfig.Seq:D8}.json", signedConfig.ToJson());
        WriteText(CdnKeys.Config, signedConfig.ToJson());
    }

    /// <summary>
    /// Keys use '/' on every OS. Missing folders are created, existing files are overwritten, and
    /// text is written as UTF-8 without a byte-order mark.
    /// </summary>
    private void WriteText(string key, string text)
    {
        var path = Path.Combine(_root, key.Replace('/', Path.DirectorySeparatorChar));
        var dir = Path.GetDirectoryName(path)!;
        Directory.CreateDirectory(dir);
        File.WriteAllText(path, text, new UTF8Encoding(false));
    }
}

public sealed record PackedPackage(
    PackageManifest Manifest,
    IReadOnlyDictionary<string, byte[]> Chunks);
