// Stand-in for the wireless M-Bus LAN gateway (a device, which is not rebuilt here). It listens on
// its IP setting (127.0.0.1 at start, a saved new one after the session that saved it) and speaks
// the gateway's telnet protocol as the program uses it (shared/NOTES.md): one connection at a time,
// a password login, the network settings, the sensor list, auto search, the password, reboot and
// logout. Everything lives in memory and is lost when it stops.
//
// Start: dotnet run --project stubs/Gateway -- <port> <password>
using System.Net;
using System.Net.Sockets;
using System.Text;

if (args.Length != 2 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: Gateway <port> <password>");
    return 2;
}
new Gateway(args[1]).Listen(port);
return 0;

/// <summary>
/// The gateway's state and its answers to each command.
/// </summary>
class Gateway
{
    private const string SerialNumber = "10000001";
    private const int LockAfterWrongTries = 3;
    private static readonly string[] SettingNames = { "IP", "GW", "MASK", "IN PORT", "OUT PORT" };

    private readonly string _defaultPassword;
    private string _password;
    private int _wrongTries;
    private bool _autoSearch;
    // The running settings; SAVE SETTINGS copies them to the saved ones, which a reboot restores.
    private Dictionary<string, string> _settings = new()
    {
        ["IP"] = "127.0.0.1", ["GW"] = "127.0.0.1", ["MASK"] = "255.0.0.0", ["IN PORT"] = "4000", ["OUT PORT"] = "4001",
    };
    private Dictionary<string, string> _savedSettings;
    private readonly List<Sensor> _sensors = new();

    public Gateway(string password)
    {
        _defaultPassword = _password = password;
        _savedSettings = new(_settings);
    }

    public void Listen(int port)
    {
        string address = _settings["IP"];
        var listener = new TcpListener(IPAddress.Parse(address), port);
        listener.Start();
        Console.WriteLine($"Gateway stand-in listening on {address}:{port}");
        while (true)
        {
            using TcpClient client = listener.AcceptTcpClient();
            Console.WriteLine("connected");
            try
            {
                Serve(client.GetStream());
            }
            catch (IOException)
            {
                // The program dropped the link.
            }
            Console.WriteLine("disconnected");

            // Like the gateway, come back at a newly saved IP address once the session has ended.
            string saved = _savedSettings["IP"];
            if (saved != address)
            {
                try
                {
                    var moved = new TcpListener(IPAddress.Parse(saved), port);
                    moved.Start();
                    listener.Stop();
                    (listener, address) = (moved, saved);
                    Console.WriteLine($"listening on {address}:{port}");
                }
                catch (Exception e) when (e is FormatException or SocketException)
                {
                    Console.WriteLine($"cannot listen on {saved}: {e.Message}; staying on {address}");
                }
            }
        }
    }

