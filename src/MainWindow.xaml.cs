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
    /// No logic is shown here beyond loading the XAML; the view contains the login, overlay and
    /// info bar elements.
    /// </summary>
    public MainWindow()
    {

        InitializeComponent();

    }




}
