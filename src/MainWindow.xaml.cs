using ObreRel.Dialogs;
using ObreRel.Tabs;
using System.Media;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Threading;
namespace ObreRel;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    
    /// <summary>
    /// Loads the XAML and gives the window its view model, which the login, overlay, device views
    /// and info bar bind to. Closing the window logs out from the gateway.
    /// </summary>
    public MainWindow()
    {

        InitializeComponent();

        var viewModel = new MainWindowViewModel();
        DataContext = viewModel;
        Closing += (s, e) => viewModel.Close();
    }




}
