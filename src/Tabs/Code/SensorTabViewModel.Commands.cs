/*
 * Holds the sensor tab's command picker and its inputs. Choosing a command from the fixed list
 * sets an info line and up to four parameter labels. Every change to the selection or to a sensor
 * field reruns validation. The IValidatableObject rules check the manufacturer code and serial
 * number, but only for commands that address one sensor. The model is created before anything else
 * and kept in _model, because the selection setter calls it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Sockets;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using ObreRel.Properties;
using ObreRel.Dialogs;


namespace ObreRel.Tabs.Code
{
    /// <summary>
    /// View model for the sensor tab. Its IValidatableObject rules are run by ViewModelBase's
    /// Validate, which fills the errors the view shows.
    /// </summary>
    public partial class SensorTabViewModel : ViewModelBase, IValidatableObject
    {
        // Model, ViewModels and non ObservableProperty variables
        // BindingProperties (ObservableProperty)
        private List<string> _sensorCommandList = new List<string>();
        /// <summary>
        /// Null until the constructor selects the first command; Validate skips every rule while it
        /// is null.
        /// </summary>
        private string _selectedSensorCommand;
        private string _info;
        /// <summary>
        /// The sensor fields start as empty strings rather than null, so the regex checks in
        /// Validate always receive a string at first.
        /// </summary>
        private string _sensorManCode = "";
        private string _sensorSerialNr = "";
        private string _sensorDeviceType = "";
        private string _sensorProtocolVersion = "";
        private string _sensorKey = "";
        private bool _tskRunning;
        private string _btnLabelSensorConfigToDevice = "";

        public SensorTabViewModel()
        {
            // Must run first: assigning SelectedSensorCommand below calls
            // _model.ResetCommandParams, which would fail on a null model.
            _model = new SensorTabModel(this);
            BtnLabelSensorConfigToDevice = "Execute";
            // Index 0 is selected below, so ADD SENSOR is the initial command and sets the first
            // labels.
            SensorCommandList.Add("ADD SENSOR");
            SensorCommandList.Add("LIST SENSOR");
            SensorCommandList.Add("NUMBER OF SENSORS");
            SensorCommandList.Add("CLEAR ALL SENSORS");
            SensorCommandList.Add("DELETE SENSOR");
            SensorCommandList.Add("SET AUTO");
            SensorCommandList.Add("CLEAR AUTO");
            // ADD SENSOR <man code> <serial nbr> <device type> <protocol version> <key>
            // LIST SENSOR <man code> <serial nbr>
            // NUMBER OF SENSORS
            // CLEAR ALL SENSORS
            // DELETE SENSOR <man code> <serial nbr>
            // SET AUTO <device type> <protocol version>
            // CLEAR AUTO
            SelectedSensorCommand = SensorCommandList[0];
            Validate();
        }

        public string SelectedSensorCommand
        {
            // Update the param fields on the view if needed, depended on selection.
            get { return _selectedSensorCommand; }
            set
            {
                // The model's ResetCommandParams runs before the switch writes the labels for the
                // new command; commands without parameters assign only InfoField.
                _model.ResetCommandParams();
                // The cases match the entries of SensorCommandList, each with the parameters its
                // command takes, as listed in the constructor and checked by Validate.
                switch (value)
                {
                    case "ADD SENSOR":
                        InfoField = "ADD SENSOR <man code> <serial nbr> <device type> <protocol version> <key>";
                        CommandParam1 = "Manufacturer code";
                        CommandParam2 = "Serial number";
                        CommandParam3 = "Device type";
                        CommandParam4 = "Protocol version";
                        break;
                    // Shared case: the info line is built from value, so LIST SENSOR gives "LIST
                    // SENSOR <man code> <serial nbr>".
                    case "LIST SENSOR":
                    case "DELETE SENSOR":
                        InfoField = value + " <man code> <serial nbr>";
                        CommandParam1 = "Manufacturer code";
                        CommandParam2 = "Serial number";
                        break;
                    // Only the third and fourth labels are set, so device type and protocol
                    // version use the same label slots as they do for ADD SENSOR.
                    case "SET AUTO":
                        InfoField = "SET AUTO <device type> <protocol version>";
                        CommandParam3 = "Device type";
                        CommandParam4 = "Protocol version";
                        break;
                    case "NUMBER OF SENSORS":
                    case "CLEAR ALL SENSORS":
                    case "CLEAR AUTO":
                        InfoField = value;
                        break;
                    // Reached only by a value outside SensorCommandList; the selection is still
                    // stored below.
                    default:
                        InfoField = "Error: 404, please contact the awesome Velsavo support desk";
                        break;
                }

                // ShowParamBox is computed from all four labels and has no setter, so it is raised
                // here once after the switch; the label setters raise only their own ShowParamN.
                RaisePropertyChanged(nameof(ShowParamBox));
                // The selection is stored after the labels are set, and Validate then runs so the
                // rules see the new command.
                SetProperty(ref _selectedSensorCommand, value);
                Validate();
            }
        }
        public string InfoField
        {
            get { return _info; }
            set { SetProperty(ref _info, value); }
        }
        public List<string> SensorCommandList
        {
            get { return _sensorCommandList; }
            set { SetProperty(ref _sensorCommandList, value); }
        }
        public string CommandParam1
        {
            get { return _commandParam1; }
            set
            {
                // ShowParam1 is raised only when SetProperty reports a real change; assigning the
                // same label again raises nothing. The other three label setters follow the same
                // pattern.
                if (SetProperty(ref _commandParam1, value))
                {
                    RaisePropertyChanged(nameof(ShowParam1));
                }
            }
        }
        public string CommandParam2
        {
            get { return _commandParam2; }
            set
            {
                if (SetProperty(ref _commandParam2, value))
                {
                    RaisePropertyChanged(nameof(ShowParam2));
                }
            }
        }
        public string CommandParam3
        {
            get { return _commandParam3; }
            set
            {
                if (SetProperty(ref _commandParam3, value))
                {
                    RaisePropertyChanged(nameof(ShowParam3));
                }
            }
        }
        public string CommandParam4
        {
            get { return _commandParam4; }
            set
            {
                if (SetProperty(ref _commandParam4, value))
                {
                    RaisePropertyChanged(nameof(ShowParam4));
                }
            }
        }
        /// <summary>
        /// True when at least one parameter holds non-whitespace text.
        /// </summary>
        public bool ShowParamBox => ShowParam1 || ShowParam2 || ShowParam3 || ShowParam4;
        /// <summary>
        /// Each is true when its label holds non-whitespace text: "Device type" gives true, while
        /// "" or "  " gives false.
        /// </summary>
        public bool ShowParam1 => (!string.IsNullOrWhiteSpace(_commandParam1));
        public bool ShowParam2 => (!string.IsNullOrWhiteSpace(_commandParam2));
        public bool ShowParam3 => (!string.IsNullOrWhiteSpace(_commandParam3));
        public bool ShowParam4 => (!string.IsNullOrWhiteSpace(_commandParam4));
        /// <summary>
        /// Every sensor field setter reruns validation, so the error list follows each edit.
        /// </summary>
        public string SensorManCode
        {
            get { return _sensorManCode; }
            set { SetProperty(ref _sensorManCode, value); Validate(); }
        }
        public string SensorSerialNr
        {
            get { return _sensorSerialNr; }
            set { SetProperty(ref _sensorSerialNr, value); Validate(); }
        }
        public string SensorDeviceType
        {
            get { return _sensorDeviceType; }
            set { SetProperty(ref _sensorDeviceType, value); Validate(); }
        }
        public string SensorProtocolVersion
        {
            get { return _sensorProtocolVersion; }
            set { SetProperty(ref _sensorProtocolVersion, value); Validate(); }
        }
        public string SensorKey
        {
            get { return _sensorKey; }
            set { SetProperty(ref _sensorKey, value); Validate(); }
        }
        public bool TskRunning
        {
            get { return _tskRunning; }
            set { SetProperty(ref _tskRunning, value); Validate(); }
        }
        public string BtnLabelSensorConfigToDevice
        {
            get { return _btnLabelSensorConfigToDevice; }
            set { SetProperty(ref _btnLabelSensorConfigToDevice, value); }
        }

        /// <summary>
        /// Yields results only for ADD SENSOR, LIST SENSOR and DELETE SENSOR; every other command
        /// yields nothing.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (SelectedSensorCommand != null)
            {
                switch (SelectedSensorCommand)
                {
                    case "ADD SENSOR":
                    case "LIST SENSOR":
                    case "DELETE SENSOR":
                        // An empty code yields this error and also the format error below, because
                        // the pattern needs exactly three characters.
                        if (string.IsNullOrEmpty(SensorManCode))
                        {
                            yield return new ValidationResult("Manufacturer code must be set.",
                                new[] { nameof(SensorManCode) });
                        }

                        // Exactly three characters, each an uppercase letter or one of @ [ \ ] ^ _
                        // (ASCII 0x40 to 0x5F). For example, "ABC" and "A@_" pass, while "abc" and
                        // "AB1" fail.
                        var manCodePattern = new Regex(@"^[@A-Z\[\\\]\^_]{3}$");
                        {
                            if (!manCodePattern.IsMatch(SensorManCode))
                            {
                                yield return new ValidationResult(
                                    "Manufacturer code has wrong format.",
                                    new[] { nameof(SensorManCode) });
                            }
                        }

                        if (string.IsNullOrEmpty(SensorSerialNr))
                        {
                            yield return new ValidationResult("SensorSerialNr code must be set.",
                                new[] { nameof(SensorSerialNr) });
                        }

                        // Exactly eight ASCII digits: "12345678" passes, while "1234567" and
                        // "1234567A" fail. An empty value again yields both errors.
                        var serialNrPattern = new Regex(@"^[0-9]{8}$");
                        {
                            if (!serialNrPattern.IsMatch(SensorSerialNr))
                            {
                                yield return new ValidationResult(
                                    "SensorSerialNr code has wrong format.",
                                    new[] { nameof(SensorSerialNr) });
                            }
                        }

                        break;
                }
            }
        }
    }
}
