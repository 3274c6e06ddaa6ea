/*
 * Defines the MAUI application, where each new window hosts a fresh AppShell. GetService resolves
 * a registered service from the running app's container and throws if it is missing.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Sentry.Maui;

namespace Argon
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        protected override Window CreateWindow(IActivationState? activationState) => new(new AppShell());

        public static T GetService<T>() where T : notnull =>
            IPlatformApplication.Current!.Services.GetRequiredService<T>();
    }
}
