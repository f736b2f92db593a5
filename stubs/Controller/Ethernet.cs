// Part of the controller stand-in (see Device.cs): the Ethernet link. The bootloader answers
// internal frames on UDP port 4711, one frame a datagram; the firmware answers the object
// dictionary over HTTP on port 80 (GET and POST /od/XXXX/YY), in firmware mode only.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Controller
{
    public class EthernetLink : IDisposable
    {
        readonly Device device;
        readonly UdpClient udp;
        readonly TcpListener http;
        volatile bool closed;
        /// <summary>Bootloader frames are not answered before this time (a device still starting).</summary>
        public DateTime SilentUntil = DateTime.MinValue;

        public EthernetLink(Device device, IPAddress address, int httpPort = 80)
        {
            this.device = device;
            udp = new UdpClient(new IPEndPoint(address, 4711));
            http = new TcpListener(address, httpPort);
            http.Start();
            new Thread(ServeUdp) { IsBackground = true }.Start();
            new Thread(ServeHttp) { IsBackground = true }.Start();
            device.Log("Ethernet: UDP " + address + ":4711, HTTP " + address + ":" + httpPort);
        }

        void ServeUdp()
        {
            while (!closed)
            {
                try
                {
                    IPEndPoint from = null;
                    byte[] frame = udp.Receive(ref from);
                    if (DateTime.Now < SilentUntil) continue;
                    byte[] answer = device.HandleFrame(frame);
                    if (answer != null) udp.Send(answer, answer.Length, from);
                }
                catch (Exception) { if (closed) return; }
            }
        }

        void ServeHttp()
        {
            while (!closed)
            {
                TcpClient client;
                try { client = http.AcceptTcpClient(); }
                catch (Exception) { return; }
                try { using (client) Answer(client); }
                catch (Exception e) { device.Log("HTTP: " + e.Message); }
            }
        }

        void Answer(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = 2000;
            var buffer = new byte[4096];
            string request = "";
            int headerEnd;
            while ((headerEnd = request.IndexOf("\r\n\r\n")) < 0)
            {
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n == 0) return;
                request += Encoding.ASCII.GetString(buffer, 0, n);
            }
            Match length = Regex.Match(request, @"Content-Length: *(\d+)", RegexOptions.IgnoreCase);
            int bodyLength = length.Success ? int.Parse(length.Groups[1].Value) : 0;
            while (request.Length < headerEnd + 4 + bodyLength)
            {
                int n = stream.Read(buffer, 0, buffer.Length);
                if (n == 0) break;
                request += Encoding.ASCII.GetString(buffer, 0, n);
            }
            if (device.InBootloader) return; // the firmware's web server is not running
            string status = "200 OK", body;
            Match target = Regex.Match(request, @"^(GET|POST) /od/([0-9A-Fa-f]{4})/([0-9A-Fa-f]{2}) ");
            if (!target.Success)
            {
                status = "404 Not Found";
                body = "\"unknown request\"";
            }
            else
            {
                ushort index = ushort.Parse(target.Groups[2].Value, NumberStyles.HexNumber);
                byte sub = byte.Parse(target.Groups[3].Value, NumberStyles.HexNumber);
                OdEntry entry = device.OdRead(index, sub);
                if (entry == null)
                {
                    status = "404 Not Found";
                    body = "\"object does not exist\"";
                }
                else if (target.Groups[1].Value == "GET")
                {
                    body = "\"" + (entry.IsString ? entry.Text : entry.Value.ToString("X" + entry.Length * 2)) + "\"";
                }
                else
                {
                    Match value = Regex.Match(request.Substring(headerEnd + 4), "\"v\":\"([0-9A-Fa-f]+)\"");
                    string error = value.Success ? device.OdWrite(index, sub, uint.Parse(value.Groups[1].Value, NumberStyles.HexNumber)) : "no value";
                    if (error != null) status = "403 Forbidden";
                    body = "\"" + (error ?? "OK") + "\"";
                }
            }
            byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + "\r\nContent-Type: application/json\r\nContent-Length: "
                + body.Length + "\r\nConnection: close\r\n\r\n" + body);
            stream.Write(reply, 0, reply.Length);
        }

        public void Dispose()
        {
            closed = true;
            udp.Close();
            http.Stop();
        }
    }
}
