using System;

namespace Lanbenia
{
    /// <summary>
    /// logs the passed information to the standard console output
    /// </summary>
    public class LoggerConsole : Logger
    {
        public LoggerConsole(UInt16 filter, bool createLogLevelInformation, bool createTimestamps)
            : base(filter, createLogLevelInformation, createTimestamps)
        {
        }

        /// <summary>
        /// logs the passed information
        /// </summary>
        /// <param name="text">the text that should be logged</param>
        public override void Log(string text)
        {
            // Writes only the finished line; the filter, timestamp and level label are applied by
            // LoggerHolder.
            System.Console.WriteLine(text);
        }
    }
}
