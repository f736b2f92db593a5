/*
 * Relaunches the entry assembly elevated through the "runas" verb with its own command-line
 * arguments re-quoted, waits for that process, then ends the current process with the child's exit
 * code. IsAdministrator checks whether the current Windows identity is in the built-in
 * Administrators role, and GetArguments rebuilds the argument string for RestartAsAdmin.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using System.Reflection;
using System.Runtime;
using System.Text.RegularExpressions;
using System.Threading;
namespace Lanbenia
{
    public class Admin
    {
        public static bool RestartAsAdmin()
        {
            string exe = Assembly.GetEntryAssembly().Location;

            var startInfo = new ProcessStartInfo();
            startInfo.Verb = "runas";
            startInfo.FileName = exe;
            startInfo.Arguments = GetArguments();
            startInfo.CreateNoWindow = true;

            Console.WriteLine("Restarting as admin...");
            Console.WriteLine("This happens in a new window, so you won't be able to see the results here.");
            Console.WriteLine("You should consider calling this from an elevated command line or context.");

            try
            {
                // On success this method does not really return: it blocks until the elevated copy
                // finishes, pauses two seconds, and Environment.Exit ends this process with that
                // copy's exit code.
                var p = Process.Start(startInfo);
                p.WaitForExit();
                Thread.Sleep(2000);
                Environment.Exit(p.ExitCode);
                return true;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Process.Start throws Win32Exception when the elevated start fails, for example
                // when the elevation prompt is declined; the caller then gets false and keeps
                // running unelevated.
                Console.Error.WriteLine(ex);
                return false;
            }
            
        }
        public static bool IsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }





        /// Quote all command line arguments.
        private static string GetArguments()
        {
            string arguments = "";


            List<string> args = new List<string>(Environment.GetCommandLineArgs());
            // Index 0 is the executable path, which is already passed as FileName.
            args.RemoveAt(0);
            #region honor quote
            foreach (var arg in args)
            {
                // Trailing backslashes are doubled so they do not escape the closing quote, e.g.
                // C:\dir\ becomes "C:\dir\\".
                var quoted = "\"" + Regex.Replace(arg, @"(\\+)$", @"$1$1") + "\"";
                arguments += quoted;
                arguments += " ";
            }
            #endregion
            return arguments;
        }
    }
}
