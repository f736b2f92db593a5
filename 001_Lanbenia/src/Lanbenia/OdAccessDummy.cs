using System;
using System.Collections.Generic;

namespace Lanbenia
{
  /// <summary>
  /// OdAccessDummy
  /// </summary>
  internal class OdAccessDummy : OdAccess
  {
    /// <summary>
    /// Uses the dummy hardware; every object-dictionary access below throws NotImplemented.
    /// </summary>
    public OdAccessDummy() : base()
    {
      mHardware = (Hardware)AddModule(new HardwareDummy());
    }

    /// <summary>
    /// OdEntryLength
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <returns></returns>
    public override byte GetOdEntryLengthInByte(UInt16 index, byte subindex)
    {
      // Always throws: this access type has no device behind it.
      throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
    }

    /// <summary>
    /// OdWrite
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <param name="value"></param>
    /// <param name="lengthInByte"></param>
    public override void OdWrite(UInt16 index, byte subindex, Int64 value, Byte lengthInByte)
    {
      throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
    }

    /// <summary>
    /// OdRead
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <param name="lengthInByte"></param>
    /// <returns></returns>
    public override UInt32 OdRead(UInt16 index, byte subindex, Byte lengthInByte = 0)
    {
      throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
    }

    /// <summary>
    /// This function is a base function to overtake all configurations to the variables that are used for the open, close, send and receive functions.
    /// </summary>
    /// <param name="config">All configurations.</param>
    protected override void SetConfiguration(ConfigurationValues config)
    {

    }

    protected override ConfigurationTypes GetConfiguration()
    {
      return null;
    }

    /// <summary>
    /// OdWriteArray
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <param name="value"></param>
    public override void OdWriteArray(UInt16 index, byte subindex, List<byte> value)
    {
      throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
    }

    /// <summary>
    /// OdReadArray
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <returns></returns>
    public override List<byte> OdReadArray(UInt16 index, byte subindex)
    {
      throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
    }

    /// <summary>
    /// OdReadString
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subindex"></param>
    /// <returns></returns>
    public override string OdReadString(UInt16 index, byte subindex)
    {
      throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented);
    }
  }
}
