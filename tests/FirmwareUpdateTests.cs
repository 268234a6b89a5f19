/*
 * Drives the firmware update view model against a simulated device on a pseudo-terminal, checking
 * the upload itself and the status text shown before connecting. Each test sets the file, device
 * and port on the view model, runs CmdConnect, then plays the device side through the master end
 * of the cable, either with a Bootloader on a background task or with raw writes and reads.
 * WaitFor polls the view model's status, and Read bounds every blocking read, so a stalled
 * exchange ends the test instead of hanging it. Every test instance gets its own temporary folder,
 * which Dispose deletes.
 */
using ObreRel.Dialogs;
using ObreRel.Dialogs.Code;
using ObreRel.Stubs;
using Xunit;

namespace ObreRel.Tests;

public sealed class FirmwareUpdateTests : IDisposable
{
    private const string MainBoard = "LAN-WMBUS-C4-MainBoard";
    private const string Shield = "LAN-WMBUS-C4-Shield";
    /// <summary>
    /// xUnit builds a new instance for each test, so each test writes its firmware files into a
    /// fresh folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("firmware").FullName;

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    private string FirmwareFile(string name, int size)
    {
        string path = Path.Combine(_folder, name);
        // Byte i is i*7 truncated to a byte, so 40 gives 280, stored as 24. The varied pattern
        // means a dropped, repeated or reordered block changes the received bytes.
        File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
        return path;
    }

    private static void WaitFor(Func<bool> condition)
    {
        // Gives up after 200 polls of 50 ms, about ten seconds, without failing; the assertion
        // that follows reports the timeout.
        for (int i = 0; i < 200 && !condition(); i++)
            Thread.Sleep(50);
    }

    private static string Read(Stream link, int count)
    {
        var bytes = new byte[count];
        // The read runs on a task with a five-second limit, so a device that never answers fails
        // the assertion rather than blocking forever.
        Assert.True(Task.Run(() => link.ReadExactly(bytes)).Wait(TimeSpan.FromSeconds(5)));
        return string.Concat(bytes.Select(b => (char)b));
    }

    [Fact]
    public async Task MainBoardFirmwareIsUploadedOverTheSerialCable()
    {
        string file = FirmwareFile("C4_main_upgrade.bin", 1000);
        // The view model opens the slave side as its serial port, and the test acts as the device
        // through Master.
        using var cable = new PseudoTerminal();
        var vm = new FirmwareUpdateViewModel(new DialogService())
        {
            FilePath = file, SelectedDevice = MainBoard, SelectedPort = cable.SlavePath,
        };
        Assert.True(vm.CmdConnect.CanExecute(null));

        vm.CmdConnect.Execute(null);
        var bootloader = new Bootloader(cable.Master, Bootloader.MainBoard);
        Task device = Task.Run(bootloader.Run);
        WaitFor(() => vm.ConnectionState == "Upgrade successful");

        Assert.Equal("Upgrade successful", vm.ConnectionState);
        await device.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(File.ReadAllBytes(file), bootloader.Blocks.SelectMany(b => b).ToArray());
        // With a 1000-byte file and at most 128 bytes per block, the upload needs at least eight
        // blocks.
        Assert.All(bootloader.Blocks, b => Assert.True(b.Length <= 128));

        // Disconnect and connect again: the same file is uploaded whole once more.
        vm.CmdConnect.Execute(null);
        // The first execute disconnects the finished session and the second reconnects it, so a
        // new Bootloader must answer on the same cable.
        vm.CmdConnect.Execute(null);
        var again = new Bootloader(cable.Master, Bootloader.MainBoard);
        device = Task.Run(again.Run);
        WaitFor(() => vm.ConnectionState == "Upgrade successful");

        Assert.Equal("Upgrade successful", vm.ConnectionState);
        await device.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(File.ReadAllBytes(file), again.Blocks.SelectMany(b => b).ToArray());
        vm.CmdClose.Execute(null);
    }

