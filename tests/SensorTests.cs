/*
 * Tests how a sensor is parsed from a space-separated list line and then updated. They also check
 * device-type names, the set-key dialog and the add-sensor dialog's rules for which fields may be
 * filled.
 */
using System.ComponentModel;
using ObreRel.Dialogs.Code;
using Xunit;

namespace ObreRel.Tests;

public class SensorTests
{
    /// <summary>
    /// A 32-character hex key, used where a complete key is required.
    /// </summary>
    private const string Key = "00112233445566778899AABBCCDDEEFF";

    [Fact]
    public void SensorIsReadFromAListLineAndUpdatedByTheNext()
    {
        // Fields in order are manufacturer, serial number, device type, version, key status,
        // status register, duration and RSSI.
        var sensor = new SensorViewModel("ABC 12345678 07 1B N 00 12 -70");

        Assert.Equal(("ABC", "12345678", "07", "1B"), (sensor.Manufacturer, sensor.SerialNumber, sensor.DeviceType, sensor.Version));
        Assert.Equal(("N", "00", "12", "-70"), (sensor.KeyStatus, sensor.StatusReg, sensor.Duration, sensor.Rssi));
        Assert.Equal("Water", sensor.DeviceTypeDescription);

        // The update takes every field after the serial number from the new line, and the
        // description follows the new device type, 16.
        sensor.UpdateSensorValues("ABC 12345678 16 1C Y 04 30 -65");
        Assert.Equal(("16", "1C", "Y", "04", "30", "-65"),
            (sensor.DeviceType, sensor.Version, sensor.KeyStatus, sensor.StatusReg, sensor.Duration, sensor.Rssi));
        Assert.Equal("Cold water", sensor.DeviceTypeDescription);
    }

    [Fact]
    public void DeviceTypeIsNamedWithOrWithoutLeadingZero()
    {
        Assert.Equal("Water", SensorViewModel.GetSensorDescription("7"));
        // Device types are matched with or without a leading zero; unknown or empty codes give
        // Unknown.
        Assert.Equal("Water", SensorViewModel.GetSensorDescription("07"));
        Assert.Equal("Unknown", SensorViewModel.GetSensorDescription("7F"));
        Assert.Equal("Unknown", SensorViewModel.GetSensorDescription(""));
    }

    [Fact]
    public void SetKeyIsEnabledOnlyForAValidKeyAndWritesIt()
    {
        var sensor = new SensorViewModel("ABC 12345678 07 1B N 00 12 -70");
        var vm = new SetKeyDialogViewModel(sensor);
        int closeRequests = 0;
        vm.RequestClose += () => closeRequests++;
        var changed = new List<string>();
        ((INotifyPropertyChanged)vm).PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        Assert.False(vm.CmdSetKey.CanExecute(null));
        vm.SensorKey = "0011";
        // A four-character key is refused; only the full-length key enables the command.
        Assert.False(vm.CmdSetKey.CanExecute(null));
        vm.SensorKey = Key;
        Assert.True(vm.CmdSetKey.CanExecute(null));
        Assert.Contains(nameof(vm.SensorKey), changed);

        vm.CmdSetKey.Execute(null);
        Assert.Equal(Key, sensor.Key);
        Assert.Equal(1, closeRequests);

        // Cancelling leaves the key the sensor has.
        vm.CmdClose.Execute(null);
        // Close requests closing again but leaves the key already written to the sensor.
        Assert.Equal(Key, sensor.Key);
        Assert.Equal(2, closeRequests);
    }

    [Fact]
    public void AddSensorTakesAOneLineEntryAndRefusesIncompleteOnes()
    {
        var vm = new AddNewSensorDialogViewModel(null!, new SensorViewModel());
        Assert.False(vm.CmdAdd.CanExecute(null));

        // Commas, spaces and dots all separate fields, and letters are upper-cased; a key that is
        // not given stays empty.
        vm.SensorOneLine = "abc,12345678 07.1b";
        Assert.Equal(("ABC", "12345678", "07", "1B", ""),
            (vm.SensorManCode, vm.SensorSerialNr, vm.SensorDeviceType, vm.SensorProtocolVersion, vm.SensorKey));
        Assert.True(vm.CmdAdd.CanExecute(null));

        // A version needs a device type.
        vm.SensorDeviceType = "";
        Assert.False(vm.CmdAdd.CanExecute(null));

        // A key needs a version.
        vm.SensorDeviceType = "07";
        vm.SensorProtocolVersion = "";
        vm.SensorKey = Key;
        Assert.False(vm.CmdAdd.CanExecute(null));
    }
}
