// Stand-in for MAUI's iOS / Mac Catalyst lifecycle hooks (Microsoft.Maui.LifecycleEvents on net10.0-maccatalyst):
// events.AddiOS(ios => ios.OnActivated(...)) registers the handler in the lifecycle event service, where the stand-in
// host (UIKit.UIApplication.Main) raises it.
using UIKit;

namespace Microsoft.Maui.LifecycleEvents;

public interface IiOSLifecycleBuilder : ILifecycleBuilder { }

public static class iOSLifecycle
{
    public delegate void OnActivated(UIApplication application);
}

public static class iOSLifecycleExtensions
{
    public static ILifecycleBuilder AddiOS(this ILifecycleBuilder builder, Action<IiOSLifecycleBuilder> configure)
    {
        configure(new Builder(builder));
        return builder;
    }

    public static IiOSLifecycleBuilder OnActivated(this IiOSLifecycleBuilder lifecycle, iOSLifecycle.OnActivated del)
    {
        lifecycle.AddEvent(nameof(iOSLifecycle.OnActivated), del);
        return lifecycle;
    }

    private sealed class Builder(ILifecycleBuilder inner) : IiOSLifecycleBuilder
    {
        public void AddEvent<TDelegate>(string eventName, TDelegate action) where TDelegate : Delegate =>
            inner.AddEvent(eventName, action);
    }
}
