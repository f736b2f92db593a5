using System;
using System.Globalization;     //IFormatProvider
using System.IO.Ports;          //Serial interface

namespace Lanbenia
{
    /// <summary>
    /// This interface is used to identify which exceptions should make the stack
    /// to close the hardware on communications errors
    /// </summary>
    /// <remarks>This interface is implemented by the Factory component
    /// and should never be implemented by an unsavvy users</remarks>
    public interface IExceptionHook
    {
        /// <summary>
        /// Should the hardware layer be closed for this exception.
        /// </summary>
        /// <param name="ex">The LanbeniaException thrown by Send</param>
        /// <returns>Whether the exception should lead to the hardware layer being closed.</returns>
        bool CloseHardware(Exception ex);
    }
}
