/*
 * Drives Argon through UIKit.UIApplication.Main on its own thread. Each test rewrites
 * installer.json, clears init state, launches, acts on the main loop through the Application's
 * dispatcher, then quits or waits for the loop to end. Static initialization points HOME at a
 * temporary folder before the test CDN is built, so plist and state paths land there. Because the
 * tests share these static fields, installer.json and the session, they sit in one class.
 */
using System.Reflection;
using System.Text.Json;
using Argon;
using Argon.Galralor;
using FendaLor.Manifests;
using FendaLor.State;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;

namespace Program.Tests;

/// <summary>
/// Argon's jobs from its start under the Mac Catalyst stand-in host. One class, so the tests that share the init
/// run, the session, installer.json and HOME run one at a time.
/// </summary>
public class ArgonTests
{
    private static readonly string Home = Directory.CreateTempSubdirectory("argon-home").FullName;
    /// <summary>
    /// Static initializers run in text order, so Home exists before Serve points HOME at it.
    /// </summary>
    private static readonly TestCdn Cdn = Serve();
    private static string Plist => Path.Combine(Home, "Library", "LaunchAgents", "gl.argon.chat.plist");

    private static TestCdn Serve()
    {
        Environment.SetEnvironmentVariable("HOME", Home);
        // Clearing XDG_DATA_HOME keeps data folders from resolving outside the temporary HOME
        // wherever that variable is consulted.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        return new TestCdn();
    }

