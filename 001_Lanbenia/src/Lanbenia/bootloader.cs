using System;
using System.IO.Ports;


namespace Lanbenia
{
    /// <summary>
    /// Enum of BootloaderBus
    /// </summary>
    public enum BootloaderBus 
    { 
        /// <summary>
        /// FileSystem
        /// </summary>
        FileSystem, 

        /// <summary>
        /// Ethernet
        /// </summary>
        Ethernet, 

        /// <summary>
        /// Dummy
        /// </summary>
        Dummy, 

        /// <summary>
        /// Com2Spi
        /// </summary>
        Com2Spi, 

        /// <summary>
        /// CAN - IXXAT
        /// </summary>
        CanIxxat 
    };

    /// <summary>
    /// Enum for Firmware BUS (place rest in ExtraLayer)
    /// </summary>
    public enum FirmwareBus 
    { 
        /// <summary>
        /// FileSystem
        /// </summary>
        FileSystem, 

        /// <summary>
        /// Ethernet
        /// </summary>
        Ethernet, 

        /// <summary>
        /// Dummy
        /// </summary>
        Dummy,

        /// <summary>
        /// CAN - IXXAT
        /// </summary>
        CanIxxat,

        /// <summary>
        /// Communication over Spi (RS232-Comport 2 <> Spi)
        /// </summary>
        Com2Spi
    };

}
