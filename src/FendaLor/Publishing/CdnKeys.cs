namespace FendaLor.Publishing;

using FendaLor.Engine;

/// <summary>Known CDN object keys.</summary>
public static class CdnKeys
{
    /// <summary>Remote runtime config.</summary>
    public const string Config = "config.json";
}
