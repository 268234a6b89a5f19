// Stand-in for the gateway's serial bootloader (a device, which is not rebuilt here). Over a
// stream it speaks the upgrade protocol as FirmwareUpdateModel uses it (shared/NOTES.md), as the
// main board or the shield, and keeps the firmware blocks it receives.
namespace ObreRel.Stubs;

public class Bootloader
{
    public const byte MainBoard = 3;
    public const byte Shield = 4;

    private readonly Stream _link;
    private readonly byte _board;

    public Bootloader(Stream link, byte board)
    {
        _link = link;
        _board = board;
    }

    /// <summary>
    /// The blocks received so far, in order.
    /// </summary>
    public List<byte[]> Blocks { get; } = new();

    /// <summary>
    /// Announces the board, then answers start, version, erase, each block and quit. Returns after
    /// quit; throws when the link ends or a command is not one of these.
    /// </summary>
    public void Run()
    {
        Send('~', 0xF2, 0x03, _board, 'D');
        Expect("0 ");
        Send(20, 16);
        Expect("V0000 ");
        Send(20, 30, 16);
        Expect("0 ");
        Send(20, 16);
        while (true)
        {
            int command = Read();
            if (command == 'Q')
            {
                Expect(" ");
                Send(20, 16);
                return;
            }
            if (command != 'd' || Read() != 0)
                throw new InvalidDataException($"Unexpected command {command}");
            int length = Read();
            Expect("F");
            byte[] block = new byte[length];
            _link.ReadExactly(block);
            Expect(" ");
            Blocks.Add(block);
            Send(20, 16);
        }
    }

    /// <summary>
    /// Each answer goes out in one write.
    /// </summary>
    private void Send(params int[] bytes)
    {
        _link.Write(bytes.Select(b => (byte)b).ToArray());
        _link.Flush();
    }

    private int Read()
    {
        int b = _link.ReadByte();
        return b < 0 ? throw new EndOfStreamException() : b;
    }

    private void Expect(string text)
    {
        foreach (char c in text)
        {
            int b = Read();
            if (b != c)
                throw new InvalidDataException($"Expected '{c}', got {b}");
        }
    }
}
