// Stand-in for the IXXAT VCI V3 .NET driver (namespaces Ixxat.Vci3, .Bal, .Bal.Can, .ValueTables),
// which is not to be had here. It holds only the members HardwareCanIxxat calls. It lists one
// adapter and carries CAN frames over UDP on loopback to the controller stand-in (stubs/Controller),
// one frame a datagram: bitrate in kbit/s (u16 BE), identifier (u32 BE), length, data bytes.
// IXXAT_STUB_PORT names the controller's port (default 4720); IXXAT_STUB_SERIAL the adapter serial;
// IXXAT_STUB_ADAPTERS the number of adapters plugged in (default 1, each with its own serial);
// IXXAT_STUB_GUID, when set, makes the adapters report their id as a Guid holding the serial text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ixxat.Vci3.Bal;
using Ixxat.Vci3.Bal.Can;
using Ixxat.Vci3.ValueTables;

namespace Ixxat.Vci3
{
    public static class VciServer
    {
        public static IVciDeviceManager GetDeviceManager() { return new IVciDeviceManager(); }
    }

    public class IVciDeviceManager : IDisposable
    {
        public IVciDeviceList GetDeviceList() { return new IVciDeviceList(); }
        public void Dispose() { }
    }

    public class IVciDeviceList : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            string count = Environment.GetEnvironmentVariable("IXXAT_STUB_ADAPTERS");
            var devices = new List<IVciDevice>();
            for (int i = 0; i < (count == null ? 1 : int.Parse(count)); i++) devices.Add(new IVciDevice(i));
            return devices.GetEnumerator();
        }
    }

    public class IVciDevice : IDisposable
    {
        readonly int number;
        internal IVciDevice(int number) { this.number = number; }

        /// <summary>The serial as the USB-to-CAN adapters report it: text padded with NUL, or a Guid of its bytes.</summary>
        public object UniqueHardwareId
        {
            get
            {
                string serial = Environment.GetEnvironmentVariable("IXXAT_STUB_SERIAL") ?? "HW000001";
                serial = number == 0 ? serial : serial + "-" + number;
                if (Environment.GetEnvironmentVariable("IXXAT_STUB_GUID") != null)
                    return new Guid(System.Text.Encoding.ASCII.GetBytes(serial.PadRight(16, '\0')));
                return serial + "\0";
            }
        }
        public string Description { get { return "USB-to-CAN stand-in (loopback)"; } }
        public IBalObject OpenBusAccessLayer() { return new IBalObject(); }
        public void Dispose() { }
    }
}

namespace Ixxat.Vci3.ValueTables
{
    /// <summary>The rates HardwareCanIxxat sets, each holding its value in kbit/s.</summary>
    public enum CanBitrate
    {
        Cia10KBit = 10, Cia20KBit = 20, Cia50KBit = 50, Cia125KBit = 125, Cia250KBit = 250,
        Cia500KBit = 500, Cia800KBit = 800, Cia1000KBit = 1000
    }
}

namespace Ixxat.Vci3.Bal
{
    public class IBalObject : IDisposable
    {
        public object OpenSocket(byte portNo, Type socketType)
        {
            if (socketType == typeof(ICanChannel)) return new ICanChannel(portNo);
            if (socketType == typeof(ICanControl)) return new ICanControl(portNo);
            throw new NotSupportedException(socketType.Name);
        }
        public void Dispose() { }
    }
}

namespace Ixxat.Vci3.Bal.Can
{
    [Flags]
    public enum CanOperatingModes { Standard = 1, Extended = 2, ErrFrame = 4 }

    public enum CanFilter { Std = 1 }

    public enum CanMsgFrameType { Data = 0 }

    public class CanMessage
    {
        byte[] mData = new byte[8];
        public uint Identifier { get; set; }
        public uint TimeStamp { get; set; }
        public CanMsgFrameType FrameType { get; set; }
        public byte DataLength { get; set; }
        public byte get_Data(int index) { return mData[index]; }
        public void set_Data(int index, byte value) { mData[index] = value; }
    }

    /// <summary>
    /// The bus line of one port: the UDP socket to the controller stand-in and the frames received.
    /// The channel and the control of a port share it, as they share the bus.
    /// </summary>
    internal class CanLine
    {
        static readonly Dictionary<byte, CanLine> sLines = new Dictionary<byte, CanLine>();
        internal UdpClient Socket;
        internal IPEndPoint Peer;
        internal ushort Bitrate;
        internal bool Started;
        internal int Controls;
        /// <summary>Every activated channel of the line receives every frame.</summary>
        internal readonly List<ICanMessageReader> Readers = new List<ICanMessageReader>();

        internal static CanLine Get(byte port)
        {
            lock (sLines)
            {
                CanLine line;
                if (!sLines.TryGetValue(port, out line) || line.Socket == null)
                {
                    line = new CanLine();
                    string portText = Environment.GetEnvironmentVariable("IXXAT_STUB_PORT");
                    line.Peer = new IPEndPoint(IPAddress.Loopback, portText == null ? 4720 : int.Parse(portText));
                    line.Socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
                    var thread = new Thread(line.ReceiveLoop) { IsBackground = true };
                    thread.Start();
                    sLines[port] = line;
                }
                return line;
            }
        }

