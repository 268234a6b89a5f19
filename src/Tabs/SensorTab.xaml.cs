/*
 * Initializes the XAML-defined tab and subscribes Tab_Loaded to its Loaded event.
 */
using System.Windows.Controls;

namespace ObreRel.Tabs;

/// <summary>
/// Interaction logic for SensorTab.xaml
/// </summary>
public partial class SensorTab : UserControl {
    public SensorTab() {
        InitializeComponent();
        Loaded += Tab_Loaded;
    }

    private void Tab_Loaded(object sender, System.Windows.RoutedEventArgs e) {
    }
}
