/*
 * Collects sensors to add to a device over a TelnetHandler, either from manual entry or from a
 * chosen text or CSV file, and sends each one as an "ADD SENSOR" command. Manual entry arrives
 * through five field properties, or through one line that UpdateSensorFromOneLine splits into
 * them. Each field setter calls Validate, and the format rules live in the IValidatableObject
 * iterator at the end. Selecting a file fills FileContent, SensorsInFile and
 * NrOfSensorsFoundInFile, and that count together with HasErrors decides whether the add command
 * is enabled. CurrentDialogMode switches between the file import and manual views through two
 * commands, each enabled only in the other mode.
 */
using ObreRel.Code.BaseClasses;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace ObreRel.Dialogs.Code
{
    /// <seealso cref="ObreRel.ViewModelBase" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    /// <seealso cref="System.ComponentModel.DataAnnotations.IValidatableObject" />
    public class AddNewSensorDialogViewModel : ViewModelBase, INotifyPropertyChanged, IValidatableObject
    {
        /// <summary>
        /// The two views the dialog can show; CurrentDialogMode holds the active one, and
        /// IsDialogFileImport and IsDialogMultiConfig expose it as booleans for binding.
        /// </summary>
        public enum DialogMode
        {
            FileImport,
            MultiConfig
        }

        // Events
        public event Action? RequestClose;
        /// <summary>
        /// Raised through OnPropertyChanged in this class, which several setters call explicitly
        /// after SetProperty.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        //properties and variables
        public TelnetHandler telnetDevice;
        private DialogMode _currentDialogMode = DialogMode.FileImport;
        private string _tooltipManCode;
        private string _tooltipSerialNr;
        private string _tooltipDeviceType;
        private string _tooltipProtocolVersion;
        private string _tooltipKey;
        private string _sensorOneLine;
        private SensorViewModel? _sensor;
        private string _filePath;
        private string _fileContent;
        /// <summary>
        /// Mirrors SensorsInFile.Count after each file selection; AddCmdCanExecute and
        /// AddCmdExecute read this value, not the collection.
        /// </summary>
        private int _nrOfSensorsFoundInFile;

        private RelayCommand _cmdShowFileImportView;
        private RelayCommand _cmdShowMultiConfigView;
        private RelayCommand _cmdSelectFile;
        private RelayCommand _cmdAdd;
        private RelayCommand _cmdClose;
        /// <summary>
        /// Computed from the collection, so nothing announces its change by itself;
        /// SelectFileCmdExecute raises it by name after refilling the list.
        /// </summary>
        public bool HasSensorsInFile => SensorsInFile.Count > 0;
        public ObservableCollection<SensorViewModel> SensorsInFile { get; } = new();

        public AddNewSensorDialogViewModel(TelnetHandler TelnetDevice, SensorViewModel sensor)
        {
            Sensor = new SensorViewModel();
            telnetDevice = TelnetDevice;
            // The field starts at FileImport, so this assignment is a real change, the setter
            // notifies, and the dialog opens in the manual entry view.
            CurrentDialogMode = DialogMode.MultiConfig;
            TooltipManCode = "Consists of 3 upper characters of A-Z";
            TooltipSerialNr = "Consists of 8 characters of 0-9";
            TooltipDeviceType = "Consists of 2 HEX characters of 0-9,A-F";
            TooltipProtocolVersion = "Consists of 2 HEX characters of 0-9,A-F";
            TooltipKey = "Consists of 32 HEX characters of 0-9,A-F";
        }

        public DialogMode CurrentDialogMode
        {
            get => _currentDialogMode;
            set
            {
                // Only a real change notifies, and the two derived booleans are announced with it
                // so bound views follow the mode.
                if (_currentDialogMode != value)
                {
                    _currentDialogMode = value;
                    OnPropertyChanged(nameof(CurrentDialogMode));
                    OnPropertyChanged(nameof(IsDialogFileImport));
                    OnPropertyChanged(nameof(IsDialogMultiConfig));
                }
            }
        }

        public bool IsDialogFileImport => CurrentDialogMode == DialogMode.FileImport;
        public bool IsDialogMultiConfig => CurrentDialogMode == DialogMode.MultiConfig;

        /// <summary>
        /// After SetProperty, the explicit OnPropertyChanged raises this class's event whether or
        /// not the value changed.
        /// </summary>
        public string TooltipManCode { get => _tooltipManCode; set { SetProperty(ref _tooltipManCode, value); OnPropertyChanged(nameof(TooltipManCode)); } }
        public string TooltipSerialNr { get => _tooltipSerialNr; set { SetProperty(ref _tooltipSerialNr, value); OnPropertyChanged(nameof(TooltipSerialNr)); } }
        public string TooltipDeviceType { get => _tooltipDeviceType; set { SetProperty(ref _tooltipDeviceType, value); OnPropertyChanged(nameof(TooltipDeviceType)); } }
        public string TooltipProtocolVersion { get => _tooltipProtocolVersion; set { SetProperty(ref _tooltipProtocolVersion, value); OnPropertyChanged(nameof(TooltipProtocolVersion)); } }
        public string TooltipKey { get => _tooltipKey; set { SetProperty(ref _tooltipKey, value); OnPropertyChanged(nameof(TooltipKey)); } }
        public string SensorOneLine
        {
            get => _sensorOneLine;
            set
            {
                // Assigning the same text again does nothing, so the fields are not parsed again.
                if (_sensorOneLine != value)
                {
                    _sensorOneLine = value;

                    OnPropertyChanged(nameof(SensorOneLine));
                    // Parsing follows the notification, so the one line overwrites whatever was
                    // typed into the five fields.
                    UpdateSensorFromOneLine();
                }
            }
        }
        /// <summary>
        /// Upper-cases the line, splits it on any run of dots, commas or whitespace, and assigns
        /// the parts in order to manufacturer, serial, device type, version and key; missing parts
        /// become empty. Example: "abc 12345678,1a.01" gives ABC, 12345678, 1A, 01 and an empty
        /// key. Blank input leaves the fields as they are.
        /// </summary>
        private void UpdateSensorFromOneLine()
        {
            if (!string.IsNullOrWhiteSpace(SensorOneLine))
            {
                // A leading separator makes the first part empty and shifts every value one place
                // to the right; parts beyond the fifth are ignored.
                var parts = Regex.Split(SensorOneLine.ToUpperInvariant(), @"[.,\s]+");

                SensorManCode = parts.Length > 0 && parts[0] != null ? parts[0] : "";
                SensorSerialNr = parts.Length > 1 && parts[1] != null ? parts[1] : "";
                SensorDeviceType = parts.Length > 2 && parts[2] != null ? parts[2] : "";
                SensorProtocolVersion = parts.Length > 3 && parts[3] != null ? parts[3] : "";
                SensorKey = parts.Length > 4 && parts[4] != null ? parts[4] : "";
            }
        }

        /// <summary>
        /// Set in the constructor; the add command sends the five Sensor string properties, not
        /// this object.
        /// </summary>
        public SensorViewModel? Sensor
        {
            get => _sensor;
            set => SetProperty(ref _sensor, value);
        }

        public string FilePath
        {
            get => _filePath;
            // Unlike the sensor fields, this calls the IValidatableObject Validate with a null
            // context. It is an iterator, so this call runs none of its checks until something
            // enumerates the result.
            set { SetProperty(ref _filePath, value); OnPropertyChanged(nameof(FilePath)); Validate(null!); }
        }

        /// <summary>
        /// Holds the file text, or the error message when reading failed.
        /// </summary>
        public string FileContent
        {
            get => _fileContent;
            set
            {
                if (_fileContent != value)
                {
                    _fileContent = value;

                    OnPropertyChanged(nameof(FileContent));
                }
            }
        }
        public int NrOfSensorsFoundInFile
        {
            get => _nrOfSensorsFoundInFile;
            set
            {
                if (_nrOfSensorsFoundInFile != value)
                {
                    _nrOfSensorsFoundInFile = value;

                    OnPropertyChanged(nameof(NrOfSensorsFoundInFile));
                }
            }
        }

        /// <summary>
        /// Each of the five field setters stores, notifies and validates; they also run when
        /// UpdateSensorFromOneLine or the reset in AddCmdExecute assigns them.
        /// </summary>
        public string SensorManCode
        {
            get => _sensorManCode;
            set { SetProperty(ref _sensorManCode, value); OnPropertyChanged(nameof(SensorManCode)); Validate(); }
        }
        private string _sensorManCode = "";

        public string SensorSerialNr
        {
            get => _sensorSerialNr;
            set { SetProperty(ref _sensorSerialNr, value); OnPropertyChanged(nameof(SensorSerialNr)); Validate(); }
        }
        private string _sensorSerialNr = "";

        public string SensorDeviceType
        {
            get => _sensorDeviceType;
            set { SetProperty(ref _sensorDeviceType, value); OnPropertyChanged(nameof(SensorDeviceType)); Validate(); }
        }
        private string _sensorDeviceType = "";

        public string SensorProtocolVersion
        {
            get => _sensorProtocolVersion;
            set { SetProperty(ref _sensorProtocolVersion, value); OnPropertyChanged(nameof(SensorProtocolVersion)); Validate(); }
        }
        private string _sensorProtocolVersion = "";

        public string SensorKey
        {
            get => _sensorKey;
            set { SetProperty(ref _sensorKey, value); OnPropertyChanged(nameof(SensorKey)); Validate(); }
        }
        private string _sensorKey = "";


        /// <summary>
        /// Each command is built on first access and cached in its field, so bindings get the same
        /// instance every time.
        /// </summary>
        public ICommand CmdShowFileImportView => _cmdShowFileImportView ?? (_cmdShowFileImportView = new RelayCommand(p => { ShowFileImportViewCmdExecute(); }, p => { return ShowFileImportViewCmdCanExecute(); }));
        /// <summary>
        /// The two view commands are each enabled only in the mode they leave, so the button for
        /// the active view is disabled.
        /// </summary>
        private bool ShowFileImportViewCmdCanExecute()
        {
            return CurrentDialogMode == DialogMode.MultiConfig;
        }
        private void ShowFileImportViewCmdExecute()
        {
            CurrentDialogMode = DialogMode.FileImport;
        }

        public ICommand CmdShowMultiConfigView => _cmdShowMultiConfigView ?? (_cmdShowMultiConfigView = new RelayCommand(p => { ShowMultiConfigViewCmdExecute(); }, p => { return ShowMultiConfigViewCmdCanExecute(); }));
        private bool ShowMultiConfigViewCmdCanExecute()
        {
            return CurrentDialogMode == DialogMode.FileImport;
        }
        private void ShowMultiConfigViewCmdExecute()
        {
            CurrentDialogMode = DialogMode.MultiConfig;
        }

        public ICommand CmdSelectFile => _cmdSelectFile ?? (_cmdSelectFile = new RelayCommand(p => { SelectFileCmdExecute(); }, p => { return SelectFileCmdCanExecute(); }));
        private bool SelectFileCmdCanExecute()
        {
            return true;
        }
        /// <summary>
        /// File content is read twice, once for display and once for parsing. A file that cannot be
        /// read shows the error in place of its content and yields no sensors.
        /// </summary>
        private void SelectFileCmdExecute()
        {
            OpenFileDialog openFileDialog = new()
            {
                Filter = "Text and CSV files (*.txt;*.csv)|*.txt;*.csv|Text files (*.txt)|*.txt|CSV files (*.csv)|*.csv|All files (*.*)|*.*"
            };
            // ShowDialog returns a nullable bool and only true proceeds, so cancelling leaves the
            // path, content and list unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                // The path is set before reading, so it is shown even when the read fails.
                FilePath = openFileDialog.FileName;
                var sensors = new List<SensorViewModel>();
                try
                {
                    FileContent = File.ReadAllText(FilePath);
                    sensors = ParseSensorsFromFile(openFileDialog.FileName);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // Only IO and access errors are caught here; other exception types are not
                    // handled in this method.
                    FileContent = "Error reading file: " + ex.Message;
                }

                // Cleared before filling, so a new selection replaces the earlier list; after a
                // failed read the list ends up empty because sensors is still the empty list
                // created above.
                SensorsInFile.Clear();
                foreach (var sensor in sensors)
                {
                    SensorsInFile.Add(sensor);
                }
                NrOfSensorsFoundInFile = SensorsInFile.Count;
                OnPropertyChanged(nameof(HasSensorsInFile));
            }
        }

        public ICommand CmdAdd => _cmdAdd ?? (_cmdAdd = new RelayCommand(p => { AddCmdExecute(); }, p => { return AddCmdCanExecute(); }));

        private bool AddCmdCanExecute()
        {
            // Example: with HasErrors true and 2 sensors from the file this returns true, and a
            // click sends only the file sensors, because the manual part also requires no errors.
            return !HasErrors || NrOfSensorsFoundInFile > 0;
        }

        /// <summary>
        /// The manual sensor and the file sensors are both sent when both are present. The manual
        /// part runs only when a serial number is entered and the manual fields have no errors.
        /// Each send waits for the gateway to answer "ADDED".
        /// </summary>
        private void AddCmdExecute()
        {
            string sendCommandString;
            // An empty serial skips the manual sensor even when HasErrors is false, so a file-only
            // add sends nothing from the manual fields.
            if (SensorSerialNr != "" && !HasErrors)
            {
                sendCommandString = string.Format("ADD SENSOR {0} {1} {2} {3} {4}", SensorManCode, SensorSerialNr, SensorDeviceType, SensorProtocolVersion, SensorKey);
                // Success is judged only by whether the returned text contains "ADDED".
                if (telnetDevice.SendCommandReceiveUntil(sendCommandString, "ADDED").Contains("ADDED"))
                {
                    MessageBox.Show("Successfully added.", "Sensor", MessageBoxButton.OK, MessageBoxImage.None);
                }
                else
                {
                    MessageBox.Show("Was not added!.", "Sensor", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            if (NrOfSensorsFoundInFile != 0)
            {
                int TrueCount = 0;
                int FalseCount = 0;
                // Every file sensor is sent in turn whatever happened to earlier ones, and only
                // the counts are kept.
                foreach (SensorViewModel sensor in SensorsInFile)
                {
                    // Optional fields that ParseSensorsFromFile left null format as empty strings,
                    // so a line with only manufacturer and serial sends "ADD SENSOR ABC 12345678"
                    // followed by three spaces.
                    sendCommandString = string.Format("ADD SENSOR {0} {1} {2} {3} {4}", sensor.Manufacturer, sensor.SerialNumber, sensor.DeviceType, sensor.Version, sensor.Key);
                    if (telnetDevice.SendCommandReceiveUntil(sendCommandString, "ADDED").Contains("ADDED"))
                    {
                        TrueCount++;
                    }
                    else
                    {
                        FalseCount++;
                    }
                }

                // One summary for the whole file: with 4 sensors of which 3 answered "ADDED" it
                // reads "Successfully added 3 of 4 sensors."; the warning appears only when none
                // succeeded.
                if (TrueCount > 0)
                {
                    MessageBox.Show($"Successfully added {TrueCount} of {TrueCount + FalseCount} sensors.", "Sensor", MessageBoxButton.OK, MessageBoxImage.None);
                }
                else
                {
                    MessageBox.Show("No sensors was added!.", "Sensor", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            // Reset data
            SensorOneLine = "";
            // Setting SensorOneLine to empty does not clear the fields, because
            // UpdateSensorFromOneLine skips blank input, so each field is cleared here; the file
            // list and its count are left as they are.
            SensorManCode = "";
            SensorSerialNr = "";
            SensorDeviceType = "";
            SensorProtocolVersion = "";
            SensorKey = "";
        }

        public ICommand CmdClose => _cmdClose ?? (_cmdClose = new RelayCommand(p => { CloseCmdExecute(); }, p => { return CloseCmdCanExecute(); }));
        private bool CloseCmdCanExecute()
        {
            return true;
        }
        private void CloseCmdExecute()
        {
            // Only raises RequestClose; the subscriber does the closing.
            RequestClose?.Invoke();
        }

        /// <summary>
        /// Reads the file again line by line and keeps the lines whose first two fields are a
        /// three-letter upper-case manufacturer and an eight-digit serial; other lines are skipped
        /// without notice. Optional fields three to five keep their positions and become null when
        /// they don't match. Example: "ABC;12345678;1a;zz" yields device type 1A, a null version
        /// and a null key.
        /// </summary>
        private List<SensorViewModel> ParseSensorsFromFile(string filePath)
        {
            List<SensorViewModel> sensors = new List<SensorViewModel>();
            var Lines = File.ReadAllLines(filePath);
            foreach (var line in Lines)
            {
                // Replace ',' ' ' and ';' with '.', then split by '.'
                var fields = line.Replace(",", ".").Replace(" ", ".").Replace(";", ".").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                // RemoveEmptyEntries collapses repeated separators, so "ABC,,12345678" still has
                // two fields.
                if (fields.Length >= 2)
                {
                    var manufacturer = fields[0];
                    var serial = fields[1];

                    // The manufacturer check is case-sensitive, so "abc" rejects the line, while
                    // the hex fields below accept lower case and are upper-cased.
                    if (Regex.IsMatch(manufacturer, @"^[A-Z]{3}$") && Regex.IsMatch(serial, @"^\d{8}$"))
                    {
                        var deviceType = fields.Length > 2 && Regex.IsMatch(fields[2], @"^[0-9A-Fa-f]{2}$") ? fields[2].ToUpper() : null;
                        var version = fields.Length > 3 && Regex.IsMatch(fields[3], @"^[0-9A-Fa-f]{2}$") ? fields[3].ToUpper() : null;
                        var key = fields.Length > 4 && Regex.IsMatch(fields[4], @"^[0-9A-Fa-f]{32}$") ? fields[4].ToUpper() : null;

                        sensors.Add(new SensorViewModel
                        {
                            Manufacturer = manufacturer,
                            SerialNumber = serial,
                            DeviceType = deviceType,
                            Version = version,
                            Key = key
                        });
                    }
                }
            }
            return sensors;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Yields one ValidationResult per broken rule, each tagged with its property. Manufacturer
        /// and serial are required; device type, version and key are optional, but a version needs
        /// a device type and a key needs both. Example: a key with empty device type and version
        /// yields two errors, or three if the key also has the wrong length, besides any
        /// manufacturer or serial errors.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The format check accepts exactly three characters, each A to Z or one of @ [ \ ] ^
            // _.
            if (string.IsNullOrEmpty(SensorManCode))
            {
                yield return new ValidationResult("Manufacturer code must be set.", new[] { nameof(SensorManCode) });
            }
            else if (!new Regex(@"^[@A-Z\[\\\]\^_]{3}$").IsMatch(SensorManCode))
            {
                yield return new ValidationResult("Manufacturer code has wrong format.", new[] { nameof(SensorManCode) });
            }

            if (string.IsNullOrEmpty(SensorSerialNr))
            {
                yield return new ValidationResult("Serial number must be set.", new[] { nameof(SensorSerialNr) });
            }
            else if (!new Regex(@"^[0-9]{8}$").IsMatch(SensorSerialNr))
            {
                yield return new ValidationResult("Serial number has wrong format.", new[] { nameof(SensorSerialNr) });
            }

            // An empty device type passes here; only a non-empty value is format-checked.
            if (!string.IsNullOrEmpty(SensorDeviceType) && !new Regex(@"^[0-9A-Fa-f]{2}$").IsMatch(SensorDeviceType))
            {
                yield return new ValidationResult("Device type has wrong format.", new[] { nameof(SensorDeviceType) });
            }

            if (!string.IsNullOrEmpty(SensorProtocolVersion))
            {
                if (!new Regex(@"^[0-9A-Fa-f]{2}$").IsMatch(SensorProtocolVersion))
                {
                    yield return new ValidationResult("Protocol version has wrong format.", new[] { nameof(SensorProtocolVersion) });
                }
                if (string.IsNullOrEmpty(SensorDeviceType))
                {
                    yield return new ValidationResult("Device type must be set if protocol version is specified.", new[] { nameof(SensorDeviceType) });
                }
            }

            if (!string.IsNullOrEmpty(SensorKey))
            {
                if (!new Regex(@"^[a-fA-F0-9]{32}$").IsMatch(SensorKey))
                {
                    yield return new ValidationResult("Key has wrong format.", new[] { nameof(SensorKey) });
                }
                if (string.IsNullOrEmpty(SensorDeviceType))
                {
                    yield return new ValidationResult("Device type must be set if protocol version is specified.", new[] { nameof(SensorDeviceType) });
                }
                if (string.IsNullOrEmpty(SensorProtocolVersion))
                {
                    yield return new ValidationResult("Version must be set if key is specified.", new[] { nameof(SensorProtocolVersion) });
                }
            }
        }
    }
}
