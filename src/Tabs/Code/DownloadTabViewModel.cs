using ObreRel.Data;
using Microsoft.Win32;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;

namespace ObreRel.Tabs.Code {
    /// <summary>
    /// VM of the MVVM implementation of DownloadTab.
    /// </summary>
    public class DownloadTabViewModel : ViewModelBase, IValidatableObject {
        private MainWindowViewModel _mwvm;
        private DownloadTabModel _model;
        private ProgressViewModel _progressVm;

        private string _btnLabelCancel;
        private string _btnLabelSendToDevice;
        private string _cfgFileName; // the name of the config file
        private string _cfgResult;

        private bool _tskRunning;

        private RelayCommand _cmdCancel;
        private RelayCommand _cmdSelectFile;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DownloadTabViewModel() {
            _btnLabelCancel = "";
            _btnLabelSendToDevice = "";
            _cfgFileName = "";
            _cfgResult = "";
            _model = new DownloadTabModel(this);
            _progressVm = new ProgressViewModel(
                this,
                "ProgressMessage",
                "CancelMessage");

            BtnLabelSendToDevice = "Send to device";
            BtnLabelCancel = "Cancel";

            Validate();  // to ensure commands are un-executable until a config file has been specified
        }

        /// <summary>
        /// Construct passing the MainWindow view model.
        /// </summary>
        /// <param name="vm"></param>
        public DownloadTabViewModel(MainWindowViewModel vm) : this() {
            // Chains to the default constructor first, so all defaults exist before the main
            // window view model is stored.
            _mwvm = vm;
        }

        /// <summary>
        /// The ViewModel handling the progress indicator.
        /// </summary>
        public ProgressViewModel ProgressVM {
            get { return _progressVm; }
            set { SetProperty(ref _progressVm, value); }
        }

        /// <summary>
        /// Label of the Cancel button.
        /// </summary>
        public string BtnLabelCancel {
            get { return _btnLabelCancel; }
            set {
                SetProperty(ref _btnLabelCancel, value);
            }
        }

        /// <summary>
        /// Label of the SendToDevice button.
        /// </summary>
        public string BtnLabelSendToDevice {
            get { return _btnLabelSendToDevice; }
            set { SetProperty(ref _btnLabelSendToDevice, value); }
        }

        /// <summary>
        /// The file name of the config file.
        /// </summary>
        public string ConfigFileName {
            get { return _cfgFileName; }
            set {
                SetProperty(ref _cfgFileName, value);
                Validate();   // update commands's ability to execute
            }
        }

        /// <summary>
        /// IP of the config file.
        /// </summary>
        public string? ConfigIp => _mwvm?.DeviceConfig?.IpAddress;

        /// <summary>
        /// The result from sending the config file.
        /// </summary>
        public string ConfigResult {
            get { return _cfgResult; }
            set { SetProperty(ref _cfgResult, value); }
        }

        /// <summary>
        /// Indicates whether a task is running or not. Used to set command execution.
        /// </summary>
        public bool TskRunning {
            get { return _tskRunning; }
            set {
                SetProperty(ref _tskRunning, value);
                Validate();   // update commands's ability to execute
            }
        }

        /// <summary>
        /// Command to handle the Cancel button.
        /// </summary>
        public ICommand CmdCancel => _cmdCancel ??= new RelayCommand(p => CancelCmdExecute(), p => CancelCmdCanExecute());

        /// <summary>
        /// Cancel is possible only while TskRunning is true, the opposite of file selection.
        /// </summary>
        private bool CancelCmdCanExecute() {
            return TskRunning;
        }

        private void CancelCmdExecute() {
            // Cancellation is cooperative: it sets a flag for the running transfer to observe
            // rather than stopping it.
            ProgressVM.IsCancelled = true;
        }

        /// <summary>
        /// Command handling the selection of files.
        /// </summary>
        public ICommand CmdSelectFile => _cmdSelectFile ??= new RelayCommand(p => SelectFileCmdExecute(), p => SelectFileCmdCanExecute());

        private bool SelectFileCmdCanExecute() {
            return !TskRunning;
        }
        private void SelectFileCmdExecute() {
            OpenFileDialog openFileDialog = new();
            // ShowDialog returns null or false when the user cancels; the current file name is
            // then kept.
            bool? result = openFileDialog.ShowDialog();
            if (result == true) {
                ConfigFileName = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Runs the validation rules in this VM.
        /// </summary>
        /// <param name="validationContext"></param>
        /// <returns></returns>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext) {
            // Check file name
            if (string.IsNullOrEmpty(ConfigFileName))
                yield return new ValidationResult("Config file must be set.", new[] { nameof(ConfigFileName) });
        }
    }
}
