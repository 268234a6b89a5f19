/*
 * Fills two observable lists of named rows: Parameters, the network settings read through a Telnet
 * handler, and Versions, the read-only identity rows. Property setters and GetAllConfig keep one
 * row per name by removing any row with that name and then appending a fresh one, and list changes
 * go through RunOnUiThread. GetAllConfig reads each setting with a GET command and stores a copy
 * of it as OldValue. UpdateAllConfig later sends SET commands only for rows that were edited, then
 * either saves and disconnects or rereads everything. GetAllConfig must run first, because
 * UpdateAllConfig relies on the command prefixes and OldValue copies it sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ObreRel;

public class DeviceConfigViewModel : ViewModelBase
{


    #region Backing Fields & Public API

    /// <summary>
    /// Created on first read, so the getter never returns null. Assigning null through the setter
    /// makes the next read create a new empty list.
    /// </summary>
    private ObservableCollection<DeviceConfigParameter> _parameters;
    public ObservableCollection<DeviceConfigParameter> Parameters 
    { 
        get => _parameters ?? (_parameters = new ObservableCollection<DeviceConfigParameter>());
        set => SetProperty(ref _parameters, value);
    }


    /// <summary>
    /// Holds the read-only version rows and is created lazily in the same way as Parameters.
    /// </summary>
    private ObservableCollection<DeviceConfigParameter> _versions;
    public ObservableCollection<DeviceConfigParameter> Versions
    { 
        get => _versions ?? (_versions = new ObservableCollection<DeviceConfigParameter>());
        set => SetProperty(ref _versions, value);
    }

    private string _connectionIpAddress;
    public string ConnectionIpAddress { get => _connectionIpAddress; set => SetProperty(ref _connectionIpAddress, value); }

    private int _connectionTelnetPort = 0;
    public int ConnectionTelnetPort { get => _connectionTelnetPort; set => SetProperty(ref _connectionTelnetPort, value); }

    /// <summary>
    /// Set by GetAllConfig from the device reply, and by UpdateAllConfig when the IP address row is
    /// written.
    /// </summary>
    private string _ipAddress;
    public string IpAddress { get => _ipAddress; set => SetProperty(ref _ipAddress, value); }

    private int _telnetPort = 0;
    public int TelnetPort { get => _telnetPort; set => SetProperty(ref _telnetPort, value); }

    private string _gwAddress;
    public string GwAddress { get => _gwAddress; set => SetProperty(ref _gwAddress, value); }

    private string _nwMask;
    public string NwMask { get => _nwMask; set => SetProperty(ref _nwMask, value); }

    private string _macAddress;
    public string MacAddress { get => _macAddress; set => SetProperty(ref _macAddress, value); }

    private string _udpInPort;
    public string UdpInPort { get => _udpInPort; set => SetProperty(ref _udpInPort, value); }

    private string _udpOutPort;
    public string UdpOutPort { get => _udpOutPort; set => SetProperty(ref _udpOutPort, value); }

    private string _password;
    public string Password { get => _password; set => SetProperty(ref _password, value); }

    private string _activePasswordType;
    public string ActivePasswordType { get => _activePasswordType; set => SetProperty(ref _activePasswordType, value); }

    private bool _deviceConnected = false;
    public bool DeviceConnected { get => _deviceConnected; set => SetProperty(ref _deviceConnected, value); }
    #endregion


    #region Parameter adjustment
    /// <summary>
    /// Finds the first row with exactly this name on the calling thread and passes only the removal
    /// to RunOnUiThread. Any later rows with the same name remain.
    /// </summary>
    private void removeParameterIfExist(string parameterName)
    {
        
            var parameterIfExist = Parameters.FirstOrDefault(p => p.Name == parameterName);
            if (parameterIfExist is not null)
            {
            
            RunOnUiThread(() =>
            {
                Parameters.Remove(parameterIfExist);
            });
        }
    }


    /// <summary>
    /// Appends at the end of Parameters through RunOnUiThread, the same path the removal takes.
    /// </summary>
    private void addParameter(DeviceConfigParameter parameter)
    {
        RunOnUiThread(() =>
        {
            Parameters.Add(parameter);
        });
    }
    /// <summary>
    /// Scans the list in order and returns the first row whose name matches exactly (ordinal,
    /// case-sensitive), or null when no row matches.
    /// </summary>
    private DeviceConfigParameter? getParameterIfExist(string parameterName)
    {
            foreach (var e in Parameters)
            {
                if (e.Name == parameterName)
                {
                    return e;
                }
            }
        

        return null;
    }
    /// <summary>
    /// Does the same first-match removal as removeParameterIfExist, but on Versions.
    /// </summary>
    private void removeVersionIfExist(string versionName)
    {
        var parameterIfExist = Versions.FirstOrDefault(p => p.Name == versionName);
        if (parameterIfExist is not null)
        {
            RunOnUiThread(() =>
            {
                Versions.Remove(parameterIfExist);
            });
        }
    }


    private void addVersions(DeviceConfigParameter version)
    {
        RunOnUiThread(() =>
        {
            Versions.Add(version);
        });
    }
    #endregion Parameter adjustment


    #region
    string _serialNumber = "";
    /// <summary>
    /// Each assignment replaces the read-only "Serial number" row, so setting the property twice
    /// still leaves one such row, now at the end of Parameters.
    /// </summary>
    public string SerialNumber
    {
        get => _serialNumber;
        set
        {
            SetProperty(ref _serialNumber, value);
            removeParameterIfExist("Serial number");
            addParameter(new DeviceConfigParameter() { Name = "Serial number", Value = _serialNumber, IsReadOnly = true });
        }
    }

    #endregion

    #region
    /// <summary>
    /// Reads the informational version attribute of the executing assembly. When the attribute is
    /// absent, the result is "Unknown".
    /// </summary>
    public static string? InformationalVersion =>
            Assembly.GetExecutingAssembly()
                    .GetCustomAttribute<AssemblyInformationalVersionAttribute>()
                    ?.InformationalVersion
            ?? "Unknown";

    public DeviceConfigViewModel()
    {
        // Keeps the text before the first '+', so "1.4.0+a1b2" becomes "1.4.0", and a value
        // without '+' is kept whole. Because the setter also adds a row, Versions starts with the
        // application version entry.
        AppVersion = InformationalVersion.Split('+')[0];
    }

    string _appVersion;
    /// <summary>
    /// Like the other version setters, this stores the value and swaps in a single read-only row
    /// under a fixed display name.
    /// </summary>
    public string AppVersion
    {
        get => _appVersion;
        set
        {
            SetProperty(ref _appVersion, value);
            removeVersionIfExist("Application version");
            addVersions(new DeviceConfigParameter() { Name = "Application version", Value = _appVersion, IsReadOnly = true });
        }
    }

    string _mainHwModel;
    public string MainHwModel
    {
        get => _mainHwModel;
        set
        {
            SetProperty(ref _mainHwModel, value);
            removeVersionIfExist("Main HW model");
            addVersions(new DeviceConfigParameter() { Name = "Main HW model", Value = _mainHwModel, IsReadOnly = true });
        }
    }

    string _mainHwVersion;
    public string MainHwVersion
    {
        get => _mainHwVersion;
        set
        {
            SetProperty(ref _mainHwVersion, value);
            removeVersionIfExist("Main HW version");
            addVersions(new DeviceConfigParameter() { Name = "Main HW version", Value = _mainHwVersion, IsReadOnly = true });
        }
    }

    string _mainHwDeviceType;
    public string MainHwDeviceType
    {
        get => _mainHwDeviceType;
        set
        {
            // int.Parse reads the value as decimal and throws on non-numeric input before anything
            // is stored. The number is then written as uppercase hex for the lookup: "26" becomes
            // 26, then "1A". The row shows "26 (description)", while the property keeps "26".
            int deviceCode = int.Parse(value);
            var descr = SensorViewModel.GetSensorDescription(deviceCode.ToString("X"));
            string valWithDescr = string.Concat(value, " (", descr, ")");

            SetProperty(ref _mainHwDeviceType, value);
            removeVersionIfExist("Main HW device type");
            addVersions
                (new DeviceConfigParameter()
                { Name = "Main HW device type", Value = valWithDescr, IsReadOnly = true }
                );
        }
    }

    string _mainSvnVersion;
    public string MainSvnVersion
    {
        get => _mainSvnVersion;
        set
        {
            SetProperty(ref _mainSvnVersion, value);
            removeVersionIfExist("Main FW version");
            addVersions(new DeviceConfigParameter() { Name = "Main FW version", Value = _mainSvnVersion, IsReadOnly = true });
        }
    }

    string _shieldHwModel;
    public string ShieldHwModel
    {
        get => _shieldHwModel;
        set
        {
            SetProperty(ref _shieldHwModel, value);
            removeVersionIfExist("Shield HW model");
            addVersions(new DeviceConfigParameter() { Name = "Shield HW model", Value = _shieldHwModel, IsReadOnly = true });
        }
    }

    string _shieldHwVersion;
    public string ShieldHwVersion
    {
        get => _shieldHwVersion;
        set
        {
            SetProperty(ref _shieldHwVersion, value);
            removeVersionIfExist("Shield HW version");
            addVersions(new DeviceConfigParameter() { Name = "Shield HW version", Value = _shieldHwVersion, IsReadOnly = true });
        }
    }

    string _shieldHwDeviceType;
    public string ShieldHwDeviceType
    {
        get => _shieldHwDeviceType;
        set
        {
            // Uses the same decimal-to-hex lookup as MainHwDeviceType, here for the shield device
            // type.
            int deviceCode = int.Parse(value);
            var descr = SensorViewModel.GetSensorDescription(deviceCode.ToString("X"));
            string valWithDescr = string.Concat(value, " (", descr, ")");

            SetProperty(ref _shieldHwDeviceType, value);
            removeVersionIfExist("Shield HW device type");
            addVersions
                (new DeviceConfigParameter()
                { Name = "Shield HW device type", Value = valWithDescr, IsReadOnly = true }
                );
        }
    }

    string _shieldSvnVersion;
    public string ShieldSvnVersion
    {
        get => _shieldSvnVersion;
        set
        {
            SetProperty(ref _shieldSvnVersion, value);
            removeVersionIfExist("Shield FW version");
            addVersions(new DeviceConfigParameter() { Name = "Shield FW version", Value = _shieldSvnVersion, IsReadOnly = true });
        }
    }

    #endregion

    /// <summary>
    /// Calls Clean before the first request. Each reply is split on '\r' and only the first piece
    /// is used. Split always returns at least one element, so a reply without '\r' is taken whole.
    /// </summary>
    public void GetAllConfig(TelnetHandler TelnetDevice)
    {
        {
            TelnetDevice.Clean();
            string strCommand = "GET IP\n";
            string[] strSplit = TelnetDevice.SendCommand(strCommand).Split('\r');

            IpAddress = strSplit[0];

            // Rows that can be written back get OldValue equal to Value and a CmdString prefix.
            // The "(*)" in this name is what UpdateAllConfig checks before saving settings.
            removeParameterIfExist("IP address (*)");
            addParameter(new DeviceConfigParameter()
            {
                Name = "IP address (*)",
                Value = IpAddress,
                OldValue = IpAddress,
                CmdString = "SET IP "
            });


            strCommand = "GET GW\n";
            strSplit = TelnetDevice.SendCommand(strCommand).Split('\r');

            GwAddress = strSplit[0];

            removeParameterIfExist("GW address");
            addParameter(new DeviceConfigParameter()
            {
                Name = "GW address",
                Value = GwAddress,
                OldValue = GwAddress,
                CmdString = "SET GW "
            });


            strCommand = "GET MASK\n";
            strSplit = TelnetDevice.SendCommand(strCommand).Split('\r');

            NwMask = strSplit[0];
            removeParameterIfExist("NW mask");
            addParameter(new DeviceConfigParameter()
            {
                Name = "NW mask",
                Value = NwMask,
                OldValue = NwMask,
                CmdString = "SET MASK "
            });

            // The MAC row is read-only and has no command string, so UpdateAllConfig never selects
            // it.
            strCommand = "GET MAC\n";
            strSplit = TelnetDevice.SendCommand(strCommand).Split('\r');

            MacAddress = strSplit[0];
            removeParameterIfExist("MAC");
            addParameter(new DeviceConfigParameter()
            {
                Name = "MAC",
                Value = MacAddress,
                OldValue = MacAddress,
                IsReadOnly = true
            });

            strCommand = "GET IN PORT\n";
            strSplit = TelnetDevice.SendCommand(strCommand).Split('\r');

            UdpInPort = strSplit[0];
            removeParameterIfExist("UDP/TCP in port");
            addParameter(new DeviceConfigParameter()
            {
                Name = "UDP/TCP in port",
                Value = UdpInPort,
                OldValue = UdpInPort,
                CmdString = "SET IN PORT "
            });


            strCommand = "GET OUT PORT\n";
            strSplit = TelnetDevice.SendCommand(strCommand).Split('\r');

            UdpOutPort = strSplit[0];
            removeParameterIfExist("UDP out port");
            addParameter(new DeviceConfigParameter()
            {
                Name = "UDP out port",
                Value = UdpOutPort,
                OldValue = UdpOutPort,
                CmdString = "SET OUT PORT "
            });
        }
    }

    /// <summary>
    /// Returns 1 only when the IP address row was written, after sending SAVE SETTINGS and
    /// disconnecting. Otherwise it rereads the configuration and returns 0. Every delay here blocks
    /// the calling thread.
    /// </summary>
    public int UpdateAllConfig(TelnetHandler TelnetDevice)
    {
        string strCommand;
        var ipWillHaveChanged = false;
        bool somethingWillHaveChenged = false;
        // A deferred query that Any and the foreach each evaluate again. It selects editable rows
        // whose value differs from the last value read.
        var parametersToUpdate = Parameters.Where(s => !s.IsReadOnly && s.Value != s.OldValue);

        if (parametersToUpdate.Any())
        {
            foreach
                (
                    DeviceConfigParameter p
                    in parametersToUpdate
                )
            {
                strCommand = p.CmdString + p.Value + "\r\n";
                TelnetDevice.SendCommand(strCommand);
                p.OldValue = p.Value;
                // Among the rows this class builds, only the IP address row has "(*)" in its name.
                if (p.Name.Contains("(*)"))
                {
                    somethingWillHaveChenged = true;
                }
                if (p.Name.Contains("IP address (*)"))
                {
                    ipWillHaveChanged = true;
                    IpAddress = p.Value;
                }
            }
            
        }

        // Saves, waits half a second and then disconnects. When the IP address changed, the method
        // returns 1 without rereading.
        if (somethingWillHaveChenged)
        {
            strCommand = "SAVE SETTINGS";
            TelnetDevice.SendCommand(strCommand);
            Task.Delay(500).Wait();
            TelnetDevice.Disconnect();
            if (ipWillHaveChanged)
            {
                Task.Delay(1000).Wait();
                return 1;
            }
            else
            {
                Task.Delay(1000).Wait();


                // Rereads every setting through the same handler, which refreshes the OldValue
                // copies.
                GetAllConfig(TelnetDevice);
            }
        }
        else
        {
            // No row marked (*) was written, so the method waits one second and then rereads,
            // making the rows match the device.
            Task.Delay(1000).Wait();
            GetAllConfig(TelnetDevice);
                
        }



        return 0;


    }

    /// <summary>
    /// Sends "SET AUTO N" only when a handler is given. With a null handler it does nothing.
    /// </summary>
    public void ClearAuto(TelnetHandler TelnetDevice)
    {
        if (TelnetDevice != null)
        {
            TelnetDevice.SendCommand("SET AUTO N");
        }
    }
}
