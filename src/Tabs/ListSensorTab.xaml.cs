/*
 * Initializes the XAML-defined tab and, once it has loaded, looks up the window that hosts it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObreRel.Tabs;
/// <summary>
/// Interaction logic for ListSensorTab.xaml
/// </summary>
public partial class ListSensorTab : UserControl {
    public ListSensorTab() {
        InitializeComponent();
        Loaded += Tab_Loaded;
    }

    private void Tab_Loaded(object sender, RoutedEventArgs e) {
        Window parentWindow = Window.GetWindow(this);
    }
}
