/*
 * Event data carrying a new IP address string, empty by default.
 */
using System;

namespace ObreRel;

public class IpAddressEventArgs : EventArgs
{
    public string NewIpAddress { get; set; } = "";
    
}
