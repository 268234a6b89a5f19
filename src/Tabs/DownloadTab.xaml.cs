using System.Windows.Controls;

namespace ObreRel.Tabs;
/// <summary>
/// Interaction logic for DownloadTab.xaml
/// </summary>
public partial class DownloadTab : UserControl {
    /// <summary>
    /// Builds the tab from its XAML.
    /// </summary>
    public DownloadTab() {
        InitializeComponent();
    }
}
