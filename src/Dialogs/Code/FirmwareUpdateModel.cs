using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;

namespace ObreRel.Dialogs.Code
{
    /// <summary>
    /// Drives a firmware upload over a serial port as a state machine stepped by incoming data. The
    /// states are: 0 waits for the device identity, 1 waits for the start acknowledgement, 2 waits
    /// for the version reply, 3 sends 128-byte chunks on each acknowledgement, 4 sends the quit
    /// command, and 5 waits for the final acknowledgement.
    /// </summary>
    internal class FirmwareUpdateModel
    {
        // Filenames for different target devices
        public static string C4MainUpgradeFile = "C4_main_upgrade.bin";
        public static string C4ShieldUpgradeFile = "C4_shield_upgrade.bin";
        public static string FwUpgradeFile = "fw_uppgrade.bin_encrypted.bin";

        public FileStream fs;

        // A reference to the viewmodel serves the model code with communications to the ui-code
        private FirmwareUpdateViewModel _vm;

        private SerialPort _port;

        /// <summary>
        /// Starts at 0, and ConnectToPort resets it, so each upload starts from the device identity.
        /// </summary>
        private int uppgradeStatus;
        private int writePos = 0;
        private byte[] uart_buffer = new byte[200];
        private byte[] firmware_data = new byte[128];

        public FirmwareUpdateModel(FirmwareUpdateViewModel vm)
        {
            _vm = vm;
        }

        public SerialPort Port
        {
            get => _port;
            set
            {
                _port = value;
            }
        }

        public string SelectedDevice { get; internal set; }
        public string FilePath { get; internal set; }

        /// <summary>
        /// The line settings must match the device bootloader: 38400 baud, 8 data bits, no parity
        /// and one stop bit. A new port is always created, so IsOpen is false here, and Open throws
        /// if the port is busy.
        /// </summary>
        internal void ConnectToPort(string selectedPort)
        {
            // A new upload starts from the device identity, with an empty buffer and the file
            // opened again from its start.
            uppgradeStatus = 0;
            writePos = 0;
            CheckFileForDevice();
            _port = new SerialPort(selectedPort);
            _port.DataReceived += SerialTransport_DataReceived;

            if (_port.IsOpen == false)
            {
                _port.BaudRate = 38400;
                _port.DataBits = 8;
                _port.StopBits = StopBits.One;
                _port.Parity = Parity.None;
                _port.Handshake = Handshake.None;
                _port.Open();
            }
        }

        public void DisconnectFromPort()
        {
            if (_port?.IsOpen == true)
            {
                _port.DataReceived -= SerialTransport_DataReceived;
                _port.Close();
            }
        }

        /// <summary>
        /// Handles the DataReceived event of the SerialPort control.                    Gets called whenever data is received on the com-port
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.IO.Ports.SerialDataReceivedEventArgs"/> instance containing the event data.</param>
        private void SerialTransport_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Drains everything currently buffered into one array before parsing, so a reply split
            // across reads arrives as a single chunk only if it is all buffered at once.
            if (_port?.IsOpen != true)
                return;

            var memoryStream = new MemoryStream();

            while (_port.IsOpen && _port.BytesToRead > 0)
            {
                var toRead = _port.BytesToRead;
                var buffer = new byte[toRead];
                _port.Read(buffer, 0, toRead);

                memoryStream.Write(buffer, 0, toRead);

                Task.Yield();
            }

            ReceivedTransportData(sender as SerialPort, memoryStream.ToArray());
        }

