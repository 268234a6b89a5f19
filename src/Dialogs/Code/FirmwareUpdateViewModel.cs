/*
 * Drives a firmware upgrade dialog: the user picks a .bin file, a board and a COM port, and the
 * view model checks that the file name and the board agree before it enables Connect. Choices are
 * pushed into a FirmwareUpdateModel, which is built with a reference back to this view model and
 * supplies the port list and the serial connection. ConnectionState is the shared status line, and
 * its setter also sets DownloadIsRunning, which gates the Connect and Close commands. Once
 * connected, the button label reads "Disconnect" and UpdateStatus stops rewriting the status, so
 * messages set during the session stay visible.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Input;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ObreRel.Dialogs.Code
{
    public class FirmwareUpdateViewModel : ViewModelBase, IValidatableObject, INotifyPropertyChanged
    {
        /// <summary>
        /// The constructor fills this with the two board names, and these are the only values
        /// SelectedDevice's switch recognises.
        /// </summary>
        private List<string> _devices = new List<string>();
        private readonly IDialogService _dialogService;
        private List<string>? _ports;
        /// <summary>
        /// The setters and commands use it without a null check, so it has to be created in the
        /// constructor before any of them runs.
        /// </summary>
        FirmwareUpdateModel? _model;

        private bool _downloadIsRunning;
        private string? _btnLabelConnect;
        private string? _deviceInfo;
        private string? _connectionState;

        public FirmwareUpdateViewModel(IDialogService dialogService)
        {
            _dialogService = dialogService;
            _model = new FirmwareUpdateModel(this);

            Devices.Add("LAN-WMBUS-C4-MainBoard");
            Devices.Add("LAN-WMBUS-C4-Shield");
            // The port list is read once here, and nothing in this class refreshes it later.
            Ports = _model.GetPorts();

            ConnectionState = "Select file, device and COM port";
            DownloadIsRunning = false;
            BtnLabelConnect = "Connect";
        }
        /// <summary>
        /// ConnectionState recomputes this on every change, and while it is true both Connect and
        /// Close are disabled.
        /// </summary>
        public bool DownloadIsRunning
        {
            get { return _downloadIsRunning; }
            set { SetProperty(ref _downloadIsRunning, value); }
        }
        /// <summary>
        /// Besides being the button text, UpdateStatus reads this as the connection flag: a label
        /// containing "Disconnect" means a port was opened.
        /// </summary>
        public string? BtnLabelConnect
        {
            get { return _btnLabelConnect; }
            set
            {
                SetProperty(ref _btnLabelConnect, value);
                OnPropertyChanged(nameof(BtnLabelConnect));
            }
        }
        public string? DeviceInfo
        {
            get { return _deviceInfo; }
            set
            {
                SetProperty(ref _deviceInfo, value);
                OnPropertyChanged(nameof(DeviceInfo));
            }
        }
        public string? ConnectionState
        {
            get { return _connectionState; }
            set
            {
                SetProperty(ref _connectionState, value);
                OnPropertyChanged(nameof(ConnectionState));
                // This is a substring test. Any status containing "Upgrade started" marks the
                // download as running, and any later status without it clears the flag, including
                // the empty status set on disconnect.
                if (ConnectionState.Contains("Upgrade started"))
                    DownloadIsRunning = true;
                else
                    DownloadIsRunning = false;
            }
        }

        #region Communication with model outside of MVVM

        // filePath to be passed to model
        private string? _filePath;
        public string? FilePath
        {
            get { return _filePath; }
            set
            {
                SetProperty(ref _filePath, value);
                // The model gets the path first so that CheckFileForDevice checks the newly chosen
                // file.
                _model.FilePath = value;
                string statusMsg = _model.CheckFileForDevice();
                // A non-blank message from the model takes priority as the status, and a blank or
                // null one falls back to UpdateStatus's own combination check.
                if (!string.IsNullOrWhiteSpace(statusMsg))
                {
                    ConnectionState = statusMsg;
                }
                else
                {
                    UpdateStatus();
                }
                OnPropertyChanged(nameof(FilePath));
                Validate(default(ValidationContext));
            }
        }

        /// <summary>
        /// CloseCmdExecute raises this with false, after closing any open port.
        /// </summary>
        public event Action<bool>? RequestClose;

        // Implementation of INotifyPropertyChanged interface
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Raises this class's PropertyChanged for the given name, and the setters call it after
        /// SetProperty.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        // ports passed
        public List<string>? Ports
        {
            get { return _ports; }
            set { SetProperty(ref _ports, value); }
        }

        private string? _selPort;
        public string? SelectedPort
        {
            get { return _selPort; }
            // The port is only stored here and only reaches the model when ConnectCmdExecute
            // passes it to ConnectToPort.
            set
            {
                SetProperty(ref _selPort, value);
                UpdateStatus();
            }
        }

        // device names
        public List<string> Devices
        {
            get { return _devices; }
            set { SetProperty(ref _devices, value); }
        }

        // User has selected device
        private string? _selectedDevice;
        public string? SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                SetProperty(ref _selectedDevice, value);
                // The model is updated before UpdateStatus runs. DeviceInfo changes only for the
                // two known board names, and any other value keeps the previous text.
                _model.SelectedDevice = value;
                UpdateStatus();
                switch (value)
                {
                    case "LAN-WMBUS-C4-MainBoard":
                        DeviceInfo = "The MainBoard (bottom circuit board) will make a sound when upgrade cable is attached.\nAfter 5 seconds the sound stops and the RED LED will lit up.\nWhen upgrade is finished the RED LED will be shut off.";
                        break;
                    case "LAN-WMBUS-C4-Shield":
                        DeviceInfo = "The Shield (top circuit board) will start flashing BLUE LED two times per seconds when upgrade cable is attached.\nAfter 5 seconds it lits BLUE LED constant and the upgrade will start.\nWhen upgrade is finished the BLUE LED will start flashing again.";
                        break;
                }
            }
        }
        #endregion

        #region Commands from View
        /// <summary>
        /// The checks run only while the label lacks "Disconnect", so statuses set during a
        /// connection are not overwritten. They go in order: any blank choice, then a MAIN file
        /// with a shield device, then a SHIELD file with a main device. Case is ignored through
        /// ToLower, and a match can fall anywhere in the full path, folder names included. Example:
        /// C:\fw\shield_v2.bin with LAN-WMBUS-C4-MainBoard gives the SHIELD-but-MAIN message.
        /// </summary>
        private void UpdateStatus()
        {
            if (!BtnLabelConnect.Contains("Disconnect"))
            {
                if (string.IsNullOrWhiteSpace(FilePath) || string.IsNullOrWhiteSpace(SelectedDevice) || string.IsNullOrWhiteSpace(SelectedPort))
                {
                    ConnectionState = "Select file, device and COM port";
                }
                else if (FilePath.ToLower().Contains("main") &&
                            SelectedDevice.ToLower().Contains("shield"))
                {
                    ConnectionState = "Wrong combination: file for MAIN but selected device for SHIELD";
                }
                else if (FilePath.ToLower().Contains("shield") &&
                            SelectedDevice.ToLower().Contains("main"))
                {
                    ConnectionState = "Wrong combination: file for SHIELD but selected device for MAIN";
                }
                else
                    ConnectionState = "Press connect to start download";
            }
        }

        private RelayCommand _cmdSelectFirmware;
        public ICommand CmdSelectFirmware
        {
            get
            {
                // The command is created on first read and cached, so the view always binds to the
                // same instance.
                return _cmdSelectFirmware ?? (_cmdSelectFirmware = new RelayCommand(param => SelectFirmwareCmdExecute(), param => SelectFirmwareCmdCanExecute()));
            }
        }
        private bool SelectFirmwareCmdCanExecute()
        {
            return true;
        }
        private void SelectFirmwareCmdExecute()
        {
            var openFileDialog = new OpenFileDialog() { Filter = "Bin files (*.bin)|*.bin|All files (*.*)|*.*" };
            // Cancelling the dialog leaves FilePath and the status unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                FilePath = openFileDialog.FileName;
            }
        }

        private RelayCommand _cmdConnect;
        public ICommand CmdConnect
        {
            get
            {
                return _cmdConnect ?? (_cmdConnect = new RelayCommand(param => ConnectCmdExecute(), param => ConnectCmdCanExecute()));
            }
        }
        private bool ConnectCmdCanExecute()
        {
            bool result = false;
            bool isMain = false;
            bool isShield = false;
            bool isMainFile = false;
            bool isShieldFile = false;
            if (SelectedDevice != null && FilePath != null)
            {
                isMain = SelectedDevice.IndexOf("main", StringComparison.OrdinalIgnoreCase) >= 0;
                isShield = SelectedDevice.IndexOf("shield", StringComparison.OrdinalIgnoreCase) >= 0;
                isMainFile = FilePath.IndexOf("main", StringComparison.OrdinalIgnoreCase) >= 0;
                isShieldFile = FilePath.IndexOf("shield", StringComparison.OrdinalIgnoreCase) >= 0;
                // Connect is enabled only when a port is chosen and the device and path share the
                // word main or shield, with case ignored. Example: LAN-WMBUS-C4-Shield with
                // D:\shield_fw.bin and COM3 gives true. The same device with D:\fw.bin gives
                // false, even though UpdateStatus shows "Press connect" for that path.
                result = !string.IsNullOrEmpty(SelectedPort) && (((isMain && isMainFile) || (isShield && isShieldFile)));
            }
            return (DownloadIsRunning == false) && result;
        }
        private void ConnectCmdExecute()
        {
            // The toggle follows the real port state rather than the label, and a null port means
            // no connection was made yet.
            if (_model.Port == null || _model.Port.IsOpen == false)
            {
                _model.ConnectToPort(SelectedPort);
                // The new label makes UpdateStatus leave the status alone until disconnect.
                BtnLabelConnect = "Disconnect";
                ConnectionState = "Waiting for bootloader start sequence";
            }
            else
            {
                _model.DisconnectFromPort();
                BtnLabelConnect = "Connect";
                // The empty status also clears DownloadIsRunning through the ConnectionState
                // setter.
                ConnectionState = "";
            }
        }

        private RelayCommand _cmdClose;
        public ICommand CmdClose
        {
            get
            {
                return _cmdClose ?? (_cmdClose = new RelayCommand(param => CloseCmdExecute(), param => CloseCmdCanExecute()));
            }
        }
        private bool CloseCmdCanExecute()
        {
            // This keeps the dialog from being closed by this command while an upgrade is running.
            return DownloadIsRunning == false;
        }
        private void CloseCmdExecute()
        {
            // Only an open port is disconnected, and the close request is raised either way.
            if (_model.Port != null && _model.Port.IsOpen == true)
            {
                _model.DisconnectFromPort();
            }
            RequestClose?.Invoke(false);
        }
        #endregion

        /// <summary>
        /// Yields one error when FilePath is null or empty, and nothing otherwise.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext? validationContext)
        {
            if (string.IsNullOrEmpty(FilePath))
                yield return new ValidationResult("Filepath must be entered.", ["FilePath"]);
        }
    }
}