        void ReceiveLoop()
        {
            UdpClient socket = Socket;
            try
            {
                while (true)
                {
                    IPEndPoint from = null;
                    byte[] d = socket.Receive(ref from);
                    if (d.Length < 7 || !Started || (d[0] << 8 | d[1]) != Bitrate) continue;
                    var msg = new CanMessage();
                    msg.Identifier = (uint)(d[2] << 24 | d[3] << 16 | d[4] << 8 | d[5]);
                    msg.DataLength = (byte)Math.Min(d[6], d.Length - 7);
                    for (int i = 0; i < msg.DataLength; i++) msg.set_Data(i, d[7 + i]);
                    msg.TimeStamp = (uint)Environment.TickCount;
                    lock (Readers) foreach (ICanMessageReader reader in Readers) reader.Put(msg);
                }
            }
            catch (Exception) { } // socket closed
        }

        /// <summary>Puts the adapter on the bus: a datagram of the bitrate alone tells the other side it is there.</summary>
        internal void Start()
        {
            Started = true;
            Socket.Send(new[] { (byte)(Bitrate >> 8), (byte)Bitrate }, 2, Peer);
        }

        internal void Send(CanMessage msg)
        {
            if (!Started) throw new InvalidOperationException("CAN line not started");
            byte[] d = new byte[7 + msg.DataLength];
            d[0] = (byte)(Bitrate >> 8); d[1] = (byte)Bitrate;
            d[2] = (byte)(msg.Identifier >> 24); d[3] = (byte)(msg.Identifier >> 16);
            d[4] = (byte)(msg.Identifier >> 8); d[5] = (byte)msg.Identifier;
            d[6] = msg.DataLength;
            for (int i = 0; i < msg.DataLength; i++) d[7 + i] = msg.get_Data(i);
            Socket.Send(d, d.Length, Peer);
        }

        /// <summary>The line goes down when its last control is released.</summary>
        internal void Close()
        {
            lock (sLines)
            {
                if (--Controls > 0) return;
                if (Socket != null) Socket.Close();
                Socket = null;
                Started = false;
            }
        }
    }

    public class ICanChannel : IDisposable
    {
        readonly byte mPort;
        ICanMessageReader mReader;
        internal ICanChannel(byte port) { mPort = port; }
        public void Initialize(ushort receiveFifoSize, ushort transmitFifoSize, bool exclusive)
        {
            mReader = new ICanMessageReader(receiveFifoSize);
        }
        public ICanMessageReader GetMessageReader() { return mReader; }
        public ICanMessageWriter GetMessageWriter() { return new ICanMessageWriter(mPort); }
        public void Activate() { var line = CanLine.Get(mPort); lock (line.Readers) line.Readers.Add(mReader); }
        public void Dispose() { var line = CanLine.Get(mPort); lock (line.Readers) line.Readers.Remove(mReader); }
    }

    public class ICanControl : IDisposable
    {
        readonly byte mPort;
        internal ICanControl(byte port) { mPort = port; CanLine.Get(port).Controls++; }
        public void InitLine(CanOperatingModes mode, CanBitrate bitrate) { CanLine.Get(mPort).Bitrate = (ushort)bitrate; }
        public void SetAccFilter(CanFilter select, uint code, uint mask) { }
        public void StartLine() { CanLine.Get(mPort).Start(); }
        public void Dispose() { CanLine.Get(mPort).Close(); }
    }

    public class ICanMessageReader : IDisposable
    {
        readonly Queue<CanMessage> mFifo = new Queue<CanMessage>();
        readonly int mSize;
        AutoResetEvent mEvent;
        internal ICanMessageReader(int size) { mSize = size; }
        public ushort Threshold { get; set; }
        public void AssignEvent(AutoResetEvent e) { mEvent = e; }

        internal void Put(CanMessage msg)
        {
            lock (mFifo)
            {
                if (mFifo.Count >= mSize) return; // receive FIFO overrun: the frame is lost
                mFifo.Enqueue(msg);
            }
            if (mEvent != null) mEvent.Set();
        }

        /// <summary>Takes the oldest frame, if any. The event is signalled only when a frame arrives.</summary>
        public bool ReadMessage(out CanMessage msg)
        {
            lock (mFifo) msg = mFifo.Count > 0 ? mFifo.Dequeue() : null;
            return msg != null;
        }
        public void Dispose() { }
    }

    public class ICanMessageWriter : IDisposable
    {
        readonly byte mPort;
        internal ICanMessageWriter(byte port) { mPort = port; }
        public ushort Threshold { get; set; }
        public bool SendMessage(CanMessage msg) { CanLine.Get(mPort).Send(msg); return true; }
        public void Dispose() { }
    }
}
