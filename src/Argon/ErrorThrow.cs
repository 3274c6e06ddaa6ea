/*
 * Waits 100 ms, then shows the exception on a modal ErrorPage over the current Shell. Callers
 * cannot await it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace Argon
{
    public static class ErrorThrow
    {
        public static async void Throw(Exception e)
        {
            await Task.Delay(100);
            await Shell.Current.Navigation.PushModalAsync(new ErrorPage(e));
        }
    }
}
