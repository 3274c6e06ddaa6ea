// Stand-in for Microsoft.Maui.MauiUIApplicationDelegate, MAUI's Mac Catalyst app delegate. FinishedLaunching does what
// the platform's does: builds the MauiApp (CreateMauiApp), lets IPlatformApplication.Current answer with its services,
// gives the Application and its window handlers that carry the MauiContext (the Application's only command is Quit,
// which ends the stand-in main loop), creates the app's window, shows the Shell's current page (what the platform's
// Shell renderer does) and raises the window's and the OnActivated lifecycle events. No platform view is made and
// nothing is drawn.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;
using UIKit;

namespace Microsoft.Maui;

public abstract class MauiUIApplicationDelegate : IPlatformApplication
{
    public IServiceProvider Services { get; private set; } = null!;
    public IApplication Application { get; private set; } = null!;

    protected abstract MauiApp CreateMauiApp();

    internal void FinishedLaunching(Action quit)
    {
        Services = CreateMauiApp().Services;
        IPlatformApplication.Current = this;
        Application = Services.GetRequiredService<IApplication>();
        var context = new MauiContext(Services);
        Attach(Application, new AppHandler(quit), context);
        var window = Application.CreateWindow(new ActivationState(context));
        Attach(window, new NoViewWindowHandler(), context);
        if (window.Content is Shell shell)
            ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
        ((UIWindowScene)UIApplication.SharedApplication.ConnectedScenes[0]).Windows = [new UIWindow()];
        window.Created();
        window.Activated();
        Services.GetRequiredService<ILifecycleEventService>().InvokeEvents<iOSLifecycle.OnActivated>(
            nameof(iOSLifecycle.OnActivated), del => del(UIApplication.SharedApplication));
    }

    private static void Attach(IElement element, IElementHandler handler, IMauiContext context)
    {
        handler.SetMauiContext(context);
        element.Handler = handler;
    }

    private sealed class AppHandler(Action quit) : ApplicationHandler(Mapper,
        new CommandMapper<IApplication, ApplicationHandler>(CommandMapper) { ["Terminate"] = (_, _, _) => quit() })
    {
        protected override object CreatePlatformElement() => new();
    }

    private sealed class NoViewWindowHandler : WindowHandler
    {
        protected override object CreatePlatformElement() => new();
    }
}
