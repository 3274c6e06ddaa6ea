/*
 * Zips an app folder into a CDN folder and publishes a signed release for it. The archive's key,
 * SHA-256 and size go into one ArtifactRef, which both the release and the bootstrapper manifests
 * reference. The release, bootstrapper and config manifests share one sequence number and
 * timestamp, and each is signed with the same private key under KeyId before CdnPublisher writes
 * it. The matching public key, seed host and channel then go into installer.json, one folder above
 * the CDN folder. Main supplies defaults for the optional arguments, and Publish returns the
 * runtime config and release so callers can check them.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using FendaLor.Crypto;
using FendaLor.Manifests;
using FendaLor.Publishing;

namespace PublishRelease;

/// <summary>
/// Publishes a folder (an app bundle) as a release into a CDN folder: the folder zipped as the
/// release's macApp archive, and config, release and bootstrapper manifests signed with a new
/// Ed25519 key. Writes the matching installer.json beside the CDN folder.
/// Usage: PublishRelease APP_FOLDER CDN_FOLDER [PORT] [CHANNEL] [VERSION]
/// </summary>
public static class Program
{
    /// <summary>
    /// The same id goes into every signature, the config's key list and the installer's key map, so
    /// all three name one key.
    /// </summary>
    public const string KeyId = "example";

    public static int Main(string[] args)
    {
        // With fewer than two arguments Main prints usage and exits with code 2. Missing optional
        // arguments default to port 8080, channel "stable" and version "1.0.0".
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: PublishRelease APP_FOLDER CDN_FOLDER [PORT] [CHANNEL] [VERSION]");
            return 2;
        }
        string host = $"127.0.0.1:{(args.Length > 2 ? args[2] : "8080")}";
        // A new key pair is generated on every run, so each run's installer.json pins only that
        // run's public key.
        var (config, release) = Publish(args[0], args[1], host, args.Length > 3 ? args[3] : "stable",
            args.Length > 4 ? args[4] : "1.0.0", ManifestSigning.GenerateKeyPair());
        // Publish always sets MacApp, so the null-forgiving operator holds here.
        Console.WriteLine($"Published release {release.ReleaseId} ({release.MacApp!.BundleName} {release.MacApp.Version}) "
            + $"on channel '{release.Channel}' into {Path.GetFullPath(args[1])}");
        Console.WriteLine($"Installer config for http://{config.SeedHosts[0]}: {InstallerConfigPath(args[1])}");
        return 0;
    }

    /// <summary>
    /// A named channel is published into its own folder under the CDN folder; the empty channel
    /// into the CDN folder itself.
    /// </summary>
    public static (InstallerRuntimeConfig Config, ReleaseManifest Release) Publish(string appFolder, string cdnDir,
        string seedHost, string channel, string version, (byte[] PrivateKey, byte[] PublicKey) key)
    {
        // Example: channel "stable" with bundle "App.app" and version "1.0.0" gives the key
        // "stable/v1/artifacts/App.app-1.0.0.zip". The empty channel drops the prefix.
        string prefix = channel.Length == 0 ? "" : channel + "/";
        // Trimming first matters: for "/x/App.app/", GetFileName would otherwise return an empty
        // name.
        string bundleName = Path.GetFileName(Path.TrimEndingDirectorySeparator(Path.GetFullPath(appFolder)));
        string archiveKey = $"{prefix}v1/artifacts/{bundleName}-{version}.zip";
        string archive = Path.Combine(cdnDir, archiveKey);
        Directory.CreateDirectory(Path.GetDirectoryName(archive)!);
        // CreateFromDirectory throws if the archive already exists, so a leftover from an earlier
        // publish of the same version is removed first.
        File.Delete(archive);
        // includeBaseDirectory puts the bundle folder itself at the zip root, as App.app/...
        ZipFile.CreateFromDirectory(appFolder, archive, CompressionLevel.Optimal, includeBaseDirectory: true);
        // The hash and length are read back from the written file, so they describe exactly the
        // bytes the CDN serves.
        var artifact = new ArtifactRef(archiveKey, Convert.ToHexStringLower(SHA256.HashData(File.ReadAllBytes(archive))),
            new FileInfo(archive).Length);

        // The sequence is Unix seconds, so two publishes within the same second get the same seq.
        long seq = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string createdAt = DateTimeOffset.UtcNow.ToString("o");
        // Path.Combine with the empty channel returns cdnDir itself. This matches
        // GalralorMirrorLayout, which reads the empty channel from the mirror root.
        var publisher = new CdnPublisher(Path.Combine(cdnDir, channel));

        // The release id is channel-version-seq, for example "stable-1.0.0-42".
        var release = new ReleaseManifest(1, channel, seq, $"{channel}-{version}-{seq}", createdAt, [],
            MacApp: new MonolithRef(artifact, bundleName, version));
        // The signature is computed over the JSON of the record before Signature is set, and only
        // then attached with a with-expression.
        release = release with { Signature = ManifestSigning.Sign(release.ToJson(), KeyId, key.PrivateKey) };
        publisher.PublishRelease(release);

        // The same archive is given both as the positional artifact and as MacFull.
        var boot = new BootstrapperManifest(1, channel, seq, version, createdAt, artifact, MacFull: artifact);
        publisher.PublishBootstrapperManifest(boot with { Signature = ManifestSigning.Sign(boot.ToJson(), KeyId, key.PrivateKey) });

        string publicKey = Convert.ToBase64String(key.PublicKey);
        // Seq is set in the initializer, so it is already part of the JSON that gets signed below.
        var config = new ConfigManifest(1, [new MirrorEntry(seedHost, Scheme: "http")],
            new Dictionary<string, string> { [channel] = version },
            [new PublicKeyEntry(KeyId, ManifestSigning.Algorithm, publicKey)], "0.1.0") { Seq = seq };
        publisher.PublishConfig(config with { Signature = ManifestSigning.Sign(config.ToJson(), KeyId, key.PrivateKey) });

        // The "http" scheme matches the scheme of the config's mirror entry.
        var runtime = new InstallerRuntimeConfig([seedHost], new Dictionary<string, string> { [KeyId] = publicKey },
            "Galralor.Bootstrapper.exe", channel, "http");
        File.WriteAllBytes(InstallerConfigPath(cdnDir),
            JsonSerializer.SerializeToUtf8Bytes(runtime, GalralorJsonContext.Default.InstallerRuntimeConfig));
        return (runtime, release);
    }

    /// <summary>
    /// Example: "/tmp/cdn/" gives "/tmp/installer.json". Without the trim, the trailing separator
    /// would make GetDirectoryName return "/tmp/cdn" itself.
    /// </summary>
    private static string InstallerConfigPath(string cdnDir) =>
        Path.Combine(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(Path.GetFullPath(cdnDir)))!, "installer.json");
}
