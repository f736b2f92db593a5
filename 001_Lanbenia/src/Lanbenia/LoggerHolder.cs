/*
 * Sends log text to a list of Logger instances, adding an optional timestamp and level label for
 * each logger. The list is static, so every LoggerHolder instance shares the same loggers.
 * Attaching, clearing or changing the filter through one instance therefore affects all of them.
 */
using System;
using System.Collections.Generic;

namespace Lanbenia
{
    class LoggerHolder
    {
        static private List<Logger> mLogger = new List<Logger>();

        public void AttachLogger(Logger logger)
        {
            mLogger.Add(logger);
        }

        public void ClearLogger()
        {
            mLogger.Clear();
        }

        public void UpdateFilter(UInt16 filter)
        {
            foreach (Logger oneLogger in mLogger)
            {
                // Overwrites each attached logger's own filter with the same mask.
                oneLogger.filter = filter;
            }
        }

        public void Log(string text, UInt16 logType)
        {
            foreach (Logger log in mLogger)
            {
                // A message is written when any of its type bits is set in the logger's filter.
                // With filter 0x0041, a DEBUG message (0x0040) passes and a LAYER message (0x0002)
                // does not.
                if ((log.filter & logType) > 0)
                {
                    string logtype = "";
                    string timestamp = "";

                    if (log.createTimestamps == true)
                    {
                        // DateTime.Now is read once, so every field comes from the same instant.
                        DateTime now = DateTime.Now;
                        // Formats as hours:minutes:seconds:milliseconds with a trailing space,
                        // e.g. "09:05:03:007 ".
                        timestamp += now.Hour.ToString("D2") + ":" + now.Minute.ToString("D2") + ":" + now.Second.ToString("D2") + ":" + now.Millisecond.ToString("D3") + " ";
                    }

                    if (log.createLogLevelInformation == true)
                    {
                        // Labels are matched by exact equality, so a logType that combines several
                        // bits, such as 0x0003, keeps the "Unknown" label.
                        logtype = "Unknown:\t";

                        if (logType == Logger.APPLICATION)
                        {
                            logtype = "Application:  ";
                        }

                        if (logType == Logger.LAYER)
                        {
                            logtype = "Layer:        ";
                        }

                        if (logType == Logger.HARDWARE)
                        {
                            logtype = "Hardware:     ";
                        }

                        if (logType == Logger.TRANSMISSION)
                        {
                            logtype = "Transmission: ";
                        }

                        if (logType == Logger.DEBUG)
                        {
                            logtype = "Debug:        ";
                        }

                        if (logType == Logger.DEBUG_ERR)
                        {
                            logtype = "DebugError:   ";
                        }

                        if (logType == Logger.STACK)
                        {
                            logtype = "Stack:        ";
                        }

                        if (logType == Logger.DEBUG_CAN)
                        {
                            logtype = "CAN:          ";
                        }
                    }

                    // The prefix order is timestamp, then label, then text; either prefix stays
                    // empty when its flag is off.
                    log.Log(timestamp + logtype + text);
                }
            }
        }
    }
}
