// Stand-in for Mac Catalyst's UIKit binding: UIApplication.Main, SharedApplication and ConnectedScenes, UIWindowScene
// and UIWindow. Main does the host's part and no more: it creates the app delegate, which builds the MauiApp and its
// window (MauiUIApplicationDelegate.cs), then runs the main-thread loop that MAUI's dispatcher posts to
// (DispatcherProvider.SetCurrent, so MainThread, bindings and async continuations come back to it) until
// Application.Quit() ends it. Nothing is drawn. It also gives MAUI Essentials an in-memory clipboard, the service
// the platform gives it on a Mac.
using System.Collections.Concurrent;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Dispatching;

namespace UIKit;

public class UIScene { }

public class UIWindowScene : UIScene
{
    public UIWindow[] Windows { get; internal set; } = [];
}

public class UIWindow { }

public class UIApplication
{
    public static UIApplication SharedApplication { get; private set; } = null!;

    public IReadOnlyList<UIScene> ConnectedScenes { get; } = [new UIWindowScene()];

    public static void Main(string[]? args, string? principalClassName, Type delegateType)
    {
        var loop = new MainLoop();
        DispatcherProvider.SetCurrent(loop);
        SynchronizationContext.SetSynchronizationContext(loop);
        typeof(Clipboard).GetMethod("SetDefault", System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.Static)!.Invoke(null, [new MemoryClipboard()]);
        SharedApplication = new UIApplication();
        var appDelegate = (MauiUIApplicationDelegate)Activator.CreateInstance(delegateType)!;
        loop.Dispatch(() => appDelegate.FinishedLaunching(loop.Stop));
        loop.Run();
    }

    /// <summary>The main thread's queue: one dispatcher for the app, run on the thread that called Main.</summary>
    private sealed class MainLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
    {
        private readonly BlockingCollection<Action> _queue = new();
        private Thread? _thread;

        public bool IsDispatchRequired => Thread.CurrentThread != _thread;
        public IDispatcher? GetForCurrentThread() => this;
        public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));
        public void Stop() => _queue.CompleteAdding();

        public bool Dispatch(Action action)
        {
            try { _queue.Add(action); return true; }
            catch (InvalidOperationException) { return false; }
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new Timer(this);

        public void Run()
        {
            _thread = Thread.CurrentThread;
            foreach (var action in _queue.GetConsumingEnumerable()) action();
        }

        private sealed class Timer(MainLoop loop) : IDispatcherTimer
        {
            private System.Threading.Timer? _timer;
            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning => _timer != null;
            public event EventHandler? Tick;

            public void Start() => _timer ??= new System.Threading.Timer(_ => loop.Dispatch(() =>
            {
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, Interval);

            public void Stop()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }

    private sealed class MemoryClipboard : IClipboard
    {
        private string? _text;
        public bool HasText => !string.IsNullOrEmpty(_text);
        public event EventHandler<EventArgs>? ClipboardContentChanged;
        public Task<string?> GetTextAsync() => Task.FromResult(_text);

        public Task SetTextAsync(string? text)
        {
            _text = text;
            ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }
}
