/*
 * Provides connection helpers for the main window's view model. It passes connect-and-login on to
 * the Telnet handler and checks whether a string is a dotted IPv4 address.
 */
using ObreRel.Tabs;
using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace ObreRel;

public class MainWindowModel
{
    private MainWindowViewModel _mwvm;
    public MainWindowModel(MainWindowViewModel mwvm)  
    {
        _mwvm = mwvm;
    }

    Socket _socketClient;
    public Socket SocketClient 
    { 
        get => _socketClient; 
        private set => _socketClient = value;
    }


    public async Task<int> TryToConnect(TelnetHandler TelnetDevice)
    {
        
            // Returns the handler's ConnectAndLogin result unchanged.
            return await TelnetDevice.ConnectAndLogin();
    }


    internal void Connected(TabControl mainTabControl, string ip)
    {
        if(mainTabControl.SelectedContent is StatusTab statustab)
        {
        }
    }


    private static readonly Regex ipv4Regex =
    new Regex(@"^(25[0-5]|2[0-4][0-9]|1?[0-9]{1,2})\." +
              @"(25[0-5]|2[0-4][0-9]|1?[0-9]{1,2})\." +
              @"(25[0-5]|2[0-4][0-9]|1?[0-9]{1,2})\." +
              @"(25[0-5]|2[0-4][0-9]|1?[0-9]{1,2})$",
              RegexOptions.Compiled);

    internal bool IsValidIpAddress(string ip)
    {
        return ipv4Regex.IsMatch(ip);
    }
}
