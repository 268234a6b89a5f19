/*
 * Edits the key of one sensor: the constructor copies the sensor's manufacturer, serial number,
 * device type and version into display properties, and SensorKey is validated as it is typed. The
 * save command is enabled only while HasErrors is false, and it writes the key to the sensor and
 * raises RequestClose. The close command raises RequestClose without touching the sensor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace ObreRel.Dialogs.Code
{
    class SetKeyDialogViewModel : ViewModelBase, IValidatableObject, INotifyPropertyChanged
    {
        private SensorViewModel? _sensor;
        public SensorViewModel? Sensor { get { return _sensor; } set { SetProperty(ref _sensor, value); } }

        #region Properties
        string? _sensorManCode = "";
        public string? SensorManCode { get { return _sensorManCode; } set { SetProperty(ref _sensorManCode, value); } }
        string? _sensorSerialNr = "";
        public string? SensorSerialNr { get { return _sensorSerialNr; } set { SetProperty(ref _sensorSerialNr, value); } }
        string? _sensorDeviceType = "";
        public string? SensorDeviceType { get { return _sensorDeviceType; } set { SetProperty(ref _sensorDeviceType, value); } }
        string? _sensorProtocolVersion = "";
        public string? SensorProtocolVersion { get { return _sensorProtocolVersion; } set { SetProperty(ref _sensorProtocolVersion, value); } }
        string? _sensorKey = "";
        /// <summary>
        /// Validation runs on each change, so HasErrors follows the key as it is typed.
        /// </summary>
        public string? SensorKey { get { return _sensorKey; } set { SetProperty(ref _sensorKey, value); Validate(); } }

        /// <summary>
        /// Exactly 32 hex digits and nothing else.
        /// </summary>
        private string sensorKeyPattern = @"^[a-fA-F0-9]{32}$";
        #endregion

        #region Constructors
        public SetKeyDialogViewModel(SensorViewModel sensor)
        {
            // The sensor's fields are read straight away, so a non-null sensor is expected. The
            // key field starts empty rather than being copied from the sensor.
            Sensor = sensor;

            SensorManCode = Sensor.Manufacturer;
            SensorSerialNr = Sensor.SerialNumber;
            SensorDeviceType = Sensor.DeviceType;
            SensorProtocolVersion = Sensor.Version;
        }
        #endregion
        
        #region Commands
        /// <summary>
        /// Raised after a save and on cancel alike, with no argument telling the two apart.
        /// </summary>
        public event Action? RequestClose;
        #endregion

        #region Save
        RelayCommand _cmdSetKey;
        public ICommand CmdSetKey
        {
            get
            {
                return _cmdSetKey ?? (_cmdSetKey = new RelayCommand(param => SetKeyCmdExecute(), param => SetKeyCmdCanExecute()));
            }
        }
        private bool SetKeyCmdCanExecute()
        {
            return HasErrors == false;
        }
        private void SetKeyCmdExecute()
        {
            // This is reached only through the command, which HasErrors gates, so the key written
            // here has passed validation.
            Sensor.Key = SensorKey;
            RequestClose?.Invoke();
        }
        #endregion

        RelayCommand _cmdClose;
        public ICommand CmdClose
        {
            get
            {
                return _cmdClose ?? (_cmdClose = new RelayCommand(param => CloseCmdExecute(), param => CloseCmdCanExecute()));
            }
        }
        private bool CloseCmdCanExecute()
        {
            return true;
        }

        private void CloseCmdExecute()
        {
            // Cancelling leaves the sensor's key unchanged.
            RequestClose?.Invoke();
        }

        /// <summary>
        /// A null or empty key gives only the must-be-set error, and otherwise the format check
        /// applies. Example: 00112233445566778899AABBCCDDEEFF passes, while the same key with a 0x
        /// prefix or one digit fewer fails, because the pattern is anchored at both ends.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext? validationContext)
        {
            if (string.IsNullOrEmpty(SensorKey))
                yield return new ValidationResult("Key must be set.", ["SensorKey"]);
            else
            {
                Regex? regex = new Regex(sensorKeyPattern);
                if (!regex.IsMatch(SensorKey))
                    yield return new ValidationResult("Key wrong format.", ["SensorKey"]);
            }
        }
    }
}
