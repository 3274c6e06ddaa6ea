/*
 * Quits the current MAUI application and does nothing when there is none.
 */
using Microsoft.Maui.Controls;

namespace Argon
{
    public class AppProg
    {
        public static void Exit()
        {
            Application.Current?.Quit();
        }
    }
}
