// Starts the bootloader stand-in on a serial port, 38400 8N1 as FirmwareUpdateModel opens its
// side, and writes the firmware it receives to a file.
// Start: dotnet run --project stubs/Bootloader -- <port> <main|shield> <output file>
using System.IO.Ports;
using ObreRel.Stubs;

if (args.Length != 3 || (args[1] != "main" && args[1] != "shield"))
{
    Console.Error.WriteLine("usage: Bootloader <port> <main|shield> <output file>");
    return 2;
}
using var port = new SerialPort(args[0], 38400, Parity.None, 8, StopBits.One);
port.Open();
var bootloader = new Bootloader(port.BaseStream, args[1] == "main" ? Bootloader.MainBoard : Bootloader.Shield);
bootloader.Run();
File.WriteAllBytes(args[2], bootloader.Blocks.SelectMany(b => b).ToArray());
Console.WriteLine($"Received {bootloader.Blocks.Count} blocks into {args[2]}");
return 0;
