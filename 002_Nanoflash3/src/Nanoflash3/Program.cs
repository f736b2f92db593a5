using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace Nanoflash3
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Both calls must run before the first window is created, because
            // SetCompatibleTextRenderingDefault throws after that.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The first argument, "expert" or "evnedor", chooses the mode; none is the customer mode.
            Application.Run(new Form1(args.Length > 0 ? args[0] : ""));
        }

        // returns the current program version {Major,Minor,Build,Revision}
        public static string GetProductVersion()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var info = FileVersionInfo.GetVersionInfo(assembly.Location);
            // Read from the version resource of the executing assembly's file on disk.
            return info.ProductVersion;
        }

        // returns the current program name and version
        public static string GetProductString()
        {
            return "Nanoflash " + Program.GetProductVersion();
        }
    }
}