        /// <summary>
        /// Received bytes are appended at writePos, so a reply split across reads is joined. Each
        /// command sent resets writePos, and the scans look only at the bytes before it, so they
        /// see only the reply to the last command and stop at its first match. Bytes past the
        /// 200-byte buffer are dropped.
        /// </summary>
        private void ReceivedTransportData(SerialPort serialPort, byte[] buf)
        {
            if (serialPort == null)
            {
                return;
            }

            // kopiera data comets buffer till vår egen
            int count = Math.Max(0, Math.Min(buf.Length, uart_buffer.Length - writePos));
            Array.Copy(buf, 0, uart_buffer, writePos, count);
            writePos += count;


            if (uppgradeStatus == 0)
            {
                // The identity frame is '~', 0xF2, 3, a device byte and 'D'. The device byte must
                // be 3 for the main board or 4 for the shield, matching the SelectedDevice string
                // exactly.
                for (int i = 0; i < writePos - 4; i++)
                {
                    if ((uart_buffer[i] == '~') && (uart_buffer[i + 1] == 0xF2) && (uart_buffer[i + 2] == 3) && (uart_buffer[i + 4] == 'D'))
                    {
                        if ((uart_buffer[i + 3] == 3 && SelectedDevice == "LAN-WMBUS-C4-MainBoard") ||
                            (uart_buffer[i + 3] == 4 && SelectedDevice == "LAN-WMBUS-C4-Shield"))
                        {
                            uppgradeStatus = 1;
                            _vm.ConnectionState = "Upgrade started";
                            // Pauses before the start command.
                            Task.Delay(500).Wait();


                            byte[] cmd_start_firmware = new byte[2] { (byte)'0', (byte)' ' };
                            _port.Write(cmd_start_firmware, 0, 2);
                            writePos = 0;
                        }
                        else
                        {
                            switch (uart_buffer[i + 3])
                            {
                                case 3:
                                    _vm.ConnectionState = "Wrong device:\nExpects LAN-WMBUS-C4-MainBoard";
                                    break;
                                case 4:
                                    _vm.ConnectionState = "Wrong device:\nExpects LAN-WMBUS-C4-Shield";
                                    break;
                                default:
                                    _vm.ConnectionState = $"Unknown device: {uart_buffer[i + 3]}";
                                    break;
                            }
                            Task.Delay(500);
                        }
                    }
                }
            }
            else if (uppgradeStatus == 1)
            {
                for (int i = 0; i < writePos - 1; i++)
                {
                    if ((uart_buffer[i] == 20) && (uart_buffer[i + 1] == 16))
                    {
                        byte[] cmd_version = new byte[6] { (byte)'V', (byte)'0', (byte)'0', (byte)'0', (byte)'0', (byte)' ' };
                        _port.Write(cmd_version, 0, 6);
                        writePos = 0;

                        uppgradeStatus = 2;
                    }
                }
            }
            else if (uppgradeStatus == 2)
            {
                for (int i = 0; i < writePos - 2; i++)
                {
                    if ((uart_buffer[i] == 20) && (uart_buffer[i + 1] == 30) && (uart_buffer[i + 2] == 16))
                    {
                        byte[] cmd_erase = new byte[2] { (byte)'0', (byte)' ' };
                        _port.Write(cmd_erase, 0, 2);
                        writePos = 0;

                        uppgradeStatus = 3;
                    }
                }
            }
            else if (uppgradeStatus == 3)
            {
                for (int i = 0; i < writePos - 1; i++)
                {
                    if ((uart_buffer[i] == 20) && (uart_buffer[i + 1] == 16))
                    {
                        // Each chunk is framed as 'd', 0, the length byte, 'F', then the data,
                        // then a space. The length fits in one byte because reads are at most 128
                        // bytes. The file stream fs must have been opened by CheckFileForDevice
                        // first.
                        byte[] firmware_data = new byte[128];
                        int nbr = fs.Read(firmware_data, 0, 128);
                        if (nbr == 0)
                        {
                            // The whole file is sent, so it is released here.
                            fs.Dispose();
                            uppgradeStatus = 4;
                            writePos = 0;
                        }
                        else
                        {
                            byte[] cmd_write = new byte[4];
                            cmd_write[0] = (byte)'d';
                            cmd_write[1] = 0;
                            cmd_write[2] = (byte)nbr;
                            cmd_write[3] = (byte)'F';
                            byte[] space = new byte[1];
                            space[0] = (byte)' ';
                            _port.Write(cmd_write, 0, 4);
                            _port.Write(firmware_data, 0, nbr);
                            _port.Write(space, 0, 1);
                            writePos = 0;

                            uppgradeStatus = 3;
                        }
                    }
                }
            }
            // This check is not chained to the states above, so when the file runs out in state 3
            // the quit command is sent in the same call.
            if (uppgradeStatus == 4)
            {
                byte[] cmd_leave_firmware = new byte[2] { (byte)'Q', (byte)' ' };
                _port.Write(cmd_leave_firmware, 0, 2);
                uppgradeStatus = 5;
                writePos = 0;
            }
            else if (uppgradeStatus == 5)
            {
                for (int i = 0; i < writePos - 1; i++)
                {
                    if ((uart_buffer[i] == 20) && (uart_buffer[i + 1] == 16))
                    {
                        _vm.ConnectionState = "Upgrade successful";
                        Task.Delay(500);
                    }
                }
            }
        }
        internal List<string> GetPorts()
        {
            List<string> result = new List<string>();
            string[] ports = SerialPort.GetPortNames();
            foreach (var port in ports)
            {
                result.Add(port);
            }
            return result;
        }

        /// <summary>
        /// Returns an empty string on success, with fs left open for the upload, or an error text
        /// otherwise. A second call closes the stream the first one opened.
        /// </summary>
        internal string CheckFileForDevice()
        {
            string result;
            fs?.Dispose();
            if (File.Exists(FilePath) == false)
            {
                result = "File not found: " + FilePath;
                return result;
            }

            try
            {
                fs = File.OpenRead(FilePath);
            }
            catch (Exception ex)
            {
                result = "Could not open file: " + FilePath + " " + ex.Message;
                return result;
            }
            result = "";
            return result;
        }
    }
}
