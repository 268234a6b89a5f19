using System.Windows;

namespace ObreRel;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Startup does nothing beyond the base call; the main window comes from StartupUri in
    /// App.xaml.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

    }
}
