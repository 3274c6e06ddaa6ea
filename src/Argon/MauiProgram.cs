/*
 * Builds the MAUI app. It starts the bootstrapper's init procedure without awaiting it and turns
 * telemetry on from a separate thread. It then configures Sentry error reporting and registers the
 * App type, a bundled font, an iOS activation hook and three singletons before building. Because
 * the init task is discarded, the build does not wait for it, and any failure inside it goes
 * unobserved here.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;
using Argon.Galralor;
using Argon.Galralor.Core;
using Sentry;
using Sentry.Extensibility;
using Sentry.Maui;

namespace Argon
{
    public static class MauiProgram
    {
        /// <summary>
        /// These attributes warn trimming and native AOT analysis that this method depends on
        /// reflection-based service setup.
        /// </summary>
        [RequiresUnreferencedCode("Startup needs Ioc to setup services")]
        [RequiresDynamicCode("Startup needs Ioc to setup services")]
        public static MauiApp CreateMauiApp()
        {
            var bootstrapper = GalralorBootstrapper.GetInstance();
            // Discarding the task lets startup continue at once, so RunInitProcedureAsync runs
            // concurrently with the rest of this method.
            _ = bootstrapper.RunInitProcedureAsync();

            new Thread(() =>
            {
                TelemetryState.BeginTelemetry();
            }).Start();

            var builder = MauiApp.CreateBuilder();

            builder.UseSentry(options =>
            {
                options.Dsn = SentryConfig.DSN;
                options.Debug = false;
                options.TracesSampleRate = 0.0;
                options.IsGlobalModeEnabled = true;
                options.StackTraceMode = StackTraceMode.Enhanced;
                options.AutoSessionTracking = true;
                options.SendDefaultPii = false;
                options.AttachStacktrace = true;
                options.MaxBreadcrumbs = 15;
                options.MaxAttachmentSize = 10240;
                options.MaxCacheItems = 15;
                options.MaxRequestBodySize = RequestSize.Always;
                // A sample rate of 0.7 keeps about 70 percent of error events and randomly drops
                // the rest.
                options.SampleRate = 0.7f;

                options.SetBeforeSend((@event, hint) =>
                {
                    return @event;
                });

                options.SetBeforeSendTransaction((transaction, hint) =>
                {
                    return transaction;
                });

                options.TracesSampler = context =>
                {
                    return null;
                };
            });

            builder.UseMauiApp<App>();
            builder.ConfigureFonts(fonts =>
            {
                fonts.AddFont("galralor.ttf", "galralor");
            });
            builder.ConfigureLifecycleEvents(events =>
            {
                events.AddiOS(ios =>
                {
                    // Install runs on every activation, not just the first one.
                    ios.OnActivated(app => MacVibrancy.Install());
                });
            });
            builder.Services.AddSingleton<ErrorViewModel>();
            builder.Services.AddSingleton<ErrorPage>();
            builder.Services.AddSingleton<ArgonSetupPage>();

            return builder.Build();
        }
    }
}
