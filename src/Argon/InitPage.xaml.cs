/*
 * Loads the embedded logo and background images into the page, then runs the bootstrapper's init
 * procedure and pushes the installation page only when that leaves a current session.
 */
using System;
using System.IO;
using Microsoft.Maui.Controls;

namespace Argon;

public partial class InitPage : ContentPage
{
    public InitPage()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        var assembly = typeof(InitPage).Assembly;

        using Stream? logoStream = assembly.GetManifestResourceStream("Argon.Assets.Images.argon_logo.png");
        using Stream? backgroundStream = assembly.GetManifestResourceStream("Argon.Assets.Images.background_min.png");

        // A missing resource just leaves that image unset; init still runs.
        if (logoStream != null)
        {
            var logoData = await StreamReaderExtension.GetByteData(logoStream);
            // The bytes are buffered first because the resource stream is disposed when this
            // method ends, while the factory may be called later and returns a fresh MemoryStream
            // each time.
            IconTile.Source = ImageSource.FromStream(() => new MemoryStream(logoData));
        }

        if (backgroundStream != null)
        {
            var backgroundData = await StreamReaderExtension.GetByteData(backgroundStream);
            BackgroundImageSource = ImageSource.FromStream(() => new MemoryStream(backgroundData));
        }

        // A failed init has already shown the error page.
        await Galralor.GalralorBootstrapper.GetInstance().RunInitProcedureAsync();
        if (Galralor.GalralorSession.Current != null) GoTo();
    }

    private void GoTo()
    {
        Navigation.PushAsync(
            new InstallationPage(App.GetService<Microsoft.Extensions.Logging.ILogger<InstallationPage>>()));
    }
}
