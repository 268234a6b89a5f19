/*
 * Declares the dialogs the application can open: two return a string, and the rest take the
 * sensor, connection or text they show.
 */
namespace ObreRel.Dialogs
{
    public interface IDialogService
    {
        public string ShowChangePasswordDialog();
        public string ShowUpdateFirmwareDialog();
        public void ShowExtractedDataDialog(string extractedData);
        public void ShowSetKeyDialog(SensorViewModel sensor);
        public void ShowAddNewSensorDialog(TelnetHandler TelnetDevice, SensorViewModel sensor);
    }
}
