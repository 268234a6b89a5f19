using System.Globalization;

namespace ObreRel;

/// <summary>
/// One sensor (meter) the gateway listens to, as listed by 'LIST SENSORS' or entered in a dialog.
/// </summary>
public class SensorViewModel : ViewModelBase
{
    // Wireless M-Bus device types (EN 13757-3), keyed by their code
    private static readonly Dictionary<int, string> _deviceTypes = new()
    {
        [0x00] = "Other",
        [0x01] = "Oil",
        [0x02] = "Electricity",
        [0x03] = "Gas",
        [0x04] = "Heat (outlet)",
        [0x05] = "Steam",
        [0x06] = "Warm water",
        [0x07] = "Water",
        [0x08] = "Heat cost allocator",
        [0x09] = "Compressed air",
        [0x0A] = "Cooling load (outlet)",
        [0x0B] = "Cooling load (inlet)",
        [0x0C] = "Heat (inlet)",
        [0x0D] = "Heat / cooling load",
        [0x0E] = "Bus / system component",
        [0x0F] = "Unknown medium",
        [0x15] = "Hot water",
        [0x16] = "Cold water",
        [0x17] = "Dual register water",
        [0x18] = "Pressure",
        [0x19] = "A/D converter",
        [0x1A] = "Smoke detector",
        [0x1B] = "Room sensor",
        [0x1C] = "Gas detector",
        [0x20] = "Breaker (electricity)",
        [0x21] = "Valve (gas or water)",
        [0x25] = "Customer unit (display)",
        [0x28] = "Waste water",
        [0x29] = "Garbage",
        [0x2A] = "Carbon dioxide",
        [0x31] = "Communication controller",
        [0x32] = "Unidirectional repeater",
        [0x33] = "Bidirectional repeater",
        [0x36] = "Radio converter (system side)",
        [0x37] = "Radio converter (meter side)",
    };

    private string _manufacturer;
    private string _serialNumber;
    private string _deviceType;
    private string _version;
    private string _key;
    private string _keyStatus;
    private string _statusReg;
    private string _duration;
    private string _rssi;

    /// <summary>
    /// An empty sensor, filled in by a dialog or a file import.
    /// </summary>
    public SensorViewModel()
    {
    }

    /// <summary>
    /// A sensor read from one line of the 'LIST SENSORS' reply.
    /// </summary>
    public SensorViewModel(string sensorLine)
    {
        UpdateSensorValues(sensorLine);
    }

    public string Manufacturer { get => _manufacturer; set => SetProperty(ref _manufacturer, value); }
    public string SerialNumber { get => _serialNumber; set => SetProperty(ref _serialNumber, value); }
    public string DeviceType
    {
        get => _deviceType;
        set
        {
            if (SetProperty(ref _deviceType, value))
            {
                RaisePropertyChanged(nameof(DeviceTypeDescription));
            }
        }
    }
    public string DeviceTypeDescription => GetSensorDescription(_deviceType);
    public string Version { get => _version; set => SetProperty(ref _version, value); }
    public string Key { get => _key; set => SetProperty(ref _key, value); }
    public string KeyStatus { get => _keyStatus; set => SetProperty(ref _keyStatus, value); }
    public string StatusReg { get => _statusReg; set => SetProperty(ref _statusReg, value); }
    public string Duration { get => _duration; set => SetProperty(ref _duration, value); }
    public string Rssi { get => _rssi; set => SetProperty(ref _rssi, value); }

    /// <summary>
    /// Reads the space separated fields of a 'LIST SENSORS' line: manufacturer, serial number,
    /// device type, version, key status, status register, duration and RSSI. Missing fields are
    /// left empty.
    /// </summary>
    public void UpdateSensorValues(string sensorLine)
    {
        string[] fields = sensorLine.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        string field(int i) => i < fields.Length ? fields[i] : "";

        Manufacturer = field(0);
        SerialNumber = field(1);
        DeviceType = field(2);
        Version = field(3);
        KeyStatus = field(4);
        StatusReg = field(5);
        Duration = field(6);
        Rssi = field(7);
    }

    /// <summary>
    /// The device type name for a hex code, with or without a leading zero ("7", "07" and "1A").
    /// Codes that are not hex, or not in the table, give "Unknown".
    /// </summary>
    public static string GetSensorDescription(string deviceType)
    {
        if (int.TryParse(deviceType, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code)
            && _deviceTypes.TryGetValue(code, out string? description))
        {
            return description;
        }
        return "Unknown";
    }
}
