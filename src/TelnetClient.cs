using System;
using System.IO.Ports;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows;
using System.Diagnostics;

namespace ObreRel
{
    class TelnetClient
    {
        private TcpClient _tcpClient;
        private NetworkStream _stream;
        private StreamReader _reader;
        private StreamWriter _writer;

        //
        // Summary:
        //     see return codes below
        //
        // Returns:
        //      0   succes
        public int Connect(string ipAddress, int port = 23)
        {
            // Returns 0 on every path that completes. A failed connection surfaces as an exception
            // from TcpClient.Connect, not as a return code.
            _tcpClient = new TcpClient();
            _tcpClient.Connect(ipAddress, port);
            _stream = _tcpClient.GetStream();
            _reader = new StreamReader(_stream, Encoding.ASCII);
            // AutoFlush sends each WriteLine to the socket at once, so the send methods need no
            // separate flush.
            _writer = new StreamWriter(_stream, Encoding.ASCII) { AutoFlush = true };
            Console.WriteLine("Connected to device via Telnet."); 
            return 0;
        }

        //
        // Summary:
        //     connect to the device via Telnet
        //
        public async Task ConnectAsync(string ipAddress, int port = 23)
        {
            _tcpClient = new TcpClient();
            await _tcpClient.ConnectAsync(ipAddress, port);
            _stream = _tcpClient.GetStream();
            _reader = new StreamReader(_stream, Encoding.ASCII);
            _writer = new StreamWriter(_stream, Encoding.ASCII) { AutoFlush = true };
            Console.WriteLine("Connected to device via Telnet.");
        }


        //
        // Summary:
        //      send a command to the connected device
        //
        // Parameters:
        //   command:
        //     The command which will be send to the connected device. Use newline ("\n") where needed.
        //
        // Returns:
        //      0   succes
        public int SendCommand(string command)
        {
            // WriteLine appends the writer's NewLine after the command (CR LF on Windows), so the
            // command itself needs no line end.
            _writer.WriteLine(command);
            return 0; // command sent
        }
        //
        // Summary:
        //      send a command to the connected device
        //
        // Parameters:
        //   command:
        //     The command which will be send to the connected device. Use newline ("\n") where needed.
        //
        public async Task SendCommandAsync(string command)
        {
            await _writer.WriteLineAsync(command);
        }
        //
        // Summary:
        //      function that reads the response of the connected device
        //
        // Parameters:
        //   timeoutMs:
        //      time a second confirmation is expected from the connected device
        //
        // Returns:
        //      the received response
        public string ReadResponse(int timeoutMs = 2000)
        {
            // The timeout is an idle timeout. It restarts after every read, so a device that keeps
            // sending is read until it pauses for timeoutMs. With 2000 ms and a line every 500 ms,
            // reading goes on until 2000 ms pass with nothing new.
            var response = new StringBuilder();
            var startTime = Stopwatch.StartNew();
            byte[] buffer = new byte[1024];

            while (startTime.ElapsedMilliseconds < timeoutMs)
            {
                if (_stream.DataAvailable)
                {
                    // Everything that arrived is taken from the stream, so no line of a packet is
                    // left behind where DataAvailable cannot see it.
                    int read = _stream.Read(buffer, 0, buffer.Length);

                    // Zero means the peer closed the stream.
                    if (read == 0)
                        break;

                    response.Append(Encoding.ASCII.GetString(buffer, 0, read));
                    startTime.Restart();
                }
                else
                {
                    // The loop polls in 100 ms steps, so the end of a pause is noticed up to about
                    // 100 ms late.
                    System.Threading.Thread.Sleep(100); // Warten auf nächste Daten
                }
            }

            // check for response
            return response.ToString();
        }

        //
        // Summary:
        //      function that reads the response of the connected device
        //
        // Parameters:
        //   timeoutMs:
        //      time a second confirmation is expected from the connected device
        //
        public async Task<string> ReadResponseAsync(int timeoutMs = 2000)
        {
            // This uses the same idle-timeout rule as ReadResponse, but waits with Task.Delay so
            // the calling thread is not blocked.
            var buffer = new StringBuilder();
            var timer = Stopwatch.StartNew();
            byte[] bytes = new byte[1024];

            while (timer.ElapsedMilliseconds < timeoutMs)
            {
                if (_stream.DataAvailable)
                {
                    int read = await _stream.ReadAsync(bytes, 0, bytes.Length);
                    if (read == 0) break;
                    buffer.Append(Encoding.ASCII.GetString(bytes, 0, read));
                    timer.Restart();                    // neue Daten → Timer neu starten
                }
                else
                {
                    // wir warten, ohne den Thread zu blockieren
                    await Task.Delay(100);
                }
            }

            // check for response
            return buffer.ToString();
        }

        // 
        // Summary:
        //      close connection to the connected device
        public void Disconnect()
        {
            // Reader and writer are disposed first, then the stream they wrap, then the client.
            _reader?.Dispose();
            _writer?.Dispose();
            _stream?.Dispose();
            _tcpClient?.Close();
            Console.WriteLine("Disconnected.");
        }
    }
}
