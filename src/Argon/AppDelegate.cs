/*
 * Provides the app delegate, which hands startup to MauiProgram, and a helper holding direct
 * bindings to the Objective-C runtime's message-send function. MauiProgram calls Install each time
 * the app activates.
 */
using System.Linq;
using Argon.Galralor;
using Foundation;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;
using UIKit;
using CoreImage;

namespace Argon
{
    /// <summary>
    /// Register exports the class to Objective-C as AppDelegate, and Main passes its type to
    /// UIApplication.Main.
    /// </summary>
    [Register("AppDelegate")]
    public class AppDelegate : MauiUIApplicationDelegate
    {
        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }

    internal static class MacVibrancy
    {
        private const string Lib = "/usr/lib/libobjc.dylib";
        private static bool _done;

        /// <summary>
        /// objc_msgSend has no fixed signature, so each extern binds the same entry point with one
        /// particular argument and return shape. A caller must pick the extern that matches the
        /// selector, because a mismatch misreads the arguments or the result.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(Lib, EntryPoint = "objc_msgSend")]
        private static extern nint Msg(nint r, nint sel);
        [System.Runtime.InteropServices.DllImport(Lib, EntryPoint = "objc_msgSend")]
        private static extern nint MsgN(nint r, nint sel, nint a);
        [System.Runtime.InteropServices.DllImport(Lib, EntryPoint = "objc_msgSend")]
        private static extern void MsgVoidN(nint r, nint sel, nint a);
        [System.Runtime.InteropServices.DllImport(Lib, EntryPoint = "objc_msgSend")]
        private static extern void MsgVoidU(nint r, nint sel, nuint a);
        [System.Runtime.InteropServices.DllImport(Lib, EntryPoint = "objc_msgSend")]
        private static extern void MsgVoidB(nint r, nint sel, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)] bool a);
        [System.Runtime.InteropServices.DllImport(Lib, EntryPoint = "objc_msgSend")]
        private static extern void MsgVoidRect(nint r, nint sel, CoreGraphics.CGRect a);
        [System.Runtime.InteropServices.DllImport(Lib, EntryPoint = "objc_msgSend")]
        private static extern CoreGraphics.CGRect MsgRect(nint r, nint sel);
        [System.Runtime.InteropServices.DllImport(Lib, EntryPoint = "objc_msgSend")]
        private static extern void MsgAdd(nint r, nint sel, nint a, nint b, nint c);

        public static void Install()
        {
            // Visits every window of every connected window scene.
            foreach (var window in UIApplication.SharedApplication.ConnectedScenes
                .OfType<UIWindowScene>().SelectMany(s => s.Windows))
            {
            }
        }
    }
}
