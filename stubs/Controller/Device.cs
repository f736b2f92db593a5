// Stand-in for the motor controller, which is a device and not to be had here. It holds one
// device's state (bootloader or firmware mode, OTP bytes, object dictionary, the firmware and the
// NanoJ program it received) and computes every answer from what it receives, as
// ../shared/PROTOCOL.md describes the device's side. The links it serves are in the other files of
// this folder; Program.cs starts them. What it received is printed and kept in its state folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Controller
{
    /// <summary>One object dictionary entry: a number of 1, 2 or 4 bytes, or a string.</summary>
    public class OdEntry
    {
        public int Length;
        public uint Value;
        public string Text;
        public bool Writable = true;
        public OdEntry(int length, uint value) { Length = length; Value = value; }
        public OdEntry(string text) { Text = text; Writable = false; }
        public bool IsString { get { return Text != null; } }

        /// <summary>The entry's bytes as they travel on the bus: numbers little-endian.</summary>
        public byte[] Bytes
        {
            get { return IsString ? Encoding.ASCII.GetBytes(Text) : BitConverter.GetBytes(Value).Take(Length).ToArray(); }
        }
    }

    public class Device
    {
        public const uint BootMagic = 0x746F6F62; // "boot"
        public const ushort CmdMagic = 0x2085, CmdContinue = 0x9963, CmdReboot = 0xCBE1, CmdVersion = 0xB5A4,
            CmdOtp = 0x4826, CmdAssignIp = 0x1734, CmdDummy = 0xE7C2, CmdAppHeader = 0x36B5, CmdCrc = 0xD061,
            CmdChangeKey3 = 0xF86B, CmdAesHeader = 0xAF52, CmdSurvey = 0xB5A5, CmdChangeKey4 = 0x6C93,
            CmdErase = 0xDFEB, CmdWrite = 0xDFCC, CmdKeychangeStart = 0x7392, CmdKeychangeChallenge = 0xE4D1,
            CmdKeychangeFailed = 0xC647, CmdKeychangeDone = 0x6F28;

        public readonly object Lock = new object();
        public bool InBootloader;
        public uint ProductCode = 0x00000A0A, HardwareVersion = 0x00000002, BootloaderVersion = 0x00010005;
        public string Build = "BL 2026-12-01";
        public readonly byte[] Otp = Enumerable.Repeat((byte)0xFF, 256).ToArray();
        public readonly SortedDictionary<int, byte[]> Flash = new SortedDictionary<int, byte[]>();
        public byte[] NanoJ;
        public bool NanoJRunning;
        public string AssignedIp;
        /// <summary>The master key the device trusts (index into MasterKey), the two keys it holds,
        /// and the challenge a keychange must answer (INFO.BIN 504-511 on USB).</summary>
        public int MasterKeyIndex;
        public byte[] Key1, Key2;
        public readonly byte[] Challenge = new byte[8];
        static readonly Random random = new Random();
        /// <summary>Every frame command received in bootloader mode, in order, with its number field.</summary>
        public readonly List<string> Received = new List<string>();
        public readonly Dictionary<uint, OdEntry> Od = new Dictionary<uint, OdEntry>();
        /// <summary>Set by 0x1F51:1 = 0x80 (stop); a following 0x2800:1 = "boot" enters the bootloader.</summary>
        bool stopRequested;
        readonly string stateDir;
        public string StateDir { get { return stateDir; } }
        public TextWriter Out = Console.Out;

        /// <summary>Raised after each change of mode, with true for the bootloader.</summary>
        public event Action<bool> ModeChanged;

        public Device(string stateDir, bool inBootloader)
        {
            this.stateDir = stateDir;
            InBootloader = inBootloader;
            Od[Key(0x1000, 0)] = new OdEntry(4, 0x00020192) { Writable = false };
            Od[Key(0x1008, 0)] = new OdEntry("Controller stand-in");
            Od[Key(0x1009, 0)] = new OdEntry("Rev 2");
            Od[Key(0x100A, 0)] = new OdEntry("FIR-v2650");
            Od[Key(0x4040, 0)] = new OdEntry("SN0000001");
            Od[Key(0x1F51, 1)] = new OdEntry(1, 0);
            Od[Key(0x1F51, 2)] = new OdEntry(1, 0);
            Od[Key(0x1F57, 2)] = new OdEntry(4, 0) { Writable = false };
            Od[Key(0x2300, 0)] = new OdEntry(4, 0);
            Od[Key(0x2800, 1)] = new OdEntry(4, 0);
            Od[Key(0x6040, 0)] = new OdEntry(2, 0);
            Od[Key(0x6041, 0)] = new OdEntry(2, 0x0250) { Writable = false };
            Od[Key(0x6060, 0)] = new OdEntry(1, 0);
            if (stateDir != null) Directory.CreateDirectory(stateDir);
            random.NextBytes(Challenge);
        }

        public static uint Key(ushort index, byte sub) { return (uint)index << 8 | sub; }

        public void Log(string text)
        {
            if (Out != null) lock (Out) Out.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + text);
        }

        void Save(string name, byte[] data)
        {
            if (stateDir != null) File.WriteAllBytes(Path.Combine(stateDir, name), data);
        }

        public void SetMode(bool bootloader)
        {
            InBootloader = bootloader;
            stopRequested = false;
            Log(bootloader ? "mode: bootloader" : "mode: firmware");
            var handler = ModeChanged;
            if (handler != null) handler(bootloader);
        }

        #region object dictionary
        /// <summary>Reads an entry; null when it does not exist. 0x1000 reads "boot" in the bootloader.</summary>
        public OdEntry OdRead(ushort index, byte sub)
        {
            lock (Lock)
            {
                if (InBootloader && index == 0x1000) return new OdEntry(4, BootMagic);
                OdEntry entry;
                return Od.TryGetValue(Key(index, sub), out entry) ? entry : null;
            }
        }

        /// <summary>Writes a number; returns an error text, or null on success.</summary>
        public string OdWrite(ushort index, byte sub, uint value)
        {
            bool enterBootloader = false;
            lock (Lock)
            {
                OdEntry entry = OdRead(index, sub);
                if (entry == null) return "object does not exist";
                if (!entry.Writable || entry.IsString) return "object is read only";
                entry.Value = value;
                Log(string.Format("OD write {0:X4}:{1:X2} = 0x{2:X}", index, sub, value));
                if (index == 0x1F51 && sub == 1 && value == 0x80) stopRequested = true;
                else if (index == 0x2800 && sub == 1 && value == BootMagic && stopRequested) enterBootloader = true;
                else if (index == 0x2300 && sub == 0)
                {
                    NanoJRunning = (value & 1) != 0;
                    Log(NanoJRunning ? "NanoJ program started" : "NanoJ program stopped");
                }
                SaveOd();
            }
            if (enterBootloader) SetMode(true);
            return null;
        }

        void SaveOd()
        {
            var sb = new StringBuilder();
            foreach (var pair in Od.OrderBy(p => p.Key))
                sb.AppendFormat("{0:X4}:{1:X2}={2}\n", pair.Key >> 8, pair.Key & 0xFF, pair.Value.IsString ? pair.Value.Text : "0x" + pair.Value.Value.ToString("X"));
            if (stateDir != null) File.WriteAllText(Path.Combine(stateDir, "od.txt"), sb.ToString());
        }
        #endregion

        #region bootloader frames
        public static byte[] Frame(ushort version, ushort command, byte[] payload)
        {
            var frame = new List<byte> { 0, 8, (byte)(version >> 8), (byte)version, (byte)(command >> 8), (byte)command,
                (byte)(payload.Length >> 8), (byte)payload.Length };
            frame.AddRange(payload);
            return frame.ToArray();
        }

        static byte[] Status(string status) { return Encoding.ASCII.GetBytes(status); }

        /// <summary>
        /// Takes one internal frame (8- or 32-byte header) and returns the answer frame, or null when
        /// the device does not answer: in firmware mode, or when the frame is too short.
        /// </summary>
        public byte[] HandleFrame(byte[] frame)
        {
            bool toFirmware = false, restart = false;
            byte[] answer;
            lock (Lock)
            {
                if (!InBootloader || frame.Length < 8) return null;
                int headerSize = frame[0] << 8 | frame[1];
                ushort version = (ushort)(frame[2] << 8 | frame[3]);
                ushort command = (ushort)(frame[4] << 8 | frame[5]);
                ushort request = command;
                int number = frame[6] << 8 | frame[7];
                if (headerSize != 8 && headerSize != 32 || frame.Length < headerSize) return Frame(version, command, Status("HEAD"));
                byte[] payload = frame.Skip(headerSize).ToArray();
                Received.Add(string.Format("{0:X4} {1}", request, number));
                if (command != CmdWrite && command != CmdErase) Log(string.Format("frame 0x{0:X4}, {1} bytes", command, payload.Length));
                string status = "OKAY";
                byte[] reply = null;
                switch (command)
                {
                    case CmdMagic:
                        break;
                    case CmdContinue:
                        Log("continue: starting the firmware");
                        toFirmware = true;
                        break;
                    case CmdReboot:
                        Log("reboot: restarting into the bootloader");
                        restart = true;
                        break;
                    case CmdVersion:
                        var v = new List<byte>();
                        foreach (uint n in new[] { ProductCode, HardwareVersion, BootloaderVersion })
                            v.AddRange(new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n });
                        v.AddRange(Encoding.ASCII.GetBytes(Build));
                        v.Add(0);
                        reply = v.ToArray();
                        break;
                    case CmdOtp:
                        status = WriteOtp(payload);
                        break;
                    case CmdAssignIp:
                        if (payload.Length < 13 || payload[0] != 1) { status = "FAIL"; break; }
                        AssignedIp = string.Format("ip {0} netmask {1} gateway {2}", string.Join(".", payload.Skip(1).Take(4)),
                            string.Join(".", payload.Skip(5).Take(4)), string.Join(".", payload.Skip(9).Take(4)));
                        Log("assigned " + AssignedIp);
                        Save("ip.txt", Encoding.ASCII.GetBytes(AssignedIp + "\n"));
                        break;
                    case CmdErase:
                        // The number field is the first of 64 blocks of 1024 bytes.
                        for (int b = number; b < number + 64; b++) Flash.Remove(b);
                        Log("erase blocks " + number + "-" + (number + 63));
                        break;
                    case CmdWrite:
                        if (payload.Length != 1024) { status = "SIZE"; break; }
                        Flash[number] = payload;
                        Log("write block " + number);
                        SaveFlash();
                        break;
                    case CmdSurvey:
                        // The survey chunk names the product code the firmware is built for (u32 BE).
                        uint code = payload.Length >= 4 ? (uint)(payload[0] << 24 | payload[1] << 16 | payload[2] << 8 | payload[3]) : 0;
                        status = code == ProductCode ? "OKAY" : "DIFF";
                        Log("firmware for product 0x" + code.ToString("X8") + (status == "OKAY" ? ": matches" : ": does not match"));
                        break;
                    case CmdCrc:
                        // The CRC chunk holds the CRC-32 of all blocks written, in block order (u32 BE).
                        uint expected = payload.Length >= 4 ? (uint)(payload[0] << 24 | payload[1] << 16 | payload[2] << 8 | payload[3]) : 0;
                        status = expected == Crc32(Flash.Values.SelectMany(b => b)) ? "OKAY" : "CRCE";
                        Log("CRC check: " + status);
                        break;
                    case CmdKeychangeStart:
                        random.NextBytes(Challenge);
                        command = CmdKeychangeChallenge;
                        reply = Status("OKAY").Concat(Challenge).ToArray();
                        break;
                    case CmdChangeKey3:
                        // A keychange answer starts with "OKAY"; a .fw key chunk is taken as it is.
                        if (payload.Length < 6 || Encoding.ASCII.GetString(payload, 0, 4) != "OKAY") break;
                        bool done = Keychange(payload.Skip(4).ToArray());
                        command = done ? CmdKeychangeDone : CmdKeychangeFailed;
                        status = done ? "OKAY" : "FAIL";
                        break;
                    case CmdAppHeader:
                    case CmdAesHeader:
                    case CmdChangeKey4:
                        break;
                    default:
                        Log(string.Format("unknown command 0x{0:X4}", command));
                        status = "UNKN";
                        break;
                }
                answer = Frame(version, command, reply ?? Status(status));
            }
            if (toFirmware || restart) SetMode(!toFirmware);
            return answer;
        }

        #region keychange
        /// <summary>Master key number i, as the keychanger dongle and the device both hold it.</summary>
        public static byte[] MasterKey(int i)
        {
            using (var sha = SHA256.Create()) return sha.ComputeHash(Encoding.ASCII.GetBytes("master key " + i)).Take(16).ToArray();
        }

        /// <summary>The key sealed (or unsealed) for a challenge: XOR with a SHA-256 stream of master and challenge.</summary>
        public static byte[] Seal(byte[] master, byte[] challenge, byte[] key)
        {
            var stream = new List<byte>();
            using (var sha = SHA256.Create())
                for (int block = 0; stream.Count < key.Length; block++)
                    stream.AddRange(sha.ComputeHash(master.Concat(challenge).Concat(new[] { (byte)block }).ToArray()));
            return key.Select((b, i) => (byte)(b ^ stream[i])).ToArray();
        }

        /// <summary>Proves the sealed key was made with the master key for this challenge.</summary>
        public static byte[] Mac(byte[] master, byte[] challenge, byte[] body)
        {
            using (var hmac = new HMACSHA256(master)) return hmac.ComputeHash(body.Concat(challenge).ToArray()).Take(8).ToArray();
        }

        /// <summary>
        /// Carries out a keychange answer: sub-command (BE16), sealed key, MAC. Sub-commands 0/3
        /// change the first key, 1/4 the second, 2 both (the key's halves). Returns false when the
        /// MAC does not fit the device's master key and current challenge.
        /// </summary>
        public bool Keychange(byte[] answer)
        {
            int sub = answer[0] << 8 | answer[1];
            byte[] sealedKey = answer.Skip(2).Take(answer.Length - 10).ToArray();
            byte[] master = MasterKey(MasterKeyIndex);
            if (answer.Length < 11 || !Mac(master, Challenge, answer.Take(answer.Length - 8).ToArray()).SequenceEqual(answer.Skip(answer.Length - 8)))
            {
                Log("keychange refused: the answer does not fit master key " + MasterKeyIndex + " and the challenge");
                return false;
            }
            byte[] key = Seal(master, Challenge, sealedKey);
            if (sub == 0 || sub == 3) Key1 = key;
            else if (sub == 1 || sub == 4) Key2 = key;
            else { Key1 = key.Take(key.Length / 2).ToArray(); Key2 = key.Skip(key.Length / 2).ToArray(); }
            random.NextBytes(Challenge);
            Log("keychange " + sub + ": key 1 " + Hex(Key1) + ", key 2 " + Hex(Key2));
            Save("keys.txt", Encoding.ASCII.GetBytes("key1 " + Hex(Key1) + "\nkey2 " + Hex(Key2) + "\n"));
            return true;
        }

        static string Hex(byte[] b) { return b == null ? "-" : BitConverter.ToString(b).Replace("-", ""); }
        #endregion

        /// <summary>OTP bytes are programmed once: a byte that is no longer 0xFF cannot be written again.</summary>
        string WriteOtp(byte[] payload)
        {
            if (payload.Length < 4) return "FAIL";
            int offset = payload[0] << 8 | payload[1], length = payload[2] << 8 | payload[3];
            if (payload.Length < 4 + length || offset + length > Otp.Length) return "FAIL";
            for (int i = 0; i < length; i++)
                if (Otp[offset + i] != 0xFF) { Log("OTP 0x" + offset.ToString("X2") + " already programmed"); return "USED"; }
            Array.Copy(payload, 4, Otp, offset, length);
            Log(string.Format("OTP 0x{0:X2}: {1}", offset, BitConverter.ToString(payload, 4, length).Replace("-", " ")));
            Save("otp.bin", Otp);
            return "OKAY";
        }

        void SaveFlash()
        {
            Save("flash.bin", Flash.Values.SelectMany(b => b).ToArray());
        }

        public static uint Crc32(IEnumerable<byte> data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
        #endregion
    }
}
