// Part of the controller stand-in (see Device.cs): a pseudo-terminal standing for a serial port.
// The program opens the slave side (named by a link such as /dev/ttyUSB90, which
// SerialPort.GetPortNames lists); the stand-in reads and writes the master side.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Controller
{
    public sealed class Pty : IDisposable
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] static extern int symlink(string target, string link);
        [DllImport("libc", SetLastError = true)] static extern int unlink(string path);
        const int O_RDWR = 2, O_NOCTTY = 0x100;

        readonly int master, slave;
        readonly string link;
        public readonly string SlavePath;
        /// <summary>The name the program opens: the link, or the slave's own path.</summary>
        public string PortName { get { return link ?? SlavePath; } }

        public Pty(string link)
        {
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new InvalidOperationException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            SlavePath = Marshal.PtrToStringAnsi(ptsname(master));
            // The stand-in keeps the slave open in raw mode, so the line stays up between the
            // program's opens and nothing is echoed.
            slave = open(SlavePath, O_RDWR | O_NOCTTY);
            var termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            if (link != null)
            {
                unlink(link);
                if (symlink(SlavePath, link) != 0)
                    throw new InvalidOperationException("cannot link " + link + ": errno " + Marshal.GetLastWin32Error());
                this.link = link;
            }
        }

        /// <summary>Blocks until bytes arrive; returns 0 once closed.</summary>
        public int Read(byte[] buffer)
        {
            long n = (long)read(master, buffer, (IntPtr)buffer.Length);
            return n < 0 ? 0 : (int)n;
        }

        public void Write(byte[] data)
        {
            write(master, data, (IntPtr)data.Length);
        }

        /// <summary>
        /// Reads 'N' 'T' lenHi lenLo + len bytes frames until the terminal closes, skipping bytes
        /// before a frame's 'N' 'T', and hands each frame (without the four bytes) on.
        /// </summary>
        public void ReadNtFrames(Action<byte[]> onFrame)
        {
            var input = new List<byte>();
            var buffer = new byte[4096];
            int n;
            while ((n = Read(buffer)) > 0)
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
                    onFrame(frame);
                }
            }
        }

        /// <summary>Writes a frame with 'N' 'T' and its length (told differently when lengthError is set).</summary>
        public void WriteNt(byte[] frame, int lengthError = 0)
        {
            int told = frame.Length + lengthError;
            Write(new byte[] { (byte)'N', (byte)'T', (byte)(told >> 8), (byte)told }.Concat(frame).ToArray());
        }

        public void Dispose()
        {
            if (link != null) unlink(link);
            close(slave);
            close(master);
        }
    }
}
