namespace Argon.Galralor.Core;

/// <summary>
/// Error reporting settings. The DSN is a setting: empty (reporting off) unless SENTRY_DSN is set.
/// </summary>
public static class SentryConfig
{
    public static string DSN => Environment.GetEnvironmentVariable("SENTRY_DSN") ?? string.Empty;
}
