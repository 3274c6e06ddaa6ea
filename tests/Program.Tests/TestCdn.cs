using System.Net;
using System.Net.Sockets;
using FendaLor.Crypto;
using FendaLor.Engine;
using FendaLor.Manifests;

namespace Program.Tests;

/// <summary>
/// A release published by the example into a temporary CDN folder, served on a loopback port.
/// </summary>
internal sealed class TestCdn : IDisposable
{
    private readonly HttpListener _listener = new();

    public string Dir { get; } = Directory.CreateTempSubdirectory("cdn").FullName;
    public string Host { get; } = $"127.0.0.1:{FreePort()}";
    public (byte[] PrivateKey, byte[] PublicKey) Key { get; } = ManifestSigning.GenerateKeyPair();
    public InstallerRuntimeConfig Config { get; }
    public ReleaseManifest Release { get; }

    public TestCdn(string channel = "stable")
    {
        string app = Path.Combine(Dir + "-src", "Argon.app");
        Directory.CreateDirectory(Path.Combine(app, "Contents", "MacOS"));
        File.WriteAllText(Path.Combine(app, "Contents", "MacOS", "Argon"), "#!/bin/sh\necho argon\n");
        (Config, Release) = PublishRelease.Program.Publish(app, Path.Combine(Dir, "cdn"), Host, channel, "1.2.3", Key);
        _listener.Prefixes.Add($"http://{Host}/");
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public string CdnDir => Path.Combine(Dir, "cdn");

    public Dictionary<string, byte[]> PinnedKeys => new() { [PublishRelease.Program.KeyId] = Key.PublicKey };

    public GalralorClient Client(IReadOnlyDictionary<string, byte[]>? keys = null, bool requireSignatures = true,
        params string[] hosts) =>
        new(new GalralorClientOptions
        {
            SeedHosts = hosts.Length > 0 ? hosts : [Host],
            PinnedKeys = keys ?? PinnedKeys,
            Scheme = "http",
            RequireSignatures = requireSignatures
        }, new HttpClient());

    /// <summary>A loopback address with nothing listening on it.</summary>
    public static string DeadHost() => $"127.0.0.1:{FreePort()}";

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            string file = Path.Combine(CdnDir, Uri.UnescapeDataString(ctx.Request.Url!.AbsolutePath.TrimStart('/')));
            if (File.Exists(file))
            {
                byte[] body = await File.ReadAllBytesAsync(file);
                ctx.Response.ContentLength64 = body.Length;
                await ctx.Response.OutputStream.WriteAsync(body);
            }
            else ctx.Response.StatusCode = 404;
            ctx.Response.Close();
        }
    }

    public void Dispose()
    {
        _listener.Close();
        try { Directory.Delete(Dir, true); Directory.Delete(Dir + "-src", true); } catch (IOException) { }
    }
}
