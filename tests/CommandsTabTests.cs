/*
 * Checks that picking a command on the commands tab view model sets its info text and parameter
 * visibility, going from four parameters to one to none, so each step also checks that flags from
 * the previous pick are cleared.
 */
using ObreRel.Tabs.Code;
using Xunit;

namespace ObreRel.Tests;

public class CommandsTabTests
{
    [Fact]
    public void PickingACommandShowsItsInfoAndOnlyItsParameterFields()
    {
        var vm = new CommandsTabViewModel();

        vm.SelectedCommand = "Set IP";
        Assert.Equal("Set the IP for stuff and things.", vm.InfoField);
        Assert.True(vm.ShowParam1 && vm.ShowParam2 && vm.ShowParam3 && vm.ShowParam4 && vm.ShowParamBox);

        // A command with one parameter hides the fields the previous command showed, but still
        // shows the parameter box.
        vm.SelectedCommand = "Set gateway IP (?)";
        Assert.Equal("Set the gateway IP", vm.CommandParam1);
        Assert.True(vm.ShowParam1 && vm.ShowParamBox);
        Assert.False(vm.ShowParam2 || vm.ShowParam3 || vm.ShowParam4);

        // With no parameters, even the parameter box is hidden.
        vm.SelectedCommand = "Get IP";
        Assert.Equal("Get the IP", vm.InfoField);
        Assert.False(vm.ShowParam1 || vm.ShowParam2 || vm.ShowParam3 || vm.ShowParam4 || vm.ShowParamBox);
    }
}
