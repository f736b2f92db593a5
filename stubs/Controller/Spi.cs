// Part of the controller stand-in (see Device.cs): the COM-to-SPI adapter on a pseudo-terminal.
// Frames both ways are 'N' 'T' lenHi lenLo + an internal frame. A command frame is acknowledged
// with one byte; its answer is fetched with the dummy command (0xE7C2) or an empty frame. An erase takes time on
// the device, so its first dummy is answered BUSY.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Controller
{
    public class SpiLink : IDisposable
    {
        readonly Device device;
        readonly Pty pty;
        byte[] pending;
        int busyLeft;
        /// <summary>BUSY answers given to the dummy before each erase answer.</summary>
        public int BusyBeforeErase = 1;
        public DateTime SilentUntil = DateTime.MinValue;
        public string PortName { get { return pty.PortName; } }

        public SpiLink(Device device, string link)
        {
            this.device = device;
            pty = new Pty(link);
            new Thread(Serve) { IsBackground = true }.Start();
            device.Log("SPI adapter: " + pty.PortName + " (" + pty.SlavePath + ")");
        }

        static byte[] Nt(byte[] frame)
        {
            return new byte[] { (byte)'N', (byte)'T', (byte)(frame.Length >> 8), (byte)frame.Length }.Concat(frame).ToArray();
        }

        void Serve()
        {
            var input = new List<byte>();
            var buffer = new byte[4096];
            int n;
            while ((n = pty.Read(buffer)) > 0)
            {
                input.AddRange(buffer.Take(n));
                while (true)
                {
                    while (input.Count >= 2 && !(input[0] == 'N' && input[1] == 'T')) input.RemoveAt(0);
                    if (input.Count < 4) break;
                    int length = input[2] << 8 | input[3];
                    if (input.Count < 4 + length) break;
                    byte[] frame = input.Skip(4).Take(length).ToArray();
                    input.RemoveRange(0, 4 + length);
                    if (DateTime.Now >= SilentUntil) Answer(frame);
                }
            }
        }

        void Answer(byte[] frame)
        {
            // An empty frame (the dummy sent while the internal layer is skipped) fetches the answer too.
            bool dummy = frame.Length == 0 || frame.Length >= 6 && (frame[4] << 8 | frame[5]) == Device.CmdDummy;
            if (!dummy)
            {
                pending = device.HandleFrame(frame);
                if (pending == null) return; // firmware mode: the bootloader does not answer
                busyLeft = frame.Length >= 6 && (frame[4] << 8 | frame[5]) == Device.CmdErase ? BusyBeforeErase : 0;
                pty.Write(new byte[] { 0 });
                return;
            }
            if (pending == null) return;
            if (busyLeft > 0)
            {
                busyLeft--;
                pty.Write(Nt(new byte[] { 0, 8, frame[2], frame[3], 0xE7, 0xC2, 0, 4 }.Concat(Encoding.ASCII.GetBytes("BUSY")).ToArray()));
                return;
            }
            pty.Write(Nt(pending));
            pending = null;
        }

        public void Dispose() { pty.Dispose(); }
    }
}
