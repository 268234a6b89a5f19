using System.Windows.Controls;

namespace ObreRel.Tabs;
/// <summary>
/// Interaction logic for CommandsTab.xaml
/// </summary>
public partial class CommandsTab : UserControl {
    /// <summary>
    /// Builds the tab from its XAML.
    /// </summary>
    public CommandsTab() {
        InitializeComponent();
    }
}
