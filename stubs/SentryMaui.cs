// Stand-in for the Sentry.Maui package (not served here): SentryMauiOptions with the members MauiProgram sets, and
// UseSentry handing the options on to the real Sentry SDK (SentrySdk.Init).
using Microsoft.Maui.Hosting;

namespace Sentry.Maui
{
    public class SentryMauiOptions : SentryOptions
    {
        public Sentry.Extensibility.RequestSize MaxRequestBodySize { get; set; }
    }
}

namespace Microsoft.Maui.Hosting
{
    public static class SentryMauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseSentry(this MauiAppBuilder builder, Action<Sentry.Maui.SentryMauiOptions> configure)
        {
            var options = new Sentry.Maui.SentryMauiOptions();
            configure(options);
            Sentry.SentrySdk.Init(options);
            return builder;
        }
    }
}
