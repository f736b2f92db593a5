// Part of the controller stand-in (see Device.cs): the keychanger dongle, a device of its own on
// a second pseudo-terminal. Frames are 'N' 'T' lenHi lenLo + an internal frame, no dummy exchange.
// It holds master keys 0-9 (Device.MasterKey) and answers:
//   0xC8BA select master key (index BE16) -> OKAY, or FAIL for an index outside 0-9;
//   0x55A7 encrypt (key 16 bytes, data) -> a 32-byte header with the salt at 16-31 and the data
//          sealed with key and salt;
//   0x6329 keychange (sub-command BE16, key[, challenge]) -> 0x7392 "OKAY" + sub-command, which the
//          program passes to the device; the device's 0xE4D1 "OKAY" + challenge comes back and is
//          answered with 0xF86B "OKAY" + sub-command + the key sealed for that challenge + MAC.
//          Sub-commands 3 and 4 (USB) carry the challenge themselves and get the 0xF86B answer at
//          once, framed as a USB command (20-byte header) for FIRMWARE.BIN.
//          A key of the wrong length (16 bytes, 32 for sub-command 2) is answered plain "FAIL".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Controller
{
    public class KeychangerLink : IDisposable
    {
        public const ushort CmdSelect = 0xC8BA, CmdEncrypt = 0x55A7, CmdKeychange = 0x6329;
        readonly Pty pty;
        readonly Action<string> log;
        public int MasterKeyIndex;
        int pendingSub = -1;
        byte[] pendingKey;
        /// <summary>Test knobs: answer every frame with this command; send a wrong NT length; answer nothing; answer late.</summary>
        public ushort? ForceCommand;
        public bool WrongLength, Silent;
        public int DelayMs;
        public string PortName { get { return pty.PortName; } }

        public KeychangerLink(string link, Action<string> log)
        {
            this.log = log;
            pty = new Pty(link);
            new Thread(Serve) { IsBackground = true }.Start();
            log("keychanger dongle: " + pty.PortName + " (" + pty.SlavePath + ")");
        }

        void Serve()
        {
            pty.ReadNtFrames(frame =>
            {
                byte[] answer = Silent ? null : Answer(frame);
                Thread.Sleep(DelayMs);
                if (answer != null) pty.WriteNt(answer, WrongLength ? 1 : 0);
            });
        }

        static byte[] Ok(params byte[][] parts) { return Encoding.ASCII.GetBytes("OKAY").Concat(parts.SelectMany(p => p)).ToArray(); }
        static byte[] Be16(int v) { return new[] { (byte)(v >> 8), (byte)v }; }

        byte[] Answer(byte[] frame)
        {
            if (frame.Length < 8) return null;
            ushort version = (ushort)(frame[2] << 8 | frame[3]);
            ushort command = (ushort)(frame[4] << 8 | frame[5]);
            byte[] payload = frame.Skip(frame[0] << 8 | frame[1]).ToArray();
            if (ForceCommand.HasValue) return Device.Frame(version, ForceCommand.Value, Ok());
            byte[] master = Device.MasterKey(MasterKeyIndex);
            switch (command)
            {
                case CmdSelect:
                    int index = payload.Length >= 2 ? payload[0] << 8 | payload[1] : -1;
                    if (index < 0 || index > 9) return Device.Frame(version, command, Encoding.ASCII.GetBytes("FAIL"));
                    MasterKeyIndex = index;
                    log("keychanger: master key " + index + " selected");
                    return Device.Frame(version, command, Ok());
                case CmdEncrypt:
                {
                    byte[] key = payload.Take(16).ToArray();
                    var salt = new byte[16];
                    new Random().NextBytes(salt);
                    byte[] sealedData = Device.Seal(key, salt, payload.Skip(16).ToArray());
                    var header = new byte[32];
                    header[1] = 32; header[2] = (byte)(version >> 8); header[3] = (byte)version;
                    header[4] = (byte)(command >> 8); header[5] = (byte)command;
                    header[6] = (byte)(sealedData.Length >> 8); header[7] = (byte)sealedData.Length;
                    salt.CopyTo(header, 16);
                    log("keychanger: encrypted " + sealedData.Length + " bytes");
                    return header.Concat(sealedData).ToArray();
                }
                case CmdKeychange:
                {
                    int sub = payload.Length >= 2 ? payload[0] << 8 | payload[1] : -1;
                    bool usb = sub == 3 || sub == 4;
                    byte[] key = payload.Skip(2).Take(payload.Length - 2 - (usb ? 8 : 0)).ToArray();
                    if (sub < 0 || sub > 4 || key.Length != (sub == 2 ? 32 : 16))
                    {
                        log("keychanger: refused sub-command " + sub + " with a key of " + key.Length + " bytes");
                        byte[] fail = Encoding.ASCII.GetBytes("FAIL");
                        return usb ? UsbFrame(version, fail) : Device.Frame(version, Device.CmdKeychangeStart, fail);
                    }
                    log("keychanger: keychange " + sub + " with master key " + MasterKeyIndex);
                    if (!usb)
                    {
                        pendingSub = sub;
                        pendingKey = key;
                        return Device.Frame(version, Device.CmdKeychangeStart, Ok(Be16(sub)));
                    }
                    return UsbFrame(version, Sealed(master, payload.Skip(payload.Length - 8).ToArray(), sub, key));
                }
                case Device.CmdKeychangeChallenge:
                    if (pendingKey == null || payload.Length < 12) return Device.Frame(version, command, Encoding.ASCII.GetBytes("FAIL"));
                    byte[] final = Sealed(master, payload.Skip(4).Take(8).ToArray(), pendingSub, pendingKey);
                    pendingKey = null;
                    return Device.Frame(version, Device.CmdChangeKey3, final);
                default:
                    log(string.Format("keychanger: unknown command 0x{0:X4}", command));
                    return Device.Frame(version, command, Encoding.ASCII.GetBytes("FAIL"));
            }
        }

        /// <summary>A 0xF86B USB command for FIRMWARE.BIN: 20-byte header, fields little-endian, CRC of the payload.</summary>
        static byte[] UsbFrame(ushort version, byte[] payload)
        {
            var header = new byte[20];
            header[0] = 0x14; header[2] = (byte)version; header[3] = (byte)(version >> 8);
            header[4] = Device.CmdChangeKey3 & 0xFF; header[5] = Device.CmdChangeKey3 >> 8;
            header[6] = (byte)payload.Length; header[7] = (byte)(payload.Length >> 8);
            BitConverter.GetBytes(UsbLink.Crc(payload, 0, payload.Length)).CopyTo(header, 12);
            return header.Concat(payload).ToArray();
        }

        /// <summary>"OKAY" + sub-command + the key sealed for the challenge + the MAC over both.</summary>
        static byte[] Sealed(byte[] master, byte[] challenge, int sub, byte[] key)
        {
            byte[] body = Be16(sub).Concat(Device.Seal(master, challenge, key)).ToArray();
            return Ok(body, Device.Mac(master, challenge, body));
        }

        public void Dispose() { pty.Dispose(); }
    }
}
