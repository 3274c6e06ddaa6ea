using Microsoft.Maui.Controls;
using Sentry.Maui;

namespace Argon
{
    public partial class App : Application
    {
        /// <summary>
        /// Resources come from the merged Colors and Styles dictionaries in the XAML.
        /// </summary>
        public App()
        {
            InitializeComponent();
        }
    }
}
