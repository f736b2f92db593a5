using System;
using Lanbenia;
using System.IO;

namespace NanoLogger
{
    /*!
     * \class LogFileWriter
     * \ingroup NanoLogger
     * \brief This class is responsible for writing log messages to a file.
     * 
     * This file is to be used as a template for new, customized loggers. It shows the functioning and capability of this class.
     */
    public class LogFileWriter : Logger
    {
        // attributes
        private string mLogfile = "";

        // constructors
        public LogFileWriter(string logfile, ushort filter, bool createLogLevelInformation, bool createTimestamps)
            :
            base(filter, createLogLevelInformation, createTimestamps)
        {
            mLogfile = logfile;
        }

        // methods
        public override void Log(string txt)
        {
            try
            {
                // An empty path turns file logging off silently.
                if (mLogfile != "")
                {
                    try
                    {
                        Directory.CreateDirectory(mLogfile);
                        Directory.Delete(mLogfile);
                    }
                    catch (Exception)
                    {
                    }

                    // The file is opened in append mode for each message and closed right after,
                    // so earlier entries are kept and the file is not held open between messages.
                    using (StreamWriter sw = new StreamWriter(mLogfile, true))
                    {
                        sw.Write(txt);
                        sw.Write("\n");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure only goes to the console, so a failed write does not throw into the
                // caller.
                Console.WriteLine(">>> Error at using file " + mLogfile + ": " + ex);
            }
        }
    }
}
