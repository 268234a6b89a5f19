/*
 * Opens a POSIX pseudo-terminal pair so that a SerialPort has a device path to open while the test
 * reads and writes the other end.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ObreRel.Tests;

/// <summary>
/// A pseudo-terminal pair: SerialPort opens SlavePath, and Master is the other end of the cable.
/// </summary>
internal sealed class PseudoTerminal : IDisposable
{
    private const int O_RDWR = 2;
    private const int O_NOCTTY = 0x100;

    [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
    [DllImport("libc")] private static extern IntPtr ptsname(int fd);

    public PseudoTerminal()
    {
        // O_NOCTTY keeps the new terminal from becoming the test process's controlling terminal.
        // grantpt and unlockpt must succeed before the slave path can be opened.
        int fd = posix_openpt(O_RDWR | O_NOCTTY);
        if (fd < 0 || grantpt(fd) != 0 || unlockpt(fd) != 0)
            throw new IOException($"No pseudo-terminal: errno {Marshal.GetLastWin32Error()}");
        // ptsname returns a buffer owned by libc, so the name is copied into a managed string at
        // once.
        SlavePath = Marshal.PtrToStringAnsi(ptsname(fd))!;
        // With bufferSize 0, writes reach the terminal immediately. ownsHandle makes disposing
        // Master close the descriptor.
        Master = new FileStream(new SafeFileHandle(fd, ownsHandle: true), FileAccess.ReadWrite, bufferSize: 0);
    }

    public string SlavePath { get; }
    public FileStream Master { get; }

    public void Dispose() => Master.Dispose();
}
