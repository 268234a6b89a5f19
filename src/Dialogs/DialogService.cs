/*
 * Implements IDialogService by opening modal windows and handing back what the user chose. Methods
 * that return a string use null to mean the user cancelled. They return either the password from
 * the change-password dialog or the path picked in a file dialog, which filters to .bin files and
 * offers an all-files fallback. The other methods only show their dialog and return once it
 * closes.
 */
using System.Windows;
using Microsoft.Win32;
using ObreRel.Tabs.Code;

namespace ObreRel.Dialogs
{
    public class DialogService : IDialogService
    {
        public string ShowChangePasswordDialog()
        {
            var dialog = new ChangePasswordDialog();
            bool? result = dialog.ShowDialog();
            return result == true ? dialog.NewPassword : null;
        }
        public string ShowUpdateFirmwareDialog()
        {
            var dialog = new OpenFileDialog
            {
                Title = "Select Firmware File",
                Filter = "Firmware Files (*.bin)|*.bin|All Files (*.*)|*.*"
            };

            bool? result = dialog.ShowDialog();
            return result == true ? dialog.FileName : null;
        }

        public void ShowExtractedDataDialog(string extractedData)
        {
            var dialog = new ExtractedDataDialog(extractedData);
            dialog.ShowDialog();
        }
        public void ShowSetKeyDialog(SensorViewModel sensor)
        {
            var dialog = new SetKeyDialog(sensor);
            dialog.ShowDialog();
        }

        public void ShowAddNewSensorDialog(TelnetHandler TelnetDevice, SensorViewModel sensor)
        {
            var dialog = new AddNewSensorDialog(TelnetDevice, sensor);
            dialog.ShowDialog();
        }
    }
}
