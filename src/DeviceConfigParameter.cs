/*
 * Holds one named row of device settings or version info for data binding. Each row has a current
 * value, the value last read from the device, a read-only flag and the command prefix used to
 * write it back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ObreRel;

public class DeviceConfigParameter : ViewModelBase
{
    string _name;
    public string Name { get => _name; set => SetProperty(ref _name, value); }

    string _value;
    public string Value { get => _value; set => SetProperty(ref _value, value); }

    string _oldValue;
    public string OldValue { get => _oldValue; set => SetProperty(ref _oldValue, value); }

    bool _isReadOnly;
    public bool IsReadOnly { get => _isReadOnly; set => SetProperty(ref _isReadOnly, value); }

    string _cmdString;
    public string CmdString { get => _cmdString; set => SetProperty(ref _cmdString, value); }

    public override string ToString()
    {
        // Joins name and value with a colon, so Name "MAC" and Value "00-11" give "MAC:00-11".
        return this.Name + ":" + this.Value;
    }
}
