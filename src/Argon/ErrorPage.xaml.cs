using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using System.Runtime.CompilerServices;
using FendaLor.State;
using Serilog;

namespace Argon;

/// <summary>
/// Failure view with close and copy-details actions.
/// </summary>
[QueryProperty(nameof(ErrorMessage), "error")]
[QueryProperty(nameof(FullErrorMessage), "fullError")]
public partial class ErrorPage : ContentPage
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ErrorPage() { InitializeComponent(); }

    /// <summary>
    /// Shows the failure's message and its full details.
    /// </summary>
    public ErrorPage(Exception e) : this()
    {
        ErrorMessage = e.Message;
        FullErrorMessage = e.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnAppearing() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCloseTapped(object sender, TappedEventArgs e) => AppProg.Exit();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnClosePointerEntered(object? sender, PointerEventArgs e) => CloseLabel.Opacity = 0.6;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnClosePointerExited(object? sender, PointerEventArgs e) => CloseLabel.Opacity = 1.0;

    /// <summary>
    /// Short message shown to the user.
    /// </summary>
    public string? ErrorMessage {
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => ErrorLabel.Text = value;
    }

    /// <summary>
    /// Full details that the copy action puts on the clipboard.
    /// </summary>
    public string? FullErrorMessage {
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => DetailsLabel.Text = value;
    }

    public string? CopyDetailsButtonText {
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => CopyLabel.Text = value;
    }

    /// <summary>
    /// Internal so a button Clicked event can reach the same close logic as the tap.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void OnCloseClicked(object sender, EventArgs e) => AppProg.Exit();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private async void OnCopyTapped(object sender, TappedEventArgs e)
    {
        await Clipboard.Default.SetTextAsync(DetailsLabel.Text);
        CopyDetailsButtonText = "Copied";
    }
}