    /// <summary>
    /// One session: the login, then one reply a command line until the link closes.
    /// </summary>
    private void Serve(NetworkStream stream)
    {
        var reader = new StreamReader(stream, Encoding.ASCII);
        void write(string text) => stream.Write(Encoding.ASCII.GetBytes(text));

        string kind = _password == _defaultPassword ? "Default" : "User";
        write($"{kind} password for {SerialNumber} is required\r\nPlease enter password\r\n");
        string? password = reader.ReadLine();
        if (password == null)
            return;
        if (_wrongTries >= LockAfterWrongTries || password != _password)
        {
            _wrongTries++;
            write(_wrongTries >= LockAfterWrongTries ? "Password locked\r\n" : "Wrong password\r\n");
            return;
        }
        _wrongTries = 0;
        write($"Device number {SerialNumber}, HW model 2, HW version 3, HW revision 1, device type 49, SVN 1204\r\n" +
              "LAN shield HW model 7, HW version 1, HW revision 9, device type 54, SVN 310\r\n>\r\n");

        // ReadLine drops the "\r" some commands end with; empty lines get no answer.
        string? line;
        while ((line = reader.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
                continue;
            Console.WriteLine("> " + line);
            string? reply = Answer(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (reply == null)
                return;
            write(reply + "\r\n>\r\n");
            if (reply == "Rebooting")
            {
                _settings = new(_savedSettings);
                return;
            }
        }
    }

    /// <summary>
    /// The reply to one command line, without the prompt; null closes the link at once.
    /// </summary>
    private string? Answer(string[] words)
    {
        string command = string.Join(' ', words).ToUpperInvariant();
        string? setting = SettingNames.FirstOrDefault(n => command == "GET " + n || command.StartsWith("SET " + n + " "));

        if (command == "GET MAC")
            return "02:00:00:00:00:01";
        if (setting != null && command.StartsWith("GET "))
            return _settings[setting];
        if (setting != null)
        {
            _settings[setting] = words[^1];
            return $"{setting} set to {words[^1]}";
        }
        if (command == "SAVE SETTINGS")
        {
            _savedSettings = new(_settings);
            return "Settings saved";
        }
        if (command == "LIST SENSORS")
        {
            var lines = _sensors.Select(s => s.ToString()).Append($"Number of sensors: {_sensors.Count}");
            return string.Join("\r\n", lines);
        }
        if (command.StartsWith("LIST SENSOR ") && words.Length >= 4)
        {
            Sensor? sensor = Find(words[2], words[3]);
            return sensor == null ? "Sensor not found" : $"Data from sensor: {sensor.Describe()}";
        }
        if (command.StartsWith("ADD SENSOR ") && words.Length >= 4)
            return Add(words[2..]);
        if (command.StartsWith("DELETE SENSOR ") && words.Length >= 4)
        {
            Sensor? sensor = Find(words[2], words[3]);
            if (sensor == null)
                return "Sensor not found";
            _sensors.Remove(sensor);
            return $"{sensor.Manufacturer}.{sensor.SerialNumber} DELETED";
        }
        if (command == "CLEAR ALL SENSORS")
        {
            _sensors.Clear();
            return "ALL SENSORS CLEARED";
        }
        if (command == "SET AUTO Y" || command == "SET AUTO N")
        {
            _autoSearch = command.EndsWith('Y');
            return _autoSearch ? "Auto search on" : "Auto search off";
        }
        if (command.StartsWith("SET PASSWD ") && words.Length == 3)
        {
            _password = words[2];
            return $"Password changed successfully [{_password}]";
        }
        if (command == "REBOOT")
            return "Rebooting";
        if (command == "LOGOUT")
            return null;
        return "Unknown command";
    }

    /// <summary>
    /// ADD SENSOR man serial [type version [key]]: adds the sensor, or updates the one with that
    /// manufacturer and serial number, and echoes what it was given.
    /// </summary>
    private string Add(string[] fields)
    {
        string man = fields[0], serial = fields[1];
        if (man.Length != 3 || !man.All(char.IsAsciiLetterUpper) || serial.Length != 8 || !serial.All(char.IsAsciiDigit)
            || fields.Skip(2).Any(f => !f.All(char.IsAsciiHexDigit)))
            return "Wrong format";

        Sensor? sensor = Find(man, serial);
        if (sensor == null)
        {
            sensor = new Sensor(man, serial);
            _sensors.Add(sensor);
        }
        if (fields.Length > 2)
            sensor.DeviceType = fields[2];
        if (fields.Length > 3)
            sensor.Version = fields[3];
        if (fields.Length > 4)
            sensor.Key = fields[4];

        string echo = $"{man}.{string.Join(' ', fields.Skip(1).Take(3))}";
        return fields.Length > 4 ? $"{echo} key {fields[4]} ADDED" : $"{echo} ADDED";
    }

    private Sensor? Find(string man, string serial) =>
        _sensors.FirstOrDefault(s => s.Manufacturer == man && s.SerialNumber == serial);
}

/// <summary>
/// A sensor in the gateway's list. It has no radio, so it has heard no telegram: status register
/// and RSSI stay 0, and the duration counts the seconds since it was added.
/// </summary>
class Sensor(string manufacturer, string serialNumber)
{
    private readonly DateTime _added = DateTime.UtcNow;

    public string Manufacturer { get; } = manufacturer;
    public string SerialNumber { get; } = serialNumber;
    public string DeviceType { get; set; } = "00";
    public string Version { get; set; } = "00";
    public string? Key { get; set; }

    // manufacturer, serial, device type, version, key status, status register, duration, RSSI
    public override string ToString() =>
        $"{Manufacturer} {SerialNumber} {DeviceType} {Version} {(Key == null ? "N" : "Y")} 00 {(int)(DateTime.UtcNow - _added).TotalSeconds} 0";

    public string Describe() =>
        $"{Manufacturer}.{SerialNumber} type {DeviceType} version {Version}, key {(Key == null ? "not set" : "set")}, no telegram heard";
}
