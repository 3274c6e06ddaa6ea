using System.Text.Json.Serialization;

namespace FendaLor.Manifests;

/// <summary>
/// Project settings read from JSON; the properties are set-only and the defaults hold when a key is
/// absent.
/// </summary>
public sealed class GalralorProjectConfig
{
    private string _appName = "";
    private string _bootstrapperFileName = "bootstrapper.exe";
    /// <summary>
    /// Default channel "live" matches Channel.Live.
    /// </summary>
    private string _defaultChannel = "live";
    private List<string> _channels = [];
    private List<string> _seedHosts = [];
    private string _scheme = "https";
    /// <summary>
    /// Minimum bootstrapper version used when the key is absent.
    /// </summary>
    private string _minBootstrapper = "0.1.0";
    private string _keyId = "";
    private string _publicKey = "";
    private List<MirrorEntry> _mirrors = [];
    private LaunchSpec _launch = new("", []);
    private string _workerUrl = "";

    [JsonPropertyName("appName")]
    public string AppName { set => _appName = value; }
    [JsonPropertyName("bootstrapperFileName")]
    public string BootstrapperFileName { set => _bootstrapperFileName = value; }
    [JsonPropertyName("defaultChannel")]
    public string DefaultChannel { set => _defaultChannel = value; }
    [JsonPropertyName("channels")]
    public List<string> Channels { set => _channels = value; }
    [JsonPropertyName("seedHosts")]
    public List<string> SeedHosts { set => _seedHosts = value; }
    [JsonPropertyName("scheme")]
    public string Scheme { set => _scheme = value; }
    [JsonPropertyName("minBootstrapper")]
    public string MinBootstrapper { set => _minBootstrapper = value; }
    [JsonPropertyName("keyId")]
    public string KeyId { set => _keyId = value; }
    [JsonPropertyName("publicKey")]
    public string PublicKey { set => _publicKey = value; }
    [JsonPropertyName("mirrors")]
    public List<MirrorEntry> Mirrors { set => _mirrors = value; }
    [JsonPropertyName("launch")]
    public LaunchSpec Launch { set => _launch = value; }
    [JsonPropertyName("workerUrl")]
    public string WorkerUrl { set => _workerUrl = value; }
}
