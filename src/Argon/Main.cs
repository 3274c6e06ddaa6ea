using Argon.Galralor;
using Foundation;
using UIKit;

namespace Argon
{
    /// <summary>
    /// UIApplication.Main blocks for the life of the app, and AppDelegate is named here as the
    /// delegate type, so CreateMauiApp runs through it.
    /// </summary>
    public class Program
    {
        // This is the main entry point of the application.
        static void Main(string[] args)
        {
            // if you want to use a different Application Delegate class from "AppDelegate"
            // you can specify it here.
            UIApplication.Main(args, null, typeof(AppDelegate));
        }
    }
}
