/*
 * Placeholder hardware that owns no device. Every open, close, send and receive throws a
 * LanbeniaException with cause NotImplemented. Configuration is accepted and ignored, and
 * GetConfiguration returns null rather than an empty set. KeychangerDummy builds its stack on top
 * of this class.
 */
using System.IO.Ports;
using System.Collections.Generic;

namespace Lanbenia
{
    class HardwareDummy : Hardware
    {    
        protected override void MyOpen()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        protected override void MyClose()
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        protected override List<byte> MyReceive()
        {
             throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        protected override void MySend(List<byte> data)
        {
             throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        protected override void MySend(string file)
        {
            throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
        }

        protected override void SetConfiguration(ConfigurationValues config)
        {
        }

        /// <summary>
        /// Code that gathers module configurations must allow for this null.
        /// </summary>
        protected override ConfigurationTypes GetConfiguration()
        {
            //this module doesn't have any configuration values
            return null;
        }
    }
} 
