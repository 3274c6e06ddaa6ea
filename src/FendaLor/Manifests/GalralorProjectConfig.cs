/*
 * Maps the project's JSON settings onto a mutable object whose private fields carry the fallback
 * values. System.Text.Json calls a setter only for keys that are present, so a file holding just
 * "appName" keeps every other default.
 */
using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

/// <summary>
/// Project settings read from JSON; the defaults hold when a key is absent.
/// </summary>
public sealed class GalralorProjectConfig
{
    /// <summary>
    /// Empty by default, so a config without "appName" gives an empty name rather than null.
    /// </summary>
    private string _appName = "";
    /// <summary>
    /// Same default file name that InstallPaths uses when none is passed.
    /// </summary>
    private string _bootstrapperFileName = "bootstrapper.exe";
    private string _defaultChannel = "live";
    /// <summary>
    /// Collections start empty, not null, but an explicit JSON null still reaches the setter and
    /// stores null, so readers of Channels, SeedHosts or Mirrors can see null in that case.
    /// </summary>
    private List<string> _channels = [];
    private List<string> _seedHosts = [];
    private string _scheme = "https";
    private string _minBootstrapper = "0.1.0";
    private string _keyId = "";
    private string _publicKey = "";
    private List<MirrorEntry> _mirrors = [];
    /// <summary>
    /// Starts as an empty first argument with an empty collection, so a config without "launch"
    /// still has a non-null value.
    /// </summary>
    private LaunchSpec _launch = new("", []);
    private string _workerUrl = "";

    [JsonPropertyName("appName")]
    public string AppName { get => _appName; set => _appName = value; }
    [JsonPropertyName("bootstrapperFileName")]
    public string BootstrapperFileName { get => _bootstrapperFileName; set => _bootstrapperFileName = value; }
    [JsonPropertyName("defaultChannel")]
    public string DefaultChannel { get => _defaultChannel; set => _defaultChannel = value; }
    [JsonPropertyName("channels")]
    public List<string> Channels { get => _channels; set => _channels = value; }
    [JsonPropertyName("seedHosts")]
    public List<string> SeedHosts { get => _seedHosts; set => _seedHosts = value; }
    [JsonPropertyName("scheme")]
    public string Scheme { get => _scheme; set => _scheme = value; }
    [JsonPropertyName("minBootstrapper")]
    public string MinBootstrapper { get => _minBootstrapper; set => _minBootstrapper = value; }
    [JsonPropertyName("keyId")]
    public string KeyId { get => _keyId; set => _keyId = value; }
    [JsonPropertyName("publicKey")]
    public string PublicKey { get => _publicKey; set => _publicKey = value; }
    [JsonPropertyName("mirrors")]
    public List<MirrorEntry> Mirrors { get => _mirrors; set => _mirrors = value; }
    [JsonPropertyName("launch")]
    public LaunchSpec Launch { get => _launch; set => _launch = value; }
    [JsonPropertyName("workerUrl")]
    public string WorkerUrl { get => _workerUrl; set => _workerUrl = value; }
}
