using System;
using System.Windows;

namespace IXVEVO.PSA.Win32AdapterServer
{
    /// <summary>
    /// The helper process: a WPF application without windows that serves the pipe until
    /// StartAsync fails and shuts it down.
    /// </summary>
    internal class App : Application
    {
        [STAThread]
        internal static void Main()
        {
            // Without windows the application runs until Shutdown is called.
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Not awaited: the server loop runs on the dispatcher while Run pumps messages.
            _ = new Win32AdapterServer().StartAsync();
        }
    }
}
