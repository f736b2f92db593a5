using System;

namespace Lanbenia
{
    /// <summary>
    /// base class for the logger
    /// </summary>
    public abstract class Logger
    {
        /// <summary>
        /// logs only at the application level
        /// </summary>
        public static UInt16 APPLICATION = 0x0001;

        /// <summary>
        /// logs only at the layer level (activated layers)
        /// </summary>
        public static UInt16 LAYER = 0x0002;

        /// <summary>
        /// logs only at the hardware level
        /// </summary>
        public static UInt16 HARDWARE = 0x0004;

        /// <summary>
        /// logs only at the transmission level
        /// </summary>
        public static UInt16 TRANSMISSION = 0x0008;

        /// <summary>
        /// logs only at the debug error level
        /// </summary>
        public static UInt16 DEBUG_ERR = 0x0010;

        /// <summary>
        /// logs the stack content
        /// </summary>
        public static UInt16 STACK = 0x0020;

        /// <summary>
        /// logs only at the debug level
        /// </summary>
        public static UInt16 DEBUG = 0x0040;

        /// <summary>
        /// logs only at the can level
        /// </summary>
        static public UInt16 DEBUG_CAN = 0x0080;

        /// <summary>
        /// Bitmask of log types this logger accepts; 0x0003 takes application and layer messages.
        /// </summary>
        public UInt16 filter;

        /// <summary>
        /// defines whether the loglevel information should be printed
        /// </summary>
        public bool createLogLevelInformation;

        /// <summary>
        /// defines whether timestamps for the log entries should be created
        /// </summary>
        public bool createTimestamps;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="filter">bitmask to select the wished log types (see the log type constants of Logger)</param>
        /// <param name="createLogLevelInformation">whether the loglevel information should be printed</param>
        /// <param name="createTimestamps">whether timestamps for the log entries should be created</param>
        public Logger(UInt16 filter, bool createLogLevelInformation, bool createTimestamps)
        {
            this.filter = filter;
            this.createLogLevelInformation = createLogLevelInformation;
            this.createTimestamps = createTimestamps;
        }

        /// <summary>
        /// logs the passed information
        /// </summary>
        /// <param name="text">the text that should be logged</param>
        public abstract void Log(string text);
    }
}
