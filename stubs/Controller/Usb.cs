// Part of the controller stand-in (see Device.cs): the USB mass storage drive, a folder named like
// a drive (e.g. "E:" in the program's working directory, which is what "E:/INFO.BIN" means under
// Mono). It keeps INFO.BIN (512 bytes) and, in bootloader mode, BOOTMODE.!!!; the other spellings
// the program uses (INFO.bin, info.bin, firmware.bin) are links to the same files, as a FAT drive
// ignores case. It acts on what is written: a command frame over FIRMWARE.BIN (20-byte header,
// CRC-32 as the program computes it) is carried out, any other FIRMWARE.BIN is firmware received,
// VMMCODE.USR is the NanoJ program. It answers by rewriting INFO.BIN. The object dictionary is
// served to the pd4cmd_extern stand-in on TCP 127.0.0.1:4730, one line "LETTER idx:sub[=value]"
// per request, answered with a decimal number or an error line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Controller
{
    public class UsbLink : IDisposable
    {
        public const uint OtpStartAddress = 536836096;
        [DllImport("libc", SetLastError = true)] static extern int symlink(string target, string link);

        readonly Device device;
        readonly string drive;
        readonly TcpListener odServer;
        readonly Thread watcher;
        volatile bool closed;
        byte[] firmwareSeen, nanoJSeen;
        DateTime firmwareTime, nanoJTime;
        public byte[] Firmware;
        public string Serial = "SN0000001";

        public UsbLink(Device device, string drive, int odPort = 4730)
        {
            this.device = device;
            this.drive = drive;
            Directory.CreateDirectory(drive);
            Firmware = Encoding.ASCII.GetBytes("firmware image of the stand-in\n");
            File.WriteAllBytes(Path.Combine(drive, "FIRMWARE.BIN"), Firmware);
            firmwareSeen = Firmware;
            foreach (var link in new[] { "INFO.bin:INFO.BIN", "info.bin:INFO.BIN", "firmware.bin:FIRMWARE.BIN" })
            {
                string name = Path.Combine(drive, link.Split(':')[0]);
                if (!File.Exists(name)) symlink(link.Split(':')[1], name);
            }
            Refresh();
            device.ModeChanged += bootloader => Refresh();
            odServer = new TcpListener(IPAddress.Loopback, odPort);
            odServer.Start();
            watcher = new Thread(Watch) { IsBackground = true };
            watcher.Start();
            new Thread(ServeOd) { IsBackground = true }.Start();
            device.Log("USB drive: " + Path.GetFullPath(drive) + ", OD for pd4cmd_extern on 127.0.0.1:" + odPort);
        }

        static void Put(byte[] info, int offset, string text) { Encoding.ASCII.GetBytes(text, 0, text.Length, info, offset); }
        static void PutLe(byte[] info, int offset, uint value) { BitConverter.GetBytes(value).CopyTo(info, offset); }
        static uint Be(byte[] b, int offset) { return (uint)(b[offset] << 24 | b[offset + 1] << 16 | b[offset + 2] << 8 | b[offset + 3]); }

        /// <summary>The value of the latest programmed try of an OTP field (tries 3, 2, 1), or null.</summary>
        byte[] Programmed(int length, params int[] offsets)
        {
            foreach (int offset in offsets.Reverse())
                if (device.Otp.Skip(offset).Take(length).Any(b => b != 0xFF)) return device.Otp.Skip(offset).Take(length).ToArray();
            return null;
        }

        /// <summary>Writes INFO.BIN from the device's state and sets BOOTMODE.!!! for the mode.</summary>
        public void Refresh()
        {
            lock (device.Lock)
            {
                var info = new byte[512];
                byte[] serial = Programmed(28, 0x10, 0x2C, 0x68);
                byte[] product = Programmed(4, 0x48, 0x50, 0x58);
                byte[] hardware = Programmed(4, 0x4C, 0x54, 0x5C);
                Put(info, 0, "fw-" + device.Build);
                Put(info, 16, serial != null ? Encoding.ASCII.GetString(serial) : Serial.PadLeft(28));
                PutLe(info, 48, product != null ? Be(product, 0) : device.ProductCode);
                PutLe(info, 56, hardware != null ? Be(hardware, 0) : device.HardwareVersion);
                Put(info, 64, device.OdRead(0x1008, 0).Text);
                Put(info, 100, device.OdRead(0x1009, 0).Text);
                Put(info, 112, device.Build);
                device.Challenge.CopyTo(info, 504);
                File.WriteAllBytes(Path.Combine(drive, "INFO.BIN"), info);
                string bootmode = Path.Combine(drive, "BOOTMODE.!!!");
                if (device.InBootloader) File.WriteAllText(bootmode, "");
                else File.Delete(bootmode);
            }
        }

        static byte[] ReadIfThere(string path)
        {
            try { return File.Exists(path) ? File.ReadAllBytes(path) : null; }
            catch (IOException) { return null; }
        }

        /// <summary>The file's bytes (null when it is gone) once its last write time is no longer
        /// <paramref name="time"/>, else <paramref name="unchanged"/>. Looking at the time opens nothing, so the
        /// watcher stays off the file while the program writes it: Mono refuses a write to a file that the same
        /// process holds open, as it does when the tests run this drive inside the program.</summary>
        static byte[] ReadIfChanged(string path, ref DateTime time, byte[] unchanged)
        {
            DateTime written = File.GetLastWriteTimeUtc(path);
            if (written == time) return unchanged;
            byte[] bytes = ReadIfThere(path);
            if (bytes == null && File.Exists(path)) return unchanged; // refused: read again next round
            time = written;
            return bytes;
        }

        /// <summary>Looks at FIRMWARE.BIN and VMMCODE.USR every 100 ms and acts on what changed.</summary>
        void Watch()
        {
            while (!closed)
            {
                Thread.Sleep(100);
                byte[] written = ReadIfChanged(Path.Combine(drive, "FIRMWARE.BIN"), ref firmwareTime, firmwareSeen);
                if (written != null && !written.SequenceEqual(firmwareSeen))
                {
                    Thread.Sleep(100); // let the copy finish
                    written = ReadIfThere(Path.Combine(drive, "FIRMWARE.BIN")) ?? written;
                    firmwareSeen = written;
                    Received(written);
                }
                byte[] nanoJ = ReadIfChanged(Path.Combine(drive, "VMMCODE.USR"), ref nanoJTime, nanoJSeen);
                if (nanoJ == null ? nanoJSeen != null : nanoJSeen == null || !nanoJ.SequenceEqual(nanoJSeen))
                {
                    nanoJSeen = nanoJ;
                    device.NanoJ = nanoJ;
                    device.Log(nanoJ == null ? "NanoJ program erased" : "NanoJ program: " + nanoJ.Length + " bytes");
                }
            }
        }

        /// <summary>
        /// CRC-32 with polynomial 0x04C11DB7 starting at 0x12345678, computed as the program does:
        /// each byte is shifted in at the bottom while the top byte picks the table entry.
        /// </summary>
        public static uint Crc(byte[] data, int start, int length)
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint r = n << 24;
                for (int k = 0; k < 8; k++) r = (r & 0x80000000) != 0 ? r << 1 ^ 0x04C11DB7 : r << 1;
                table[n] = r;
            }
            uint crc = 0x12345678;
            for (int i = start; i < start + length; i++) crc = (crc << 8 | data[i]) ^ table[crc >> 24];
            return crc;
        }

        void Received(byte[] file)
        {
            int length = file.Length >= 20 ? file[6] | file[7] << 8 : -1;
            bool isFrame = file.Length >= 20 && file[0] == 0x14 && file[1] == 0 && file.Length == 20 + length
                && BitConverter.ToUInt32(file, 12) == Crc(file, 20, length);
            if (!isFrame)
            {
                Firmware = file;
                device.Log("firmware received: " + file.Length + " bytes");
                if (device.StateDir != null) File.WriteAllBytes(Path.Combine(device.StateDir, "firmware-usb.bin"), file);
                return;
            }
            if (!device.InBootloader) { device.Log("command frame ignored: the firmware is running"); return; }
            ushort command = (ushort)(file[4] | file[5] << 8);
            uint address = BitConverter.ToUInt32(file, 8);
            byte[] payload = file.Skip(20).ToArray();
            device.Log(string.Format("USB command 0x{0:X4} at 0x{1:X8}, {2} bytes", command, address, payload.Length));
            var frame = new List<byte>();
            if (command == Device.CmdOtp)
            {
                // The same OTP rule as on the other links: the frame is the internal OTP frame's payload.
                uint offset = address - OtpStartAddress;
                frame.AddRange(new[] { (byte)(offset >> 8), (byte)offset, (byte)(payload.Length >> 8), (byte)payload.Length });
            }
            frame.AddRange(payload);
            frame.InsertRange(0, new byte[] { 0, 8, file[3], file[2], file[5], file[4], (byte)(frame.Count >> 8), (byte)frame.Count });
            byte[] answer = device.HandleFrame(frame.ToArray());
            device.Log("USB command answered " + Encoding.ASCII.GetString(answer, 8, Math.Min(4, answer.Length - 8)));
            Refresh();
        }

        void ServeOd()
        {
            while (!closed)
            {
                TcpClient client;
                try { client = odServer.AcceptTcpClient(); }
                catch (Exception) { return; }
                using (client)
                {
                    try
                    {
                        var reader = new StreamReader(client.GetStream());
                        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                        writer.WriteLine(Od(reader.ReadLine() ?? ""));
                    }
                    catch (IOException) { }
                }
            }
        }

        /// <summary>Answers "LETTER idx:sub" with the value in decimal, "LETTER idx:sub=value" with "ok".
        /// A string object reads its length at subindex 0 and its characters from subindex 1.</summary>
        public string Od(string request)
        {
            string[] parts = request.Trim().Split(' ');
            if (parts.Length != 2 || parts[0].Length == 0 || char.ToUpper(parts[0][0]) != char.ToUpper(Path.GetFileName(Path.GetFullPath(drive))[0]))
                return "error: no controller at drive " + parts[0];
            if (device.InBootloader) return "error: the firmware is not running";
            string[] assignment = parts[1].Split('=');
            string[] address = assignment[0].Split(':');
            ushort index; byte sub;
            if (address.Length != 2 || !ushort.TryParse(address[0], NumberStyles.HexNumber, null, out index) || !byte.TryParse(address[1], NumberStyles.HexNumber, null, out sub))
                return "error: invalid object " + assignment[0];
            OdEntry text = device.OdRead(index, 0);
            if (text != null && text.IsString)
            {
                if (assignment.Length > 1) return "error: object is read only";
                return sub == 0 ? text.Text.Length.ToString() : sub <= text.Text.Length ? ((int)text.Text[sub - 1]).ToString() : "0";
            }
            if (assignment.Length > 1)
            {
                long value;
                if (!long.TryParse(assignment[1], out value)) return "error: invalid value " + assignment[1];
                string error = device.OdWrite(index, sub, (uint)value);
                return error == null ? "ok" : "error: " + error;
            }
            OdEntry entry = device.OdRead(index, sub);
            return entry == null ? "error: object does not exist" : entry.Value.ToString();
        }

        public void Dispose()
        {
            closed = true;
            odServer.Stop();
            watcher.Join();
        }
    }
}
