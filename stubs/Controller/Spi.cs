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

        void Serve()
        {
            pty.ReadNtFrames(frame => { if (DateTime.Now >= SilentUntil) Answer(frame); });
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
                pty.WriteNt(new byte[] { 0, 8, frame[2], frame[3], 0xE7, 0xC2, 0, 4 }.Concat(Encoding.ASCII.GetBytes("BUSY")).ToArray());
                return;
            }
            pty.WriteNt(pending);
            pending = null;
        }

        public void Dispose() { pty.Dispose(); }
    }
}