    [Fact]
    public void ARepeatedStartSequenceAndASplitReplyKeepTheUploadInStep()
    {
        using var cable = new PseudoTerminal();
        var vm = new FirmwareUpdateViewModel(new DialogService())
        {
            FilePath = FirmwareFile("C4_main_upgrade.bin", 300), SelectedDevice = MainBoard, SelectedPort = cable.SlavePath,
        };
        vm.CmdConnect.Execute(null);

        // The start sequence twice in one write is answered once.
        byte[] start = { (byte)'~', 0xF2, 0x03, Bootloader.MainBoard, (byte)'D' };
        // Both copies go out in one write, yet exactly two reply bytes are expected, so a second
        // answer would show up in the next read.
        cable.Master.Write([.. start, .. start]);
        Assert.Equal("0 ", Read(cable.Master, 2));

        // An acknowledgement that arrives in two parts is joined.
        cable.Master.Write([20]);
        // The pause makes the two single-byte writes arrive as separate reads on the port.
        Thread.Sleep(300);
        cable.Master.Write([16]);
        Assert.Equal("V0000 ", Read(cable.Master, 6));
        vm.CmdClose.Execute(null);
    }

    [Fact]
    public void AShieldAnsweringForTheMainBoardIsRefused()
    {
        using var cable = new PseudoTerminal();
        var vm = new FirmwareUpdateViewModel(new DialogService())
        {
            FilePath = FirmwareFile("C4_main_upgrade.bin", 300), SelectedDevice = MainBoard, SelectedPort = cable.SlavePath,
        };

        vm.CmdConnect.Execute(null);
        var bootloader = new Bootloader(cable.Master, Bootloader.Shield);
        Task device = Task.Run(bootloader.Run);
        WaitFor(() => vm.ConnectionState!.StartsWith("Wrong device"));

        // The main board was selected but the device identifies itself as the shield, so nothing
        // is uploaded and Blocks stays empty.
        Assert.Equal("Wrong device:\nExpects LAN-WMBUS-C4-Shield", vm.ConnectionState);
        // After the refusal, running the command again leaves the button label at Connect.
        vm.CmdConnect.Execute(null);
        Assert.Equal("Connect", vm.BtnLabelConnect);
        Assert.Empty(bootloader.Blocks);
    }

    [Fact]
    public void StatusAndConnectFollowTheChoices()
    {
        var vm = new FirmwareUpdateViewModel(new DialogService());
        Assert.Equal("Select file, device and COM port", vm.ConnectionState);

        vm.FilePath = Path.Combine(_folder, "missing_main.bin");
        // A path to a file that does not exist is reported before any other check.
        Assert.StartsWith("File not found", vm.ConnectionState);

        vm.FilePath = FirmwareFile("C4_main_upgrade.bin", 10);
        vm.SelectedDevice = Shield;
        Assert.Equal("Select file, device and COM port", vm.ConnectionState);
        vm.SelectedPort = "/dev/ttyS0";
        // The device type is read from the file name: C4_main_upgrade.bin is for MAIN, and
        // C4_shield_upgrade.bin is for SHIELD.
        Assert.Equal("Wrong combination: file for MAIN but selected device for SHIELD", vm.ConnectionState);
        Assert.False(vm.CmdConnect.CanExecute(null));

        vm.SelectedDevice = MainBoard;
        Assert.Equal("Press connect to start download", vm.ConnectionState);
        Assert.True(vm.CmdConnect.CanExecute(null));

        vm.FilePath = FirmwareFile("C4_shield_upgrade.bin", 10);
        Assert.Equal("Wrong combination: file for SHIELD but selected device for MAIN", vm.ConnectionState);
        Assert.False(vm.CmdConnect.CanExecute(null));

        vm.FilePath = FirmwareFile("firmware.bin", 10);
        // A file name that names neither board keeps Connect disabled.
        Assert.False(vm.CmdConnect.CanExecute(null));
    }
}
