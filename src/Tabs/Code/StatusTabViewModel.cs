/*
 * Drives the device status tab. It exposes the settings and version lists from the main window's
 * DeviceConfig, plus commands to read settings, save changed ones, change the password, pick a
 * firmware file and reboot. Device work goes through the main view model's TelnetDevice and
 * DeviceConfig, so the device commands need the two-argument constructor, which stores that
 * reference. While a command runs, TskRunning is true; together with HasErrors it blocks read,
 * save and reboot. The password and firmware dialogs come from the injected IDialogService.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ObreRel;
using ObreRel.Dialogs;
using ObreRel.Dialogs.Code;

namespace ObreRel.Tabs.Code
{
    public class StatusTabViewModel : ViewModelBase
    {
        readonly private StatusTabModel _tabModel;
        private ObservableCollection<DeviceConfigParameter> _parameters;
        private ObservableCollection<DeviceConfigParameter> _versions;
        private MainWindowViewModel _mwvm;

        private bool _tskRunning;
        private RelayCommand _cmdReadSettings;
        private RelayCommand _cmdSaveSettings;
        readonly private IDialogService _dialogService;
        private RelayCommand _cmdOpenChangePasswordDialog;
        private RelayCommand _cmdOpenUpdateFirmwareDialog;
        private RelayCommand _cmdReboot;

        public StatusTabViewModel(IDialogService dialogService)
        {
            _tabModel = new StatusTabModel(this);
            _dialogService = dialogService;
        }

        /// <summary>
        /// Chains to the one-argument constructor, so the model and dialog service are set before
        /// the main view model is stored and its lists are taken.
        /// </summary>
        public StatusTabViewModel(MainWindowViewModel vm, IDialogService dialogService) : this(dialogService)
        {
            _mwvm = vm;
            // The tab lists, and gates Save on, the settings and versions that DeviceConfig reads.
            Parameters = vm.DeviceConfig.Parameters;
            Versions = vm.DeviceConfig.Versions;
        }

        public ObservableCollection<DeviceConfigParameter> Parameters
        {
            // Creates an empty collection when nothing has been assigned, so bindings and
            // SaveSettingsCmdCanExecute do not get null.
            get => _parameters ?? (_parameters = new ObservableCollection<DeviceConfigParameter>());
            set => SetProperty(ref _parameters, value);

        }
        public ObservableCollection<DeviceConfigParameter> Versions
        {
            get => _versions ?? (_versions = new ObservableCollection<DeviceConfigParameter>());
            set => SetProperty(ref _versions, value);
        }
        /// <summary>
        /// Read by the CanExecute checks of read, save and reboot, so while it is true all three
        /// report false.
        /// </summary>
        public bool TskRunning
        {
            get { return _tskRunning; }
            set { SetProperty(ref _tskRunning, value); Validate(null); }
        }
        public ICommand CmdReadSettings
        {
            // Built on first access and reused afterwards.
            get { return _cmdReadSettings ?? (_cmdReadSettings = new RelayCommand(p => ReadSettingsCmdExecute(), p => ReadSettingsCmdCanExecute())); }
        }

        private bool ReadSettingsCmdCanExecute() => !HasErrors && !TskRunning;
        private async void ReadSettingsCmdExecute()
        {
            TskRunning = true;
            _mwvm.DeviceConfig.GetAllConfig(_mwvm.TelnetDevice);
            TskRunning = false;
        }
        public ICommand CmdSaveSettings
        {
            get { return _cmdSaveSettings ?? (_cmdSaveSettings = new RelayCommand(p => SaveSettingsCmdExecute(), p => SaveSettingsCmdCanExecute())); }
        }
        private bool SaveSettingsCmdCanExecute()
        {
            // Only writable settings whose Value differs from OldValue under != count. A changed
            // read-only setting is ignored, and with no counted change Save stays unavailable even
            // when there are no errors.
            var changedSettings = Parameters.Where(s => !s.IsReadOnly && s.Value != s.OldValue);
            return !HasErrors && !TskRunning && changedSettings.Any();
        }

        private async void SaveSettingsCmdExecute()
        {
            TskRunning = true;

            // Call method that send NEW variable values to LC4 device CTL area.
            if (_mwvm.DeviceConfig.UpdateAllConfig(_mwvm.TelnetDevice) == 1)
            {
                await Task.Delay(1000);   // Wait for rebooted device to start
                TskRunning = false;

                // Restart the Device connection process
                _mwvm.RestartMainAsync(_mwvm.DeviceConfig.IpAddress);
            }
            // Cleared again on every path, including when UpdateAllConfig returns anything other
            // than 1.
            TskRunning = false;
        }

        public ICommand CmdOpenChangePasswordDialog
        {
            get { return _cmdOpenChangePasswordDialog ?? (_cmdOpenChangePasswordDialog = new RelayCommand(p => OpenChangePasswordDialog(), p => OpenChangePasswordDialogCmdCanExecute())); }
        }
        private bool OpenChangePasswordDialogCmdCanExecute() => true;
        private void OpenChangePasswordDialog()
        {
            // Null means the dialog was cancelled, and nothing is sent to the device.
            string newPassword = _dialogService.ShowChangePasswordDialog();

            if (newPassword != null)
            {
                string changePwdResult = _mwvm.TelnetDevice.SendCommandReceiveUntil("SET PASSWD " + newPassword, "Password changed successfully");

                // Captures, non-greedily, the text inside the first pair of square brackets: for a
                // reply containing "Password changed successfully [abc]" the group is "abc".
                var setPwdMatch = Regex.Match(changePwdResult, @"\[(.*?)\]");

                // Success needs all three: the success text, a bracketed value, and that value
                // equal to the new password under an ordinal, case-sensitive comparison, so "abc"
                // against "[ABC]" fails. Only then is the stored password updated.
                if (changePwdResult.Contains("Password changed successfully") && setPwdMatch.Success && string.Equals(newPassword, setPwdMatch.Groups[1].Value))
                {
                    _mwvm.DeviceConfig.Password = newPassword;
                    MessageBox.Show("Successfully updated.", "Updated password", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show("FAILED!", "Update password", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        public ICommand CmdOpenUpdateFirmwareDialog
        {
            get { return _cmdOpenUpdateFirmwareDialog ?? (_cmdOpenUpdateFirmwareDialog = new RelayCommand(p => OpenUpdateFirmwareDialog(), p => OpenUpdateFirmwareDialogCmdCanExecute())); }
        }
        private bool OpenUpdateFirmwareDialogCmdCanExecute() => true;

        private void OpenUpdateFirmwareDialog()
        {
            var firmwareDialog = new FirmwareUpdateDialog(_dialogService);

            // Show modal dialog
            bool? result = firmwareDialog.ShowDialog();

            // ShowDialog returns the DialogResult set from the view model's RequestClose; false or
            // null skips the message.
            if (result == true)
            {
                string selectedFile = firmwareDialog.SelectedFile;

                if (!string.IsNullOrWhiteSpace(selectedFile))
                {
                    MessageBox.Show($"Firmware update started with file:\n{selectedFile}", "Update Started");
                }
            }
        }


        public ICommand CmdReboot
        {
            get { return _cmdReboot ?? (_cmdReboot = new RelayCommand(p => RebootCmdExecute(), p => RebootCmdCanExecute())); }
        }

        private bool RebootCmdCanExecute() => !HasErrors && !TskRunning;
        private async void RebootCmdExecute()
        {
            // Set before the prompt, so read, save and reboot stay unavailable while it is open.
            // It is cleared at the end whatever the answer.
            TskRunning = true;
            var confirmDialog = new ConfirmDialog("Reboot device", "Are you sure that you want to reboot device?");

            // Desktop working area (excludes taskbar)
            Rect workingArea = SystemParameters.WorkArea;

            // Manually set position
            confirmDialog.WindowStartupLocation = WindowStartupLocation.Manual;
            // The position is set in Loaded because ActualWidth and ActualHeight are known only
            // after layout. The dialog sits a third of the way across and is centred vertically:
            // in a 1920×1040 work area at 0,0, a 420×200 dialog gets Left 500 and Top 420.
            confirmDialog.Loaded += (s, e) =>
            {
                confirmDialog.Left = workingArea.Left + (workingArea.Width - confirmDialog.ActualWidth) / 3;
                confirmDialog.Top = workingArea.Top + (workingArea.Height - confirmDialog.ActualHeight) / 2;
            };

            bool? result = confirmDialog.ShowDialog();

            if (result == true)
            {
                // The line feed is part of the command text. The reply must contain "Rebooting"
                // for the reconnect steps to run.
                string rebootCommand = "REBOOT\n";
                if (_mwvm.TelnetDevice.SendCommand(rebootCommand).Contains("Rebooting"))
                {
                    // The loop has no break, so it always makes ten Connect calls: a negative
                    // result waits one second, and any other result disconnects at once.
                    // ConnectAndCheckPwd is called once afterwards.
                    for (var i = 0; i < 10; i++)
                    {
                        if (_mwvm.TelnetDevice.Connect() < 0)
                        {
                            await Task.Delay(1000);
                        }
                        else
                        {
                            _mwvm.TelnetDevice.Disconnect();
                        }
                    }
                    _mwvm.TelnetDevice.ConnectAndCheckPwd();
                }
                else
                {
                    MessageBox.Show("Reboot did not work, try again.", "Command not successful", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            TskRunning = false;
        }
    }
}
