/*
 * Checks the validation rules on the sensor and download tabs, including which parameter fields
 * each sensor command shows.
 */
using ObreRel.Tabs.Code;
using Xunit;

namespace ObreRel.Tests;

public class TabRulesTests
{
    [Fact]
    public void SensorTabErrorsFollowItsFieldsForAddSensorOnly()
    {
        var vm = new SensorTabViewModel(null!);
        vm.SelectedSensorCommand = "DELETE SENSOR";
        // Each command sets its own usage text and parameter labels; DELETE SENSOR uses two
        // parameters, and ADD SENSOR uses all four.
        Assert.Equal("DELETE SENSOR <man code> <serial nbr>", vm.InfoField);
        Assert.Equal(("Manufacturer code", "Serial number"), (vm.CommandParam1, vm.CommandParam2));
        Assert.False(vm.ShowParam3 || vm.ShowParam4);
        vm.SelectedSensorCommand = "ADD SENSOR";
        Assert.True(vm.ShowParam1 && vm.ShowParam2 && vm.ShowParam3 && vm.ShowParam4);

        vm.SensorManCode = "ab";
        vm.SensorSerialNr = "123";
        // Two letters and three digits are both too short, so each field gets its own message,
        // worded as the view model produces it.
        Assert.True(vm.HasErrors);
        Assert.Equal(new[] { "Manufacturer code has wrong format." }, vm.GetErrors(nameof(vm.SensorManCode)));
        Assert.Equal(new[] { "SensorSerialNr code has wrong format." }, vm.GetErrors(nameof(vm.SensorSerialNr)));

        vm.SensorManCode = "ABC";
        vm.SensorSerialNr = "12345678";
        Assert.False(vm.HasErrors);

        vm.SensorManCode = "";
        vm.SelectedSensorCommand = "CLEAR AUTO";
        Assert.False(vm.HasErrors);
        // Format errors apply only to ADD SENSOR, so switching commands clears them, and GetErrors
        // then returns null rather than an empty list.
        Assert.Null(vm.GetErrors(nameof(vm.SensorManCode)));
    }

    [Fact]
    public void DownloadTabWantsAConfigFileUntilOneIsChosen()
    {
        var vm = new DownloadTabViewModel(null!);
        // The error is present from construction, before any file has been chosen.
        Assert.Equal(new[] { "Config file must be set." }, vm.GetErrors(nameof(vm.ConfigFileName)));

        vm.ConfigFileName = "gateway.cfg";
        Assert.False(vm.HasErrors);
        Assert.Null(vm.GetErrors(nameof(vm.ConfigFileName)));
    }
}
