using Microsoft.Maui.Controls;
using System.Runtime.CompilerServices;

namespace Argon;

/// <summary>
/// Single-route shell that hosts <see cref="ArgonSetupPage"/>.
/// </summary>
public partial class AppShell : Shell
{
    /// <summary>
    /// The only route; it hosts the setup page.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AppShell() { InitializeComponent(); }
}
