using System;
using System.Text;
using System.Diagnostics;

namespace Lanbenia
{
    /// <summary>
    /// exception class to describe exceptions thrown in the API
    /// </summary>
    public class LanbeniaException : System.Exception
    {
        string mMessage;
        StackTrace mStackTrace;
        string mStackTraceString;
        ExceptionCause mExceptionCause;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="exceptionMessage">human readable (english) message about the exception</param>
        /// <param name="exceptionCause">the excact cause of the exception</param>
        public LanbeniaException(string exceptionMessage, ExceptionCause exceptionCause = ExceptionCause.Unspecified)
        {
            mMessage = exceptionMessage;
            // The trace is captured here, at construction, with file information, and not where
            // the exception is thrown.
            mStackTrace = new StackTrace(true);
            mExceptionCause = exceptionCause;
        }

        /// <summary>
        /// special constructor to appeand by rethrowing
        /// </summary>
        /// <param name="catchedException">the exception that was catched</param>
        /// <param name="AdditionalExceptionMessage">text that is put in front of the catched message</param>
        public LanbeniaException(LanbeniaException catchedException, string AdditionalExceptionMessage)
        {
            mMessage = AdditionalExceptionMessage + catchedException.Message;
            // Keeps the original trace and cause so that wrapping a message in front leaves the
            // origin intact.
            mStackTrace = catchedException.mStackTrace;
            mStackTraceString = catchedException.mStackTraceString;
            mExceptionCause = catchedException.mExceptionCause;
        }

        /// <summary>
        /// converts any exception catched by the API to a LanbeniaException
        /// </summary>
        /// <param name="catchedException">the excepted that was catched by the API</param>
        /// <returns>the same exception, but now as LanbeniaException</returns>
        public static LanbeniaException ConvertToLanbeniaException(System.Exception catchedException)
        {
            LanbeniaException converted = new LanbeniaException("");
            converted.mMessage = "Unhandled Exception: " + catchedException.Message;
            // A null trace makes GetStackTrace return the string taken from the foreign exception.
            converted.mStackTrace = null;
            converted.mStackTraceString = catchedException.StackTrace;
            converted.mExceptionCause = ExceptionCause.UnhandledException;
            return converted;
        }

        /// <summary>
        /// the human readable exception massage
        /// </summary>
        public override string Message
        {
            get
            {
                return mMessage;
            }
        }

        /// <summary>
        /// the cause of the exception
        /// </summary>
        public ExceptionCause GetExceptionCause
        {
            get
            {
                return mExceptionCause;
            }
        }

        /// <summary>
        /// returns the stacktrace. if returnEditedStackTrace is set, 
        /// all stackentries from the namespace "System" will be ignored
        /// and this function returns a formatted string
        /// </summary>
        /// <param name="returnEditedStackTrace">whether the formatted stacktrace should be returned</param>
        /// <returns>the stacktrace</returns>
        public string GetStackTrace(bool returnEditedStackTrace)
        {
            if (mStackTrace == null) 
            {
                return mStackTraceString;
            }
            else
            {
                if (!returnEditedStackTrace)
                {
                    return mStackTrace.ToString();
                }
                else
                {
                    StringBuilder result = new StringBuilder();

                    // Frame 0 is skipped. If that frame is the only one filtered out, every line
                    // after the first is still preceded by a line break.
                    for (int i = 1; i < mStackTrace.FrameCount; ++i)
                    {
                        StackFrame frame = mStackTrace.GetFrame(i);
                        System.Reflection.MethodBase method = frame.GetMethod();
                        Type t = method.ReflectedType;
                        object namespacename = t.Namespace;

                        // Frames from namespaces beginning with "System." are dropped; "System"
                        // itself does not match this prefix.
                        if (!namespacename.ToString().StartsWith("System."))
                        {
                            if (i != 1) result.Append("\r\n");

                            result.Append(namespacename + "." + t.Name + "." + method.Name + " [" + frame.GetFileLineNumber() + "]");
                        }
                    }

                    return result.ToString();
                }
            }
        }

        /// <summary>
        /// Callers branch on the cause; CheckIfInBootloaderMode, for one, rethrows only
        /// Interrupted.
        /// </summary>
        public enum ExceptionCause
        {
            Interrupted,
            Unspecified,
            NotImplemented,
            InputBufferEmpty,
            InvalidOdAccess,
            UnhandledException,
            CanOpenStackError,
            ReadAWriteOnlyObject,
            DeviceIsBusy,
        };
    }
}
