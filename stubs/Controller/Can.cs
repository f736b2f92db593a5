// Part of the controller stand-in (see Device.cs): a CANopen node on the CAN bus that the IXXAT
// stand-in (stubs/Ixxat) carries over UDP on loopback, one frame a datagram: bitrate in kbit/s
// (u16 BE), identifier (u32 BE), length, data. Frames sent at another bitrate are not seen. It
// answers SDO requests on 0x600 + node id with expedited and segmented transfers, runs the
// bootloader exchange over 0x1F50:1/0x1F51:1 and NanoJ over 0x1F50:2/0x1F51:2/0x1F57:2, and sends
// its boot-up frame 0x700 + node id whenever it (re)starts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Controller
{
    public class CanLink : IDisposable
    {
        const uint AbortToggle = 0x05030000, AbortCommand = 0x05040001, AbortReadOnly = 0x06010002,
            AbortNotExisting = 0x06020000, AbortLength = 0x06070010, AbortState = 0x08000022;

        readonly Device device;
        readonly UdpClient udp;
        /// <summary>The adapters on the bus (the latest few), each of which sees every frame sent.</summary>
        readonly List<IPEndPoint> adapters = new List<IPEndPoint>();
        public readonly byte NodeId;
        public readonly ushort Bitrate;
        public DateTime SilentUntil = DateTime.MinValue;
        /// <summary>Another node whose copy of every answer is sent first (a busy bus).</summary>
        public byte? OtherNode;

        // The transfer in progress: object, data, toggle.
        ushort index;
        byte sub;
        List<byte> transfer;
        int expectedToggle;
        byte[] blCommand = new byte[0], blAnswer = new byte[0], nanoJBlock = new byte[0];
        List<byte> nanoJUpload;

        public CanLink(Device device, byte nodeId, ushort bitrate, int port = 4720)
        {
            this.device = device;
            NodeId = nodeId;
            Bitrate = bitrate;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            device.ModeChanged += bootloader => SendBootup();
            new Thread(Serve) { IsBackground = true }.Start();
            device.Log("CAN: node " + nodeId + " at " + bitrate + " kbit/s, IXXAT stand-in port " + port);
        }

        void Serve()
        {
            while (true)
            {
                byte[] d;
                try
                {
                    IPEndPoint from = null;
                    d = udp.Receive(ref from);
                    lock (adapters)
                    {
                        if (!adapters.Contains(from)) adapters.Add(from);
                        if (adapters.Count > 8) adapters.RemoveAt(0);
                    }
                }
                catch (Exception) { return; }
                if (d.Length < 7 || (d[0] << 8 | d[1]) != Bitrate || DateTime.Now < SilentUntil) continue;
                uint id = (uint)(d[2] << 24 | d[3] << 16 | d[4] << 8 | d[5]);
                if (id != 0x600u + NodeId || d[6] != 8 || d.Length < 15) continue;
                byte[] answer = Sdo(d.Skip(7).Take(8).ToArray());
                if (OtherNode.HasValue) Send(0x580u + OtherNode.Value, answer);
                Send(0x580u + NodeId, answer);
            }
        }

        public void Send(uint id, byte[] data)
        {
            var frame = new List<byte> { (byte)(Bitrate >> 8), (byte)Bitrate, (byte)(id >> 24), (byte)(id >> 16), (byte)(id >> 8), (byte)id, (byte)data.Length };
            frame.AddRange(data);
            lock (adapters) foreach (IPEndPoint adapter in adapters) udp.Send(frame.ToArray(), frame.Count, adapter);
        }

        /// <summary>The boot-up frame the node sends when it starts.</summary>
        public void SendBootup() { Send(0x700u + NodeId, new byte[] { 0 }); }

        static byte[] Reply(byte command, ushort index, byte sub, uint value)
        {
            return new[] { command, (byte)index, (byte)(index >> 8), sub, (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
        }

        byte[] Abort(ushort index, byte sub, uint code)
        {
            device.Log(string.Format("CAN: abort {0:X4}:{1:X2} 0x{2:X8}", index, sub, code));
            transfer = null;
            return Reply(0x80, index, sub, code);
        }

        /// <summary>The bytes an object reads as; null when it does not exist.</summary>
        byte[] ReadObject(ushort index, byte sub)
        {
            if (index == 0x1F50 && sub == 1) return blAnswer;
            OdEntry entry = device.OdRead(index, sub);
            return entry == null ? null : entry.Bytes;
        }

        /// <summary>Stores what a download brought; returns an abort code, or 0.</summary>
        uint WriteObject(ushort index, byte sub, byte[] data)
        {
            if (index == 0x1F50 && sub == 1) { blCommand = data; return 0; }
            if (index == 0x1F50 && sub == 2) { nanoJBlock = data; return 0; }
            OdEntry entry = device.OdRead(index, sub);
            if (entry == null) return AbortNotExisting;
            if (entry.IsString || !entry.Writable) return AbortReadOnly;
            if (data.Length != entry.Length) return AbortLength;
            uint value = 0;
            for (int i = data.Length - 1; i >= 0; i--) value = value << 8 | data[i];
            if (index == 0x1F51 && sub == 1 && value == 5)
            {
                // Runs the bootloader command held in 0x1F50:1; its answer is read back there.
                byte[] answer = device.HandleFrame(blCommand);
                if (answer == null) return AbortState;
                blAnswer = answer;
                return 0;
            }
            if (index == 0x1F51 && sub == 2)
            {
                switch (value)
                {
                    case 0x10: device.NanoJ = null; device.Log("NanoJ program erased"); break;
                    case 0x11: nanoJUpload = new List<byte>(); break;
                    case 0x12:
                        if (nanoJUpload == null) return AbortState;
                        nanoJUpload.AddRange(nanoJBlock);
                        device.NanoJ = nanoJUpload.ToArray();
                        device.Log("NanoJ program: " + device.NanoJ.Length + " bytes");
                        value = 0; // the block is programmed at once
                        break;
                }
            }
            string error = device.OdWrite(index, sub, value);
            return error == null ? 0 : AbortReadOnly;
        }

        byte[] Sdo(byte[] r)
        {
            int ccs = r[0] >> 5;
            ushort idx = (ushort)(r[1] | r[2] << 8);
            byte sb = r[3];
            switch (ccs)
            {
                case 1: // initiate download
                    if ((r[0] & 2) != 0)
                    {
                        int length = (r[0] & 1) != 0 ? 4 - (r[0] >> 2 & 3) : 4;
                        uint code = WriteObject(idx, sb, r.Skip(4).Take(length).ToArray());
                        return code != 0 ? Abort(idx, sb, code) : Reply(0x60, idx, sb, 0);
                    }
                    index = idx; sub = sb; transfer = new List<byte>(); expectedToggle = 0;
                    return Reply(0x60, idx, sb, 0);
                case 0: // download segment
                {
                    if (transfer == null) return Abort(index, sub, AbortCommand);
                    int toggle = r[0] >> 4 & 1;
                    if (toggle != expectedToggle) return Abort(index, sub, AbortToggle);
                    expectedToggle ^= 1;
                    transfer.AddRange(r.Skip(1).Take(7 - (r[0] >> 1 & 7)));
                    if ((r[0] & 1) != 0)
                    {
                        uint code = WriteObject(index, sub, transfer.ToArray());
                        if (code != 0) return Abort(index, sub, code);
                        transfer = null;
                    }
                    return new byte[] { (byte)(0x20 | toggle << 4), 0, 0, 0, 0, 0, 0, 0 };
                }
                case 2: // initiate upload
                {
                    byte[] data = ReadObject(idx, sb);
                    if (data == null) return Abort(idx, sb, AbortNotExisting);
                    if (data.Length <= 4)
                        return Reply((byte)(0x43 | (4 - data.Length) << 2), idx, sb, (uint)data.Select((b, i) => (uint)b << 8 * i).Sum(v => (long)v));
                    index = idx; sub = sb; transfer = new List<byte>(data); expectedToggle = 0;
                    return Reply(0x41, idx, sb, (uint)data.Length);
                }
                case 3: // upload segment
                {
                    if (transfer == null) return Abort(index, sub, AbortCommand);
                    int toggle = r[0] >> 4 & 1;
                    if (toggle != expectedToggle) return Abort(index, sub, AbortToggle);
                    expectedToggle ^= 1;
                    byte[] part = transfer.Take(7).ToArray();
                    transfer.RemoveRange(0, part.Length);
                    bool last = transfer.Count == 0;
                    if (last) transfer = null;
                    var segment = new byte[8];
                    segment[0] = (byte)(toggle << 4 | (7 - part.Length) << 1 | (last ? 1 : 0));
                    Array.Copy(part, 0, segment, 1, part.Length);
                    return segment;
                }
                default:
                    return Abort(idx, sb, AbortCommand);
            }
        }

        public void Dispose() { udp.Close(); }
    }
}
