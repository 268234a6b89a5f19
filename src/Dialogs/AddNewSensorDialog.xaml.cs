/*
 * Hosts the add-sensor view model for a given Telnet connection and sensor; when the view model
 * raises RequestClose, the window sets DialogResult to true and closes, which ends the caller's
 * ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using ObreRel.Dialogs.Code;
using ObreRel.Tabs.Code;

namespace ObreRel.Dialogs
{
    /// <summary>
    /// Interaction logic for AddNewSensorDialog.xaml
    /// </summary>
    public partial class AddNewSensorDialog : Window
    {
        public AddNewSensorDialog(TelnetHandler TelnetDevice, SensorViewModel sensor)
        {
            InitializeComponent();

            var _vm = new AddNewSensorDialogViewModel(TelnetDevice, sensor);
            DataContext = _vm;

            _vm.RequestClose += () =>
            {
                DialogResult = true;
                Close();
            };
        }
    }
}
