using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace ObreRel
{
    /// <summary>
    /// Holds one raw Socket to the device and parses its login banner into the view model. Status
    /// flags describe only the last StartReceiving run, because each run resets them.
    /// </summary>
    public class TelnetHandler
    {
        #region ctr's
        //
        // Summary:
        //     create ip end point of the device.
        public TelnetHandler(DeviceConfigViewModel dcvm)
        {
            _dcvm = dcvm;
            // IPAddress.Parse throws for a string that is not an address, so a bad address fails
            // here rather than at Connect.
            IpEndPoint = new IPEndPoint(IPAddress.Parse(_dcvm.ConnectionIpAddress), _dcvm.ConnectionTelnetPort);
        }
        #endregion
        #region private fields
        private DeviceConfigViewModel _dcvm;
        private IPEndPoint _ipEndPoint;
        private Socket _client;
        private bool _isReceiving;
        private bool _gotDevice;
        private bool _gotLan;
        private bool _gotPrompt;
        #endregion
        #region public properties
        public IPEndPoint IpEndPoint { get { return _ipEndPoint; } set { _ipEndPoint = value; } }
        public Socket Client { get { return _client; } set { _client = value; } }
        public bool SocketException { get; private set; } = false;
        public bool SocketTimeout { get; private set; } = false;
        public bool PasswordRequired { get; private set; } = false;
        public bool PasswordRejected { get; private set; } = false;
        public bool DeviceLocked { get; private set; } = false;

        #endregion

        #region public methods

        //
        // Summary:
        //      clean the buffer
        public async Task CleanAsync()
        {
            await Task.Run(() => Clean());
        }
        //
        // Summary:
        //      clean the buffer
        public void Clean()
        {
            // There is nothing to drain without a connected socket.
            if (Client == null || !Client.Connected)
                return;
            // Zustand vorher sichern
            bool wasBlocking = Client.Blocking;
            int oldReceiveTimeout = Client.ReceiveTimeout;
            int oldSendTimeout = Client.SendTimeout;
            try
            {
                // Non-blocking mode keeps the drain from waiting for data. The finally block
                // restores the old Blocking and timeout values, so callers keep their own
                // settings.
                Client.ReceiveTimeout = 100;
                Client.Blocking = false;

                // Buffer leeren
                byte[] dummy = new byte[1024];
                // Only data that has already arrived is drained, so stale replies to earlier
                // commands do not mix into the next response. Data arriving after this loop stays
                // on the socket.
                while (Client.Available > 0)
                {
                    int bytesRead = Client.Receive(dummy);
                    if (bytesRead == 0)
                        break; // Verbindung wurde normal geschlossen
                }
            }
            catch (SocketException ex)
            {
                // Bei non-blocking Receive ohne Daten kann EWOULDBLOCK kommen → das ist normal.
                if (ex.SocketErrorCode != SocketError.WouldBlock &&
                    ex.SocketErrorCode != SocketError.TimedOut)
                {
                    // WouldBlock and TimedOut only mean there is nothing more to read. Any other
                    // socket error propagates.
                    throw; // echten Fehler weitergeben
                }
            }
            finally
            {
                // Zustand zurücksetzen
                Client.Blocking = wasBlocking;
                Client.ReceiveTimeout = oldReceiveTimeout;
                Client.SendTimeout = oldSendTimeout;
            }
        }
        //
        // Summary:
        //     Connect to the device provided in received ipAddress
        public int Connect()
        {
            // A new socket is created on every call and replaces Client, which is released first.
            Client?.Dispose();
            Client = new Socket(IpEndPoint.AddressFamily,
                SocketType.Stream,
                ProtocolType.Tcp);
            // These 1 s timeouts also bound each Receive in StartReceiving, so a silent device
            // ends banner reading after one second.
            Client.ReceiveTimeout = 1000; //1s
            Client.SendTimeout = 1000; //1s

            if (!Client.Connected)
            {
                try
                {
                    Client.Connect(IpEndPoint);
                }
                catch (SocketException)
                {
                    return -1; //IP address invalid or device already has a connection
                }
                catch (Exception)
                {
                    return -2; //unexpected error
                };
            }
            // Return codes: 1 connected, -1 socket error, -2 any other error.
            return 1;
        }


        //
        // Summary:
        //     Connect to the device provided in received ipAddress
        public async Task<int> ConnectAsync(int maxAttempts = 5, int baseDelayMs = 250, CancellationToken ct = default)
        {
            // Return codes match Connect: 1 connected, -1 after all attempts fail with socket
            // errors, -2 other error. Cancellation is rethrown.
            int attempt = 1;

            while (attempt <= maxAttempts)
            {
                ct.ThrowIfCancellationRequested();

                var s = new Socket(IpEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp)
                {
                    ReceiveTimeout = 1000,
                    SendTimeout = 1000
                };

                try
                {
                    // alten ggf. Client schließen
                    Client?.Dispose();
                    // The previous socket is disposed before the new one is assigned, so only one
                    // socket is held at a time.
                    Client = s;

                    // ConnectAsync ist abbrechbar über ct
                    await s.ConnectAsync(IpEndPoint, ct);
                    return 1; // Erfolg
                }
                catch (OperationCanceledException)
                {
                    s.Dispose();
                    throw; // nach außen hochreichen
                }
                catch (SocketException)
                {
                    // "Connection refused" / gerade von anderer Verbindung genutzt
                    s.Dispose();

                    // There is no delay after the last attempt.
                    if (attempt == maxAttempts)
                        return -1; // wie in deiner alten Logik

                    // Exponentieller Backoff mit Cap
                    var delay = Math.Min(baseDelayMs * (1 << (attempt - 1)), 3000);
                    // The delay doubles per attempt and is capped at 3000 ms. With base 250 ms,
                    // attempts 1 to 4 wait 250, 500, 1000 and 2000 ms, and a fifth retry would
                    // wait 3000 instead of 4000. Task.Delay honours ct, so cancelling during the
                    // wait throws.
                    await Task.Delay(delay, ct);
                }
                catch (Exception)
                {
                    s.Dispose();
                    return -2; // unerwarteter Fehler
                }

                attempt++;
            }

            // Reached only when maxAttempts is below 1.
            return -1;
        }
        //
        // Summary:
        //     After writing to the client, finish the request, disconnect from the server and release resources
        public void Disconnect()
        {
            // With reuseSocket false the socket cannot be used for a new connection afterwards.
            Client.Disconnect(false);
        }
        //
        // Summary:
        //      Logout
        public async Task<int> Logout()
        {
            // Waits 500 ms after LOGOUT before shutting down. Shutdown and close errors are
            // ignored because the link may already be closed, and the method always returns 0.
            Client.Send(Encoding.UTF8.GetBytes("LOGOUT\n"));// wenn mit /n dann kommt gelegnetlich ein | als antwort
            await Task.Delay(500);

            // Server mitteilen, dass wir nichts mehr senden
            try { Client.Shutdown(SocketShutdown.Send); } catch { }

            // Sauber schließen
            try { Client.Close(); } catch { }
            try { Client.Dispose(); } catch { }

            return 0;
        }

        //
        // Summary:
        //      close connection to realease the connection
        public async Task<int> Close()
        {
            // Optional: kurze Pause für den Abschluss
            await Task.Delay(500);

            // Transmit-Kanal deaktivieren (optional)
            try { Client.Shutdown(SocketShutdown.Send); } catch { }

            // Socket schließen (gibt Ressourcen und Port frei)
            try { Client.Close(); } catch { }
            // Errors are ignored because the socket may already be closed; always returns 0.
            try { Client.Dispose(); } catch { }

            return 0;
        }

        //
        // Summary:
        //      Connect and Login to the device
        //
        // Exceptions:
        //    see returned value
        public async Task<int> ConnectAndLogin()
        {
            // Return codes: 1 logged in, -1/-2 from Connect, -3 password rejected, -4 device
            // locked, -5 socket error while reading. A receive timeout alone is not a failure.
            int retVal = 0;
            retVal = Connect();
            if (retVal < 0)
                return retVal;

            // Reads the banner and sets PasswordRequired when the device asks for a password.
            StartReceiving();

            if (PasswordRequired == false)
            {
                // With no password demanded, the session is ended with LOGOUT and drained until
                // the device closes or 2 s pass. The link is then reconnected and the banner read
                // again.
                Client.Send(Encoding.UTF8.GetBytes("LOGOUT\n"));// wenn mit /n dann kommt gelegnetlich ein | als antwort
                await Task.Delay(500);
                try { Client.Shutdown(SocketShutdown.Send); } catch { }

                byte[] buffer = new byte[1024];
                Client.ReceiveTimeout = 2000;

                // The loop ends on remote close (0 bytes), a 2 s receive timeout, or any other
                // error.
                while (true)
                {
                    try
                    {
                        int read = Client.Receive(buffer); // non-blocking-with-timeout
                        if (read == 0) break; // remote closed
                    }
                    catch (SocketException se) when (se.SocketErrorCode == SocketError.TimedOut)
                    {
                        break; // RX timeout
                    }
                    catch { break; }
                }

                try { Client.Shutdown(SocketShutdown.Receive); } catch { }

                // Jetzt das Objekt im Abbau planen:
                try { Client.Close(); } catch { }
                try { Client.Dispose(); } catch { }  // gibt den Port frei

                Client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // Connect replaces Client with a socket of its own.
                retVal = Connect();
                if (retVal < 0)
                    return retVal;

                StartReceiving();
            }
            // This is not an else, so a password demanded by the banner after reconnecting is
            // still answered here.
            if (PasswordRequired == true)
            {
                SendPassword();
                // StartReceiving resets all flags, so the checks below reflect only the reply to
                // the password.
                StartReceiving();
            }

            // The socket error is checked first, so -5 takes precedence over -3 and -4.
            if (SocketException == true)
                return -5;

            if (PasswordRejected == true)
            {
                Disconnect();
                return -3;
            }
            if (DeviceLocked == true)
            {
                Disconnect();
                return -4;
            }
            return 1;
        }


        //
        // Summary:
        //      Connect and Logout from the device
        //
        // Exceptions:
        //    see returned value
        public async Task<int> ConnectAndLogout()
        {
            // Returns 1 after any successful connect, whether or not LOGOUT was sent, and -1/-2
            // from Connect.
            int retVal = 0;
            retVal = Connect();
            if (retVal < 0)
                return retVal;

            StartReceiving();

            if (PasswordRequired == false)
            {
                Client.Send(Encoding.UTF8.GetBytes("LOGOUT\n"));// wenn mit /n dann kommt gelegnetlich ein | als antwort
                await Task.Delay(500);
                try { Client.Shutdown(SocketShutdown.Send); } catch { }

                byte[] buffer = new byte[1024];
                Client.ReceiveTimeout = 2000;

                while (true)
                {
                    try
                    {
                        int read = Client.Receive(buffer); // non-blocking-with-timeout
                        if (read == 0) break; // remote closed
                    }
                    catch (SocketException se) when (se.SocketErrorCode == SocketError.TimedOut)
                    {
                        break; // RX timeout
                    }
                    catch { break; }
                }

                try { Client.Shutdown(SocketShutdown.Receive); } catch { }

                // Jetzt das Objekt im Abbau planen:
                try { Client.Close(); } catch { }
                try { Client.Dispose(); } catch { }  // gibt den Port frei
            }
            return 1;
        }
        //
        // Summary:
        //      Connect and check password to the device for write/erase operations
        //
        // Exceptions:
        //    see returned value
        public int ConnectAndCheckPwd()
        {
            // Uses the same return codes as ConnectAndLogin, without the LOGOUT and reconnect
            // step.
            int retVal = 0;
            retVal = Connect();
            if (retVal < 0)
                return retVal;

            StartReceiving();

            if (PasswordRequired == true)
            {
                SendPassword();
                StartReceiving();
            }

            if (SocketException == true)
                return -5;

            if (PasswordRejected == true)
            {
                Disconnect();
                return -3;
            }
            if (DeviceLocked == true)
            {
                Disconnect();
                return -4;
            }
            return 1;
        }
        //
        // Summary:
        //      Wait to receive (non block). Read and action on events sequence from/by device 
        public void StartReceiving()
        {
            // All flags are reset first, so no result carries over from an earlier exchange.
            SocketTimeout = false;
            SocketException = false;

            PasswordRequired = false;
            PasswordRejected = false;
            DeviceLocked = false;

            // Reset flags
            _gotDevice = false;
            _gotLan = false;
            _gotPrompt = false;

            _isReceiving = true;
            byte[] buffer = new byte[1024];
            StringBuilder complete = new StringBuilder();

            // Ends on receive timeout, socket error, remote close, a line that stops processing,
            // or once the device line, LAN line and prompt have all been seen.
            while (_isReceiving)
            {
                int received = 0;
                try
                {
                    received = Client.Receive(buffer, SocketFlags.None);
                }

                //Timeout, password required or wrong password
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    _isReceiving = false;
                    SocketTimeout = true;
                    break;
                }
                catch (SocketException)
                {
                    _isReceiving = false;
                    SocketException = true;
                    break;
                }
                // 0 bytes means closed
                if (received == 0)
                {
                    _isReceiving = false;
                    return;
                }
                string chunk = Encoding.ASCII.GetString(buffer, 0, received);
                complete.Append(chunk);

                //do loop to next sequence
                var lines = complete.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
                // Only complete CRLF-terminated lines are processed; the last split element is an
                // unfinished tail kept for the next chunk. For example, "abc\r\nde" processes
                // "abc" and keeps "de".
                for (int i = 0; i < lines.Length - 1; i++)
                {
                    // A false return (password prompt, wrong password, locked) stops reading at
                    // once and leaves any further data on the socket.
                    if (!ProcessLine(lines[i]))
                    {
                        _isReceiving = false;
                        return;
                    }
                }

                //get last part
                complete.Clear();
                complete.Append(lines[lines.Length - 1]);

                // Check if all expected content has been received (==last part received)
                if (_gotDevice && _gotLan && _gotPrompt)
                {
                    _isReceiving = false;
                }
            }
        }

        private bool ProcessLine(string line)
        {
            // Blank lines are skipped and never stop reading.
            if (string.IsNullOrWhiteSpace(line)) return true; // enter

            // All digit runs are collected once, and each branch picks its fields by position.
            MatchCollection mc = Regex.Matches(line, @"\d+");

            if (line.StartsWith("Default password for") || line.StartsWith("User password for"))
            {
                // The first digit run is taken as the serial number.
                _dcvm.SerialNumber = mc[0].Value;
                PasswordRequired = true;
                return true;
            }
            else if (line.StartsWith("Please enter password"))
            {
                PasswordRequired = true;
                // Stops reading so the caller can send the password.
                return false;
            }
            else if (line.StartsWith("Wrong password"))
            {
                PasswordRejected = true;
                return false;
            }
            else if (line.StartsWith("Password locked"))
            {
                DeviceLocked = true;
                return false;
            }
            else if (line.StartsWith("Device number"))
            {
                // Device number with HW model and version; Device type with SVN version
                if (mc.Count >= 6)
                {
                    // Needs at least six digit runs, and run 3 is not used. Runs 1001, 2, 3, 9, 4,
                    // 555 give serial 1001, model 2, HW version 3, type 4, SVN 555.
                    _dcvm.SerialNumber = mc[0].Value;
                    _dcvm.MainHwModel = mc[1].Value;
                    _dcvm.MainHwVersion = mc[2].Value;
                    _dcvm.MainHwDeviceType = mc[4].Value;
                    _dcvm.MainSvnVersion = mc[5].Value;
                }
                // Marked as seen even when too few numbers were found, in which case the fields
                // keep their old values.
                _gotDevice = true;
            }
            else if (line.StartsWith("LAN"))
            {
                // LAN shield HW model, LAN shield HW version, LAN shield type, LAN shield SVN version
                if (mc.Count >= 5)
                {
                    // Needs at least five digit runs, and run 2 is not used. Runs 7, 1, 9, 2, 300
                    // give model 7, HW version 1, type 2, SVN 300.
                    _dcvm.ShieldHwModel = mc[0].Value;
                    _dcvm.ShieldHwVersion = mc[1].Value;
                    _dcvm.ShieldHwDeviceType = mc[3].Value;
                    _dcvm.ShieldSvnVersion = mc[4].Value;
                }
                _gotLan = true;
            }
            else if (line.StartsWith(">"))
            {
                _gotPrompt = true;
            }

            return true;
        }
        private void SendPassword()
        {
            // Without a password nothing is sent.
            if (string.IsNullOrEmpty(_dcvm.Password))
                return;
            byte[] pwdBytes = Encoding.UTF8.GetBytes(_dcvm.Password + "\n");
            // The password is terminated with LF only.
            Client.Send(pwdBytes);
        }
        //
        // Summary:
        //      Send a command and receive until the end string or a timeout
        public Task<string> SendCommandReceiveUntilAsync(string command, string end)
        {
            // Runs the blocking variant on the thread pool.
            return Task.Run(() => SendCommandReceiveUntil(command, end));
        }
        public string SendCommandReceiveUntil(string command, string end)
        {
            StringBuilder totalReceived = new StringBuilder();
            // 2 s is both the socket timeout and an idle timeout. It restarts after every chunk,
            // so a reply that keeps arriving is read past 2 s. Returns whatever arrived, or empty
            // if sending failed.
            int timeoutSec = 2;

            byte[] buffer = new byte[1024];
            byte[] sendbytes = Encoding.UTF8.GetBytes(command + "\n");
            int retVal = 1;
            bool reached = false;
            Client.ReceiveTimeout = timeoutSec * 1000;
            Client.SendTimeout = timeoutSec * 1000;

            // Stale data is drained so the text matched against end belongs to this command.
            Clean();

            try
            {
                Client.Send(sendbytes, SocketFlags.None);
            }
            catch (SocketException)
            {
                // A failed send reconnects and checks the password once, then resends. A second
                // send failure gives -4 and nothing is read.
                retVal = ConnectAndCheckPwd();
                try
                {
                    Client.Send(sendbytes, SocketFlags.None);
                }
                catch (SocketException)
                {
                    retVal = -4;
                    //currently nothing else to do here
                }
            }

            if (retVal > 0)
            {
                DateTime xTimeoutBegin = DateTime.UtcNow;
                while (!reached)
                {
                    if ((DateTime.UtcNow - xTimeoutBegin).TotalMilliseconds >= (timeoutSec * 1000))
                    {
                        break;
                    }
                    try
                    {
                        if (Client.Available > 0)
                        {
                            int n = Client.Receive(buffer);
                            if (n == 0)
                            {
                                break;
                            }
                            string str = Encoding.UTF8.GetString(buffer, 0, n);
                            // NUL bytes are removed before matching.
                            str = str.Replace("\0", string.Empty);
                            totalReceived.Append(str);
                            // The whole accumulated text is searched, so an end marker split
                            // across two chunks is still found.
                            if (totalReceived.ToString().Contains(end, StringComparison.Ordinal))
                            {
                                break;
                            }
                            xTimeoutBegin = DateTime.UtcNow;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(50);
                        }

                    }
                    catch (SocketException xE) when (xE.SocketErrorCode == SocketError.TimedOut)
                    {
                        break;
                    }
                }
            }
            return totalReceived.ToString();
        }
        public byte[] SendCommandReturnByteArray(
                string command)
        {
            // Reads with a single Receive of up to 1024 bytes; a longer reply is cut and the rest
            // stays on the socket. Returns an empty array when nothing was received or sending
            // failed.
            byte[] retVal = new byte[1024];
            int received = 0;
            byte[] sendbytes = Encoding.UTF8.GetBytes(command + "\n");
            int er = 1;

            Clean();

            try
            {
                Client.Send(sendbytes, SocketFlags.None);
            }
            catch (SocketException)
            {
                //currently nothing else to do here. 
                //wanring: exception will be thrown in recieving part below as well

                er = ConnectAndCheckPwd();
                try
                {
                    Client.Send(sendbytes, SocketFlags.None);
                }
                catch (SocketException)
                {
                    er = -4;
                    //currently nothing else to do here
                }
            }

            if (er > 0)
            {
                try
                {
                    received = Client.Receive(retVal, SocketFlags.None);
                }
                catch
                {
                }
            }
            byte[] result = new byte[received];
            Array.Copy(retVal, 0, result, 0, received);
            return result;
        }
        //
        // Summary:
        //      Send a command to the device
        public string SendCommand(
            string command)
        {
            byte[] retVal = new byte[1024];
            int received;
            string result = "";
            byte[] sendbytes = Encoding.UTF8.GetBytes(command + "\n");
            int er = 1;

            Clean();
            try
            {
                Client.Send(sendbytes, SocketFlags.None);
            }
            catch (SocketException)
            {
                //currently nothing else to do here. 
                //wanring: exception will be thrown in recieving part below as well

                er = ConnectAndCheckPwd();
                if (er > 0)
                {
                    try
                    {
                        Client.Send(sendbytes, SocketFlags.None);
                    }
                    catch (SocketException)
                    {
                        er = -4;
                        //currently nothing else to do here
                    }
                }
            }
            if (command == "LOGOUT")
            {
                System.Threading.Thread.Sleep(10);
            }
            // LOGOUT and SAVE SETTINGS get no read and return an empty string. Other commands get
            // one Receive of up to 1024 bytes, and a timeout yields an empty string.
            if (er > 0 && command != "LOGOUT" && command != "SAVE SETTINGS")
            {
                received = 0;
                try
                {
                    received = Client.Receive(retVal, SocketFlags.None);
                }
                catch (SocketException)
                {
                }
                result = Encoding.UTF8.GetString(retVal, 0, received);
            }
            return result;
        }


        //
        // Summary:
        //      Send a command to the device
        public int Send(String data)
        {
            // newline is sometimes needed, auto append when needed
            // better add based on command requirement
            // Empty data still becomes a newline.
            if (string.IsNullOrEmpty(data) || (data.EndsWith('\n') == false))
            {
                data += "\n";
            }

            byte[] sendbytes = Encoding.UTF8.GetBytes(data);
            var er = 1;

            Clean();
            try
            {
                Client.Send(sendbytes, SocketFlags.None);
            }
            catch (SocketException)
            {
                //currently nothing else to do here. 
                //warning: exception message by socket will be thrown in recieving part below
                er = ConnectAndCheckPwd();
                if (er > 0)
                {
                    try
                    {
                        Client.Send(sendbytes, SocketFlags.None);
                    }
                    catch (SocketException)
                    {
                        //currently nothing else to do here
                        return -4;
                    }
                }
            }


            // Returns 1 when sent, a negative code from ConnectAndCheckPwd, or -4 when the resend
            // fails. No reply is read.
            return er;
        }
        #endregion
    }
}
