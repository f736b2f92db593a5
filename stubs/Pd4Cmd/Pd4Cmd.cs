// Stand-in for pd4cmd_extern.exe, the tool OdAccessMassStorage runs to read and write the object
// dictionary of a controller on USB; it is not to be had here. Called as
// `pd4cmd_extern.exe E 1008:01[=value]`, it asks the controller stand-in serving drive E
// (stubs/Controller, TCP 127.0.0.1:4730 or PD4CMD_STUB_PORT) and prints its answer: the value in
// decimal, "ok" after a write, or a line with "error".
using System;
using System.IO;
using System.Net.Sockets;

static class Pd4Cmd
{
    static int Main(string[] args)
    {
        string port = Environment.GetEnvironmentVariable("PD4CMD_STUB_PORT") ?? "4730";
        try
        {
            using (var client = new TcpClient("127.0.0.1", int.Parse(port)))
            {
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                writer.WriteLine(string.Join(" ", args));
                string answer = new StreamReader(client.GetStream()).ReadLine();
                Console.WriteLine(answer ?? "error: no answer");
                return answer != null && !answer.StartsWith("error") ? 0 : 1;
            }
        }
        catch (SocketException e)
        {
            Console.WriteLine("error: no controller (" + e.Message + ")");
            return 1;
        }
    }
}
