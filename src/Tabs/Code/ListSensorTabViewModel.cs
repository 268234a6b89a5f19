using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using ObreRel.Data;
using ObreRel.Dialogs;

namespace ObreRel.Tabs.Code
{
    /// <summary>
    /// View model for the sensor list tab. It sends telnet commands through the parent's
    /// TelnetDevice and keeps Sensors, SensorCount and the button state in step with the device's
    /// replies.
    /// </summary>
    public class ListSensorTabViewModel : ViewModelBase, IValidatableObject, INotifyPropertyChanged
    {
        // To be able to call methods in the MainWindow, all viewmodels are separated from the MainWindowViewModel.
        // Each viewmodel constructor is then called with its parrents viewmodel as parameter.
        private MainWindowViewModel _mwvm;                              // ViewModel for M# device conntroll
        private ListSensorTabModel _model;                              // A helper class for this viewmodel
        private ProgressViewModel _progressVm;                          // ViewModel for progress status
        private ObservableCollection<SensorViewModel> _sensors;         // Collection with sensors
        private int _sensorCount = 0;                                   // Number of sensors
        private string _sensorResult;                                   // Output from 'list sensors'
        private string _btnLabelListSensor = "";                        // Label for local button
        private bool _tskRunning = false;                               // Is the 'list sensor' task running?
        private SensorViewModel _selectedSensor;                        // Selected sensor in the sensors collection
        private bool _autoSearchActive = false;                         // Is auto search active
        private Visibility _autoSearchTipVisible = Visibility.Collapsed; // Visibility of an auto search tip
        private readonly IDialogService _dialogService;

        public ICommand _cmdDeleteSensor = null;

        #region ViewModel Constructors
        /// <summary>
        /// Constructor that takes the dialog service used by the commands.
        /// </summary>
        public ListSensorTabViewModel(IDialogService dialogService)
        {
            // The collection is created before the model and the progress view model, because both
            // take this instance and may read Sensors.
            _sensors = new ObservableCollection<SensorViewModel>();
            _btnLabelListSensor = "";
            _autoSearchTipVisible = Visibility.Collapsed;
            _model = new ListSensorTabModel(this);
            _progressVm = new ProgressViewModel(this, "ProgressMessage", "CancelMessage");
            _dialogService = dialogService;
            BtnLabelListSensor = "Update list";
            // The && in Validate reads TskRunning first. TskRunning is false here, so _mwvm, which
            // this constructor leaves unset, is not touched.
            Validate();                             // initial validate with bindings
        }

        /// <summary>
        /// A constructor that can take the ViewModel of the parents as input
        /// </summary>
        /// <param name="vm">An instance of MainWindowViewModel</param>
        public ListSensorTabViewModel(MainWindowViewModel vm, IDialogService dialogService) : this(dialogService)
        {
            // The telnet commands and Validate dereference _mwvm, so a view model built with only
            // the dialog service cannot send commands.
            _mwvm = vm;
        }
        #endregion ViewModel Constructors

        #region Properties
        /// <summary>
        /// The data context for the progress indicator.
        /// </summary>
        public ProgressViewModel ProgressVM
        {
            get { return _progressVm; }
            set { SetProperty(ref _progressVm, value); }
            }
        /// <summary>
        /// Collection of detected sensors.
        /// </summary>
        public ObservableCollection<SensorViewModel> Sensors
        {
            get
            {
                // Recreates the collection if it was set to null, so bindings and commands never
                // get a null list.
                if (_sensors == null)
                    _sensors = new ObservableCollection<SensorViewModel>();

                return _sensors;
            }

            set
            {
                SetProperty(ref _sensors, value);
            }
        }

        /// <summary>
        /// Number of found sensors.
        /// </summary>
        public int SensorCount
        {
            get { return _sensorCount; }
            set { SetProperty(ref _sensorCount, value); }
        }

        /// <summary>
        /// Response form the 'list sensors' command.
        /// </summary>
        public string SensorResult
        {
            get { return _sensorResult; }
            set { SetProperty(ref _sensorResult, value); }
        }

