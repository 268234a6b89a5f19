/*
 * Checks IPv4 address validation on the main window model and the results the change-password
 * dialog reports when it closes.
 */
using ObreRel.Dialogs.Code;
using Xunit;

namespace ObreRel.Tests;

public class MainWindowTests
{
    [Fact]
    public void ConnectAcceptsOnlyDottedIpv4Addresses()
    {
        // IsValidIpAddress is called with no dependency behind the model.
        var model = new MainWindowModel(null!);

        Assert.True(model.IsValidIpAddress("192.168.1.10"));
        Assert.True(model.IsValidIpAddress("255.255.255.0"));
        // 256 is beyond an octet's range, and three octets or a host name are refused as well.
        Assert.False(model.IsValidIpAddress("256.1.1.1"));
        Assert.False(model.IsValidIpAddress("192.168.1"));
        Assert.False(model.IsValidIpAddress("gateway.local"));
        Assert.False(model.IsValidIpAddress(""));
    }

    [Fact]
    public void ChangePasswordClosesWithTrueOnlyForARealPassword()
    {
        var vm = new ChangePasswordViewModel();
        var results = new List<bool>();
        vm.RequestClose += results.Add;

        // A password of only spaces raises no close request; a real one closes with true, and
        // Close then reports false.
        vm.NewPassword = "   ";
        vm.CmdUpdatePassword.Execute(null);
        Assert.Empty(results);

        vm.NewPassword = "s3cret";
        vm.CmdUpdatePassword.Execute(null);
        vm.CmdClose.Execute(null);
        Assert.Equal(new[] { true, false }, results);
    }
}
