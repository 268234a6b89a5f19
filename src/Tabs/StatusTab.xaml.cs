using ObreRel.Tabs.Code;
using System.Windows.Controls;

namespace ObreRel.Tabs;
/// <summary>
/// Interaction logic for StatusTab.xaml
/// </summary>
public partial class StatusTab : UserControl {
    StatusTabViewModel _viewModel;
    /// <summary>
    /// Builds the tab from its XAML; _viewModel is never assigned.
    /// </summary>
    public StatusTab() {
        InitializeComponent();
    }
}
