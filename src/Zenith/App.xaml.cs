using System.Windows;

namespace Zenith
{
    /// <summary>
    /// The start: shows the main window. The window's Loaded handler reads the capture-mode and start-hidden switches and
    /// the settings itself; the licence is not asked here, the window gates the Pro actions (RequireProLicense).
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