        /// <summary>
        /// Indicate if the 'list sensors' thask is active.
        /// Use when poling multiple sensors
        /// </summary>
        public bool TskRunning
        {
            get { return _tskRunning; }
            // Every assignment reruns Validate, because the IP-address rule only applies while a
            // task is running.
            set 
            { 
                SetProperty(ref _tskRunning, value);
                Validate(); // On property changes, make new validation during binding
            }
        }

        /// <summary>
        /// Set label for 'LIST SENSORS' comand button.
        /// </summary>
        public string BtnLabelListSensor
        {
            get { return _btnLabelListSensor; }
            set { SetProperty(ref _btnLabelListSensor, value); }
        }

        /// <summary>
        /// ViewModel for the selected sensor in the list.
        /// </summary>
        public SensorViewModel SelectedSensor
        {
            get { return _selectedSensor; }
            set
            {
                // This setter raises no PropertyChanged. The equality check stops needless
                // requeries.
                if (_selectedSensor != value)
                {
                    _selectedSensor = value;
                    // The delete, get-data and set-key commands can only run with a selection.
                    // Forcing a requery enables or disables their buttons as soon as the selection
                    // changes.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Indicate if auto search is active in the access point.
        /// </summary>
        public bool AutoSearchActive
        {
            get { return _autoSearchActive; }
            // Every assignment, even the same value, sends a SET AUTO command to the device. The
            // tip visibility follows the new value.
            set
            {
                SetProperty(ref _autoSearchActive, value);
                if (value)
                {
                    AutoSearchTipVisible = Visibility.Visible;
                }
                else
                { 
                    AutoSearchTipVisible = Visibility.Collapsed;
                }
                // The flag is stored first, because AutoSearchCmdExecute reads AutoSearchActive to
                // choose Y or N.
                AutoSearchCmdExecute();
            }
        }

        /// <summary>
        /// Visibility of the auto search tip.
        /// </summary>
        public Visibility AutoSearchTipVisible
        {
            get { return _autoSearchTipVisible; }
            set { SetProperty(ref _autoSearchTipVisible, value); }
        }
        #endregion Properties

        #region DeleteSensorCommand
        /// <summary>
        /// Clear sensor info from device, if such exist.
        /// Ask for confirmation dialog.
        /// </summary>
        public ICommand CmdDeleteSensor
        {
            get
            {
                // Built lazily once, so every binding shares the same command instance.
                return _cmdDeleteSensor ?? (_cmdDeleteSensor = new RelayCommand(p => DeleteSensorCmdExecute(), p => DeleteSensorCmdCanExecute()));
                
            }
        }
        /// <summary>
        /// Answer the question if the 'DELETE SENSOR' command can execute.
        /// </summary>
        /// <returns>TRUE if sensor is selected.</returns>
        private bool DeleteSensorCmdCanExecute()
        {
            // Delete needs a selection, because the command text is built from its fields.
            return SelectedSensor != null;
        }

        /// <summary>
        /// Execute the 'DELETE SENSOR' command.
        /// </summary>
        private void DeleteSensorCmdExecute()
        {
            // Place dialogbox in the work area
            Rect availableRect = SystemParameters.WorkArea;

            // A simple dialog with Yes and No buttons and a message
            ConfirmDialog dialog = new ConfirmDialog("Delete sensor",
                $"Are you sure that you want to delete the sensor:\n {SelectedSensor.Manufacturer} {SelectedSensor.SerialNumber} {SelectedSensor.DeviceType} {SelectedSensor.Version}?")
            {
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            // must be loaded before showing..
            dialog.Loaded += (s, e) =>
            {
                // This places the dialog one third across the work area and centres it vertically.
                // For example, a 1920x1040 work area with a 600x300 dialog gives Left (1920-600)/3
                // = 440 and Top (1040-300)/2 = 370.
                dialog.Left = availableRect.Left + (availableRect.Width - dialog.ActualWidth) / 3.0;
                dialog.Top = availableRect.Top + (availableRect.Height - dialog.ActualHeight) / 2.0;
            };

            if (dialog.ShowDialog() == true)                        // Run the local ConfirmDialog
                {
                // The device takes the fields in the order manufacturer, serial number, device
                // type, version.
                string command = $"DELETE SENSOR {SelectedSensor.Manufacturer} {SelectedSensor.SerialNumber} {SelectedSensor.DeviceType} {SelectedSensor.Version}";

                // This pattern works when not showing verbose results
                string splitStr = SelectedSensor.Manufacturer + "." + SelectedSensor.SerialNumber + " DELETED";
                // Reading stops at the confirmation text. For manufacturer "ABC" and serial "123",
                // the text is "ABC.123 DELETED".
                string result = _mwvm.TelnetDevice.SendCommandReceiveUntil(command, splitStr);

                // Success is decided only by that substring. On any other reply the list is left
                // unchanged.
                if (result.Contains(splitStr))
                {
                    // Removing first and then decrementing keeps SensorCount equal to the number
                    // of items in the list.
                    Sensors.Remove(SelectedSensor);     // Since this collection is binded, voila! ::)
                    SensorCount--;
                }
                else
                {
                    MessageBox.Show("FAILED!", "Delete sensor", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        #endregion DeleteSensorCommand

        #region GetSensorDataCommand

        /// <summary>
        /// Built lazily on first access, so the getter always returns the same instance.
        /// </summary>
        private ICommand _cmdGetSensorData;
        /// <summary>
        /// Apple the command for the command property.
        /// </summary>
        public ICommand CmdGetSensorData
        {
            get
            {
                return _cmdGetSensorData ?? (_cmdGetSensorData = new RelayCommand(p => GetSensorDataCmdExecute(), p => GetSensorDataCmdCanExecute()));
            }
        }
        /// <summary>
        /// Ask for TRUE or FALSE.
        /// </summary>
        /// <returns>True if sensor is selected.</returns>
        private bool GetSensorDataCmdCanExecute()
        {
            return SelectedSensor != null;
        }

        /// <summary>
        /// Execute the 'list sensor' command to fetch the sensor data from device.
        /// Extract and display the sensor data from the response.
        /// </summary>
        private void GetSensorDataCmdExecute()
        {
            // The device takes the same field order as DELETE SENSOR.
            string command = $"LIST SENSOR {SelectedSensor.Manufacturer} {SelectedSensor.SerialNumber} {SelectedSensor.DeviceType} {SelectedSensor.Version}";

            string splitStr = "Data from sensor:";
            // Captures the text between the first ':' and the next '>', without being greedy.
            // Singleline lets '.' cross newlines, so multi-line sensor data is captured whole.
            string pattern = ":(.*?)>";
            string result = _mwvm.TelnetDevice.SendCommandReceiveUntil(command, splitStr);
            Match m = Regex.Match(result, pattern, RegexOptions.Singleline);   // 1 match found
            if (m.Success)
            {
                // The trimmed capture is what the extracted-data dialog shows. Without a match,
                // only a warning is shown.
                string str = m.Groups[1].Value.Trim();

                _dialogService.ShowExtractedDataDialog( str );
            }
            else
            {
                MessageBox.Show("No data found!", "Sensor data", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion GetSensorDataCommand

        #region SetSensorKeyCommand

        private ICommand _cmdSetSensorKey;
        /// <summary>
        /// Apply the command for the command property.
        /// </summary>
        public ICommand CmdSetSensorKey
        {
            get
            {
                return _cmdSetSensorKey ?? (_cmdSetSensorKey = new RelayCommand(p => SetSensorKeyCmdExecute(), p => SetSensorKeyCmdCanExecute()));
            }
        }
        /// <summary>
        /// True or False?
        /// </summary>
        /// <returns>True if sensor is selected.</returns>
        private bool SetSensorKeyCmdCanExecute()
        {
            // Setting a key needs a selection, because the command text is built from its fields.
            return SelectedSensor != null;
        }

        /// <summary>
        /// Execute the 'add key' command, if key is gennerated.
        /// Keys can only be set one time. After that they are static inside device.
        /// </summary>
        private void SetSensorKeyCmdExecute()
        {
            // We must create a local instance of Sensor to use for the dialog
            SensorViewModel s = new SensorViewModel();
            s.Manufacturer = SelectedSensor.Manufacturer;
            s.SerialNumber = SelectedSensor.SerialNumber;
            s.DeviceType = SelectedSensor.DeviceType;
            s.Version = SelectedSensor.Version;

            // Use a dialog service to open the dialog, which fills in the key.
            _dialogService.ShowSetKeyDialog(s);

            // If a key from the dialog is present, send it
            if (!string.IsNullOrEmpty(s.Key))
            {
               string command = $"ADD SENSOR {SelectedSensor.Manufacturer} {SelectedSensor.SerialNumber} {SelectedSensor.DeviceType} {SelectedSensor.Version} {s.Key}";

                // Split pattern depends on verbose response from 'ADD SENSOR' command
                string splitStr = $"{SelectedSensor.Manufacturer}.{SelectedSensor.SerialNumber} {SelectedSensor.DeviceType} {SelectedSensor.Version} key {s.Key} ADDED";

                // Reading stops at the echoed confirmation, which contains the key that was sent.
                string result = _mwvm.TelnetDevice.SendCommandReceiveUntil(command, splitStr);

                // do a test and send a message if not 'ADDED'
                string pattern = "ADDED";
                // Any "ADDED" anywhere in the reply counts as success.
                Match m = Regex.Match(result, pattern, RegexOptions.Singleline);   // 1 match found
                if (m.Success)
                {
                    // Not awaited. DoListSensorsAsync catches its own exceptions, so nothing
                    // escapes from the discarded task.
                    _ = DoListSensorsAsync();       // To udate sensor list at once
                }
                else
                {
                    MessageBox.Show("No key added!", "Sensor", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        #endregion SetSensorKeyCommand

        #region ClearAllSensorsCommand

        private RelayCommand _cmdClearAllSensors;
        /// <summary>
        /// Apply commamd to proeprty.
        /// </summary>
        public ICommand CmdClearAllSensors
        {
            get
            {
                return _cmdClearAllSensors ?? (_cmdClearAllSensors = new RelayCommand(p => ClearAllSensorsCmdExecute(), p => ClearAllSensorsCmdCanExecute()));
            }
        }
        /// <summary>
        /// Alwyas posibleto clear all sensors.
        /// </summary>
        /// <returns>TRUE since we can ALWAYS try to cleal all sensors.</returns>
        private bool ClearAllSensorsCmdCanExecute()
        {
            // Always enabled. The confirmation dialog and the device reply decide whether anything
            // changes.
            return true;
        }

        private void ClearAllSensorsCmdExecute()
        {
            // Place dialogbox in the work area
            Rect availableRect = SystemParameters.WorkArea;

            // A simple dialog with Yes and No buttons and a message
            ConfirmDialog dialog = new ConfirmDialog("Clear all", "Are you sure that you want to delete all sensors?")
            {
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            // must be loaded before showing..
            dialog.Loaded += (s, e) =>
            {
                dialog.Left = availableRect.Left + (availableRect.Width - dialog.ActualWidth) / 3.0;
                dialog.Top = availableRect.Top + (availableRect.Height - dialog.ActualHeight) / 2.0;
            };

            if (dialog.ShowDialog() == true)
            {
                // The list is emptied only when the reply contains "ALL SENSORS CLEARED".
                // Otherwise it stays unchanged and no message is shown.
                if (_mwvm.TelnetDevice.SendCommand("CLEAR ALL SENSORS").Contains("ALL SENSORS CLEARED"))
                {
                    Sensors.Clear();
                    // Set directly, because the device reported that no sensors remain.
                    SensorCount = 0;
                }
            }
        }
        #endregion ClearAllSensorsCommand

        #region AddNewSensorCommand

        private RelayCommand _cmdAddNewSensor;
        /// <summary>
        /// Apple new sensor command tp property.
        /// </summary>
        public ICommand CmdAddNewSensor
        {
            get
            {
                return _cmdAddNewSensor ?? (_cmdAddNewSensor = new RelayCommand(p => AddNewSensorCmdExecute(), p => AddNewSensorCmdCanExecute()));
            }
        }
        /// <summary>
        /// Adding a new sensor is always possible.
        /// </summary>
        /// <returns>Just True.</returns>
        private bool AddNewSensorCmdCanExecute()
        {
            // Always enabled. The dialog talks to the device itself.
            return true;
        }

        private void AddNewSensorCmdExecute()
        {
            // An empty sensor for the dialog to fill in. It is not added to Sensors directly.
            SensorViewModel s = new SensorViewModel();

            // Use a dialog service to open the dialog.
            _dialogService.ShowAddNewSensorDialog(_mwvm.TelnetDevice, s);

            // Refreshes whatever the dialog outcome was, so the list shows what the device now
            // holds.
            _ = DoListSensorsAsync();       // Make a quick update of sensor list
        }
        #endregion AddNewSensorCommand

        #region ListSensorsCommand

        private RelayCommand _cmdListSensors;
        /// <summary>
        /// Apple the command to the property.
        /// </summary>
        public ICommand CmdListSensors
        {
            get
            {
                // Built lazily once, so every binding shares the same command instance.
                return _cmdListSensors ?? (_cmdListSensors = new RelayCommand(p => ListSensorCmdExecute(), p => ListSensorCmdCanExecute()));
            }
        }
        /// <summary>
        /// Indicate if the 'LIST SENSORS' command can execute.
        /// Also check if some con,mand is running.
        /// </summary>
        /// <returns>True if not running sensor task.</returns>
        private bool ListSensorCmdCanExecute()
        {
            // Blocks a second poll while one is in progress, and blocks polling while validation
            // reports an error.
            return (!HasErrors && !TskRunning);
        }

        /// <summary>
        /// Update the sensor list from the device.
        /// </summary>
        private async void ListSensorCmdExecute()
        {
            // async void is needed to match the command delegate. Exceptions are handled inside
            // DoListSensorsAsync.
            await DoListSensorsAsync();
        }

        /// <summary>
        /// Poll the device for its sensors and update the collection.
        /// </summary>
        private async Task DoListSensorsAsync()
        {
            string command = "LIST SENSORS";

            // Set before the await, so the list and auto-search commands are disabled during the
            // round trip.
            TskRunning = true;                              // Task is running
            BtnLabelListSensor = "Updating...";

            try
            {
                // Wait for the termination pattern of the response
                const string endString = "Number of sensors";
                // The reply counts as complete once "Number of sensors" arrives.
                string result = await _mwvm.TelnetDevice.SendCommandReceiveUntilAsync(command, endString);

                // Now, update the collection of sensors
                SensorCount = _model.UpdateSensors(Sensors, result);
            }
            catch (Exception)
            {
                /* If one sensor is not refreshed then no error */
            }
            finally
            {
                // The finally block always restores the label and the flag, even after a failure.
                BtnLabelListSensor = "Update list";
                TskRunning = false;
                // Changing TskRunning does not requery CanExecute by itself. Without this, the
                // buttons could stay disabled.
                CommandManager.InvalidateRequerySuggested();
            }
        }
        #endregion ListSensorsCommand

        #region AutoSearchCommand

        private RelayCommand _cmdAutoSearch;
        /// <summary>
        /// Apply command to property.
        /// </summary>
        public ICommand CmdAutoSearch
        {
            get
            {
                return _cmdAutoSearch ?? (_cmdAutoSearch = new RelayCommand(p => AutoSearchCmdExecute(), p => AutoSearchCmdCanExecute()));
            }
        }
        /// <summary>
        /// Answer if we can execute the auto search command
        /// </summary>
        /// <returns>True if no error and not running..</returns>
        private bool AutoSearchCmdCanExecute()
        {
            // Uses the same gate as listing, so auto search cannot be switched while a poll is
            // running.
            return (!HasErrors && !TskRunning);
        }

        /// <summary>
        /// Execute the auto search command.
        /// </summary>
        private void AutoSearchCmdExecute()
        {
            // SendCommand is synchronous, so the flag is only raised for the duration of this
            // call, and the finally block lowers it even when the command fails.
            TskRunning = true;

            try
            {
                // Use the set function for the paramiter
                if ( AutoSearchActive ) _mwvm.TelnetDevice.SendCommand("SET AUTO Y");
                else _mwvm.TelnetDevice.SendCommand("SET AUTO N");
            }
            finally
            {
                TskRunning = false;
            }
        }
        #endregion AutoSearchCommand

        #region CmdSortByManufacturer

        private RelayCommand _cmdSortByManufacturer;
        public ICommand CmdSortByManufacturer
        {
            get
            {
                // Built lazily once, so every binding shares the same command instance.
                return _cmdSortByManufacturer ?? (_cmdSortByManufacturer = new RelayCommand(p => SortByManufacturerCmdExecute(), p => SortByManufacturerCmdCanExecute()));
            }
        }
        /// <summary>
        /// Sorting is always possible.
        /// </summary>
        /// <returns>Always TRUE.</returns>
        private bool SortByManufacturerCmdCanExecute()
        {
            return true;
        }
        private void SortByManufacturerCmdExecute()
        { 
            // Sorting goes through the shared default view. Bound controls reorder, but the
            // collection itself keeps its order.
            var dataView = CollectionViewSource.GetDefaultView(Sensors);
            // Cleared first, so only one sort key is active at a time.
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription("Manufacturer", ListSortDirection.Ascending));
        }
        #endregion CmdSortByManufacturer

        #region CmdSortBySerialNumber

        private RelayCommand _cmdSortBySerialNumber;
        public ICommand CmdSortBySerialNumber
        {
            get
            {
                return _cmdSortBySerialNumber ?? (_cmdSortBySerialNumber = new RelayCommand(p => SortBySerialNumberCmdExecute(), p => SortBySerialNumberCmdCanExecute()));
            }
        }
        /// <summary>
        /// Sorting is always possible.
        /// </summary>
        /// <returns>Always TRUE.</returns>
        private bool SortBySerialNumberCmdCanExecute()
        {
            return true;
        }
        private void SortBySerialNumberCmdExecute()
        {
            var dataView = CollectionViewSource.GetDefaultView(Sensors);
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription("SerialNumber", ListSortDirection.Ascending));
        }
        #endregion CmdSortBySerialNumber

        #region CmdSortByDeviceType

        private RelayCommand _cmdSortByDeviceType;
        public ICommand CmdSortByDeviceType
        {
            get
            {
                return _cmdSortByDeviceType ?? (_cmdSortByDeviceType = new RelayCommand(p => SortByDeviceTypeCmdExecute(), p => SortByDeviceTypeCmdCanExecute()));
            }
        }
        /// <summary>
        /// Sorting is always possible.
        /// </summary>
        /// <returns>Always TRUE.</returns>
        private bool SortByDeviceTypeCmdCanExecute()
        {
            return true;
        }
        private void SortByDeviceTypeCmdExecute()
        {
            var dataView = CollectionViewSource.GetDefaultView(Sensors);
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription("DeviceType", ListSortDirection.Ascending));
        }
        #endregion CmdSortByDeviceType

        #region CmdSortByVersion

        private RelayCommand _cmdSortByVersion;
        public ICommand CmdSortByVersion
        {
            get
            {
                return _cmdSortByVersion ?? (_cmdSortByVersion = new RelayCommand(p => SortByVersionCmdExecute(), p => SortByVersionCmdCanExecute()));
            }
        }
        /// <summary>
        /// Sorting is always possible.
        /// </summary>
        /// <returns>Always TRUE.</returns>
        private bool SortByVersionCmdCanExecute()
        {
            return true;
        }
        private void SortByVersionCmdExecute()
        {
            var dataView = CollectionViewSource.GetDefaultView(Sensors);
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription("Version", ListSortDirection.Ascending));
        }
        #endregion CmdSortByVersion

        #region CmdSortByDeviceTypeDescription

        private RelayCommand _cmdSortByDeviceTypeDescription;
        public ICommand CmdSortByDeviceTypeDescription
        {
            get
            {
                return _cmdSortByDeviceTypeDescription ?? (_cmdSortByDeviceTypeDescription = new RelayCommand(p => SortByDeviceTypeDescriptionCmdExecute(), p => SortByDeviceTypeDescriptionCmdCanExecute()));
            }
        }
        /// <summary>
        /// Sorting is always possible.
        /// </summary>
        /// <returns>Always TRUE.</returns>
        private bool SortByDeviceTypeDescriptionCmdCanExecute()
        {
            return true;
        }
        private void SortByDeviceTypeDescriptionCmdExecute()
        {
            var dataView = CollectionViewSource.GetDefaultView(Sensors);
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription("DeviceTypeDescription", ListSortDirection.Ascending));
        }
        #endregion CmdSortByDeviceTypeDescription

        #region CmdSortByKeyStatus

        private RelayCommand _cmdSortByKeyStatus;
        public ICommand CmdSortByKeyStatus
        {
            get
            {
                return _cmdSortByKeyStatus ?? (_cmdSortByKeyStatus = new RelayCommand(p => SortByKeyStatusCmdExecute(), p => SortByKeyStatusCmdCanExecute()));
            }
        }
        /// <summary>
        /// Sorting is always possible.
        /// </summary>
        /// <returns>Always TRUE.</returns>
        private bool SortByKeyStatusCmdCanExecute()
        {
            return true;
        }
        private void SortByKeyStatusCmdExecute()
        {
            var dataView = CollectionViewSource.GetDefaultView(Sensors);
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription("KeyStatus", ListSortDirection.Ascending));
        }
        #endregion CmdSortByKeyStatus

        #region CmdSortByStatusReg

        private RelayCommand _cmdSortByStatusReg;
        public ICommand CmdSortByStatusReg
        {
            get
            {
                return _cmdSortByStatusReg ?? (_cmdSortByStatusReg = new RelayCommand(p => SortByStatusRegCmdExecute(), p => SortByStatusRegCmdCanExecute()));
            }
        }
        /// <summary>
        /// Sorting is always possible.
        /// </summary>
        /// <returns>Always TRUE.</returns>
        private bool SortByStatusRegCmdCanExecute()
        {
            return true;
        }
        private void SortByStatusRegCmdExecute()
        {
            var dataView = CollectionViewSource.GetDefaultView(Sensors);
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription("StatusReg", ListSortDirection.Ascending));
        }
        #endregion CmdSortByStatusReg

        #region CmdSortByDuration

        private RelayCommand _cmdSortByDuration;
        public ICommand CmdSortByDuration
        {
            get
            {
                return _cmdSortByDuration ?? (_cmdSortByDuration = new RelayCommand(p => SortByDurationCmdExecute(), p => SortByDurationCmdCanExecute()));
            }
        }
        /// <summary>
        /// Sorting is always possible.
        /// </summary>
        /// <returns>Always TRUE.</returns>
        private bool SortByDurationCmdCanExecute()
        {
            return true;
        }
        private void SortByDurationCmdExecute()
        {
            var dataView = CollectionViewSource.GetDefaultView(Sensors);
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription("Duration", ListSortDirection.Ascending));
        }
        #endregion CmdSortByDuration

        #region CmdSortByRssi

        private RelayCommand _cmdSortByRssi;
        public ICommand CmdSortByRssi
        {
            get
            {
                return _cmdSortByRssi ?? (_cmdSortByRssi = new RelayCommand(p => SortByRssiCmdExecute(), p => SortByRssiCmdCanExecute()));
            }
        }
        /// <summary>
        /// Sorting is always possible.
        /// </summary>
        /// <returns>Always TRUE.</returns>
        private bool SortByRssiCmdCanExecute()
        {
            return true;
        }
        private void SortByRssiCmdExecute()
        {
            var dataView = CollectionViewSource.GetDefaultView(Sensors);
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription("Rssi", ListSortDirection.Ascending));
        }
        #endregion CmdSortByRssi

        #region Validataion
        /// <summary>
        /// Validate IP-address when starting sensor list task.
        /// </summary>
        /// <param name="validationContext"></param>
        /// <returns>Collection of validation results.</returns>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Polls from the IP address, must be set
            if (TskRunning && string.IsNullOrEmpty(_mwvm.DeviceConfig.IpAddress))
                yield return new ValidationResult("IP address must be set.", new[] { "_mwvm.DeviceConfig.IpAddress" });
        }
        #endregion Validataion
    }
}