    /// <summary>Points installer.json at the served release with the given key and forgets any earlier init run.</summary>
    private static void ResetInit(byte[]? publicKey = null)
    {
        // Only PinnedKeys is replaced. By default it pins the served key, while any other key
        // makes signature checks fail, as A2 uses.
        var config = Cdn.Config with { PinnedKeys = new() { [PublishRelease.Program.KeyId] = Convert.ToBase64String(publicKey ?? Cdn.Key.PublicKey) } };
        File.WriteAllBytes(Path.Combine(AppContext.BaseDirectory, "installer.json"),
            JsonSerializer.SerializeToUtf8Bytes(config, GalralorJsonContext.Default.InstallerRuntimeConfig));
        // Nulls the bootstrapper singleton's private _initRun field and clears the session, so no
        // result from an earlier init carries into this test.
        typeof(GalralorBootstrapper).GetField("_initRun", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(GalralorBootstrapper.GetInstance(), null);
        GalralorSession.Current = null;
    }

    /// <summary>Runs Program.Main's call on its own main thread and waits until the shell shows its page.</summary>
    private static Thread Launch()
    {
        // Clearing Current makes the wait below see this launch's application and not the previous
        // test's.
        IPlatformApplication.Current = null;
        // Main blocks this thread running the main loop until the application quits.
        var main = new Thread(() => UIKit.UIApplication.Main([], null, typeof(AppDelegate)));
        main.Start();
        var end = DateTime.UtcNow.AddSeconds(30);
        // Polls every 20 ms until a window exists and fails after 30 seconds.
        while (IPlatformApplication.Current?.Application?.Windows.Count is not > 0) { Assert.True(DateTime.UtcNow < end); Thread.Sleep(20); }
        // Windows is filled inside FinishedLaunching, which runs as a single queued action. This
        // no-op job completes only after that whole action, lifecycle events included, has
        // finished.
        OnMain(() => 0).Wait();
        return main;
    }

    private static Task<T> OnMain<T>(Func<T> f) => ((Application)IPlatformApplication.Current!.Application).Dispatcher.DispatchAsync(f);

    private static Task OnMain(Action a) => ((Application)IPlatformApplication.Current!.Application).Dispatcher.DispatchAsync(a);

    private static void Until(Func<bool> done)
    {
        var end = DateTime.UtcNow.AddSeconds(60);
        // The condition is evaluated on the main thread. Blocking on Result is possible because
        // the test thread is not the loop's thread. It fails after 60 seconds.
        while (!OnMain(done).Result) { Assert.True(DateTime.UtcNow < end, "timed out"); Thread.Sleep(50); }
    }

    private static ErrorPage UntilErrorPage()
    {
        ErrorPage? page = null;
        // The lambda stores the found modal in page so it can be returned once the wait ends.
        Until(() => (page = Shell.Current.Navigation.ModalStack.OfType<ErrorPage>().FirstOrDefault()) != null);
        return page!;
    }

    /// <summary>What the platform's gesture recognizer does on a click.</summary>
    private static void Tap(Page page, string name)
    {
        var view = page.FindByName<View>(name);
        // Single throws unless the view has exactly one TapGestureRecognizer.
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(view.GestureRecognizers.OfType<TapGestureRecognizer>().Single(), [view, null]);
    }

    private static string Text(Page page, string label) => page.FindByName<Label>(label).Text;

    private static void Quit(Thread main)
    {
        // Join confirms the loop ended within 10 seconds after Exit ran on the main thread.
        OnMain(AppProg.Exit).Wait();
        Assert.True(main.Join(10_000));
    }

    [Fact]
    public async Task A1_StartOpensShellWithSetupPage()
    {
        ResetInit();
        var main = Launch();
        var window = (Window)IPlatformApplication.Current!.Application.Windows[0];
        var shell = Assert.IsType<AppShell>(window.Page);
        // The shell shows the very instance the service provider returns.
        Assert.Same(App.GetService<ArgonSetupPage>(), await OnMain(() => shell.CurrentPage));
        Quit(main);
    }

    [Fact]
    public async Task A2_InitResolvesServedReleaseAndWrongKeyReachesErrorPage()
    {
        ResetInit();
        var main = Launch();
        await GalralorBootstrapper.GetInstance().RunInitProcedureAsync();
        Assert.Equal(Cdn.Release.ReleaseId, GalralorSession.Current!.Release.ReleaseId);
        Quit(main);

        // A freshly generated key does not match the CDN's signatures, so init leaves no session
        // and ends on the error page.
        ResetInit(FendaLor.Crypto.ManifestSigning.GenerateKeyPair().PublicKey);
        main = Launch();
        await GalralorBootstrapper.GetInstance().RunInitProcedureAsync();
        Assert.Null(GalralorSession.Current);
        var error = UntilErrorPage();
        Assert.NotEmpty(await OnMain(() => Text(error, "ErrorLabel")));
        Quit(main);
    }

    [Fact]
    public void A3_TapInstallsReleaseWithProgressAndSeedsAutostartOnce()
    {
        ResetInit();
        var main = Launch();
        OnMain(() => Tap(Shell.Current.CurrentPage, "InstallButton")).Wait();
        // The wait needs the progress label at "100%" and the launch agent plist both present.
        Until(() => Shell.Current.CurrentPage is InstallationPage page && Text(page, "PercentLabel") == "100%" && File.Exists(Plist));
        var paths = GalralorSession.Current!.Paths;
        Assert.True(Directory.Exists(Path.Combine(paths.Root, "versions", "1.2.3", "Argon.app")));
        // Deleting the plist and calling AfterInstall again checks that the agent is not seeded a
        // second time.
        File.Delete(Plist);
        MacIntegration.AfterInstall(paths, Serilog.Log.Logger);
        Assert.False(File.Exists(Plist));
        Quit(main);
    }

    [Fact]
    public void A3_FailingInstallReachesErrorPage()
    {
        ResetInit();
        var archive = Path.Combine(Cdn.CdnDir, Cdn.Release.MacApp!.Artifact.Key);
        // Moving the archive away makes the download fail. The finally block puts it back for
        // later tests.
        File.Move(archive, archive + ".away");
        try
        {
            var main = Launch();
            OnMain(() => Tap(Shell.Current.CurrentPage, "InstallButton")).Wait();
            UntilErrorPage();
            Quit(main);
        }
        finally
        {
            File.Move(archive + ".away", archive);
        }
    }

    [Fact]
    public async Task A4_ErrorPageShowsCopiesAndQuits()
    {
        ResetInit();
        var main = Launch();
        var boom = new InvalidOperationException("boom");
        await OnMain(() => ErrorThrow.Throw(boom));
        var page = UntilErrorPage();
        // The error label shows the message and the details label shows the full ToString.
        Assert.Equal(("boom", boom.ToString()), await OnMain(() => (Text(page, "ErrorLabel"), Text(page, "DetailsLabel"))));
        await OnMain(() => Tap(page, "CopyLabel"));
        Until(() => Text(page, "CopyLabel") == "Copied");
        Assert.Equal(boom.ToString(), await Clipboard.Default.GetTextAsync());
        // Tapping CloseLabel ends the loop by itself, so the test joins the thread without calling
        // Quit.
        await OnMain(() => Tap(page, "CloseLabel"));
        Assert.True(main.Join(10_000));
    }

    [Fact]
    public void A5_UninstallRemovesAgentAndFolders()
    {
        ResetInit();
        // Uninstall is tested without launching the app, using paths under the temporary HOME.
        var paths = new InstallPaths(StatePaths.Default.State, Cdn.Config.BootstrapperFileName);
        paths.EnsureControlDirs();
        Directory.CreateDirectory(Path.GetDirectoryName(Plist)!);
        File.WriteAllText(Plist, "<plist/>");
        MacIntegration.Uninstall(paths, Serilog.Log.Logger);
        Assert.False(File.Exists(Plist));
        Assert.False(Directory.Exists(paths.Root));
    }
}
