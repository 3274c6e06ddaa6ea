using Microsoft.Maui.Controls;
using System.Runtime.CompilerServices;
using FendaLor.Manifests;
using FendaLor.State;
using Argon.Galralor;
using Serilog;

namespace Argon;

/// <summary>
/// First-run setup page. The install session lives in
/// <see cref="GalralorSession.Current"/>; this page wires the UI to it.
/// </summary>
public partial class ArgonSetupPage : ContentPage
{
    /// <summary>
    /// The install session is read from GalralorSession.Current rather than passed in.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ArgonSetupPage() { InitializeComponent(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnAppearing() { }

    /// <summary>
    /// Async void event handler: exceptions not caught inside it will crash the app.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private async void OnInstallTapped(object sender, TappedEventArgs e)
    {
        try
        {
            await Navigation.PushAsync(new InitPage());
        }
        catch (Exception ex)
        {
            ErrorThrow.Throw(ex);
        }
    }

    /// <summary>
    /// Pointer enter and exit handlers give the install button its hover state.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnInstallPointerEntered(object? sender, PointerEventArgs e) => InstallButton.StartBreathe();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnInstallPointerExited(object? sender, PointerEventArgs e)
    {
        InstallButton.StopLoop("Breathe");
        InstallButton.Scale = 1.0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCloseTapped(object? sender, TappedEventArgs e) => AppProg.Exit();
}
