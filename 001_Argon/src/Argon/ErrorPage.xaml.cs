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

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnAppearing() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCloseTapped(object sender, TappedEventArgs e) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnClosePointerEntered(object? sender, PointerEventArgs e) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnClosePointerExited(object? sender, PointerEventArgs e) { }

    /// <summary>
    /// Short message shown to the user.
    /// </summary>
    public string? ErrorMessage {
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }

    /// <summary>
    /// Full details that the copy action puts on the clipboard.
    /// </summary>
    public string? FullErrorMessage {
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }

    public string? CopyDetailsButtonText {
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { }
    }

    /// <summary>
    /// Internal so a button Clicked event can reach the same close logic as the tap.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void OnCloseClicked(object sender, EventArgs e) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCopyTapped(object sender, TappedEventArgs e) { }
}
