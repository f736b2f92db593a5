using System;
using System.Collections.Generic;

namespace Lanbenia
{
  /// <summary>
  ///  This layer add fixed header for all packet types and set the given commands. This layer is the last in the stack and is responsible for the send of all commands.
  ///  Each softwort part in the device adds its parts in the header which are then used to create an answer for the send command.
  /// </summary>
  internal class LayerLanbeniaIntern : Layer
  {
    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="layerId">integer to define the Id of the Layer in the current stack (should be same id for entire stack)</param>
    public LayerLanbeniaIntern(Int16 layerId)
      : base(layerId, LAYER_NAME)
    {

    }

    /// <summary>
    /// This function is a base function to overtake all configurations to the variables that are used for the send and receive functions.
    /// </summary>
    /// <param name="config">All configurations from the current part.</param>
    protected override void SetConfiguration(ConfigurationValues config)
    {

    }

    protected override ConfigurationTypes GetConfiguration()
    {
      return null;
    }


    /// <summary>
    /// This function checks that the attributes needed by this layer are given.
    /// </summary>
    /// <param name="layerAttributes">The attributes of the current layer.</param>
    protected override void CheckAttributes(LayerAttributes layerAttributes)
    {
      //Check for skipping the layer
      if (layerAttributes.Contains(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) && layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) == "true")
      {
        return;
      }

      try
      {
        // IsConfigurationExisting is expected to throw LanbeniaException when a key is missing.
        IsConfigurationExisting(layerAttributes, CONFIG_IS_ENCRYPTED); //Attributes need always used for access in this layer
        IsConfigurationExisting(layerAttributes, CONFIG_VERSION);
        IsConfigurationExisting(layerAttributes, CONFIG_COMMAND);

        //check if optional config is given when IS_ENCRYPTED is set to "true"
        if (layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_IS_ENCRYPTED) == "true")
        {
          IsConfigurationExisting(layerAttributes, CONFIG_OFFSET);
        }
      }
      catch (LanbeniaException ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// Add data to the current stID.
    /// </summary>
    protected override void AddData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
    {
      LayerAttributes myAttributes = stackAttributes[LayerId];

      //Check for skipping the layer
      if (myAttributes.Contains(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) && myAttributes.Get(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) == "true")
      {
        return;
      }

      Byte[] myHeader;
      if (myAttributes.Get(LayerAttributes.typeConfig, CONFIG_IS_ENCRYPTED) == "true")
      {
        // The encrypted header is 32 bytes: the 8 fixed bytes, a 4-byte offset at 8..11, and bytes
        // 16..31 that RemoveData reads as salt; the rest stay zero here.
        myHeader = new Byte[32];
      }
      else
      {
        myHeader = new Byte[8];
      }
      
      // fixed header data
      myHeader[0] = 0;      // first two byte for header size
      // The header size is sent big-endian in two bytes; only 8 or 32 occur, so the high byte is
      // always 0.
      myHeader[1] = Convert.ToByte(myHeader.Length);
      myHeader[2] = myAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_VERSION, 1);
      myHeader[3] = myAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_VERSION, 0);
      myHeader[4] = myAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_COMMAND, 1);
      myHeader[5] = myAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_COMMAND, 0); 
      // Payload length as 16 bits big-endian; payloads over 65535 bytes are truncated by the mask.
      // Example: 300 bytes gives 0x01, 0x2C.
      myHeader[6] = Convert.ToByte((data.Count & 0xFF00) >> 8);  //message length in byte
      myHeader[7] = Convert.ToByte(data.Count & 0xFF);
      if (myAttributes.Get(LayerAttributes.typeConfig, CONFIG_IS_ENCRYPTED) == "true")
      {
        // The offset is written most significant byte first.
        myHeader[8] = myAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_OFFSET, 3);
        myHeader[9] = myAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_OFFSET, 2);
        myHeader[10] = myAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_OFFSET, 1);
        myHeader[11] = myAttributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_OFFSET, 0);
      }

      // Prepended because this is the outermost header on the wire.
      data.InsertRange(0, myHeader);
    }

    /// <summary>
    /// Remove the header from the data and store its information.
    /// </summary>
    protected override void RemoveData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
    {
      // Only two bytes are needed to read the header size; the full size is checked once known.
      if (data.Count < 2)
      {
        throw new LanbeniaException("data length is only " + data.Count + " which is impossible for a 8 Byte header to fit in", LanbeniaException.ExceptionCause.Unspecified);
      }

      UInt16 headerSize = Convert.ToUInt16(data[0] << 8 | data[1]);
      bool isEncrypted;
      if (headerSize == 8)
      {
        isEncrypted = false;
        stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_IS_ENCRYPTED, "false");
      }
      else if (headerSize == 32)
      {
        isEncrypted = true;
        stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_IS_ENCRYPTED, "true");
      }
      else
      {
        throw new LanbeniaException("headerSize (first two bytes of data) is " + headerSize + " but should be 8 or 32", LanbeniaException.ExceptionCause.Unspecified);
      }

      if (data.Count < headerSize)
      {
        throw new LanbeniaException("data length is only " + data.Count + " but should be " + headerSize + " or more", LanbeniaException.ExceptionCause.Unspecified);
      }

      // save command in info INFO_COMMAND
      UInt16 command = Convert.ToUInt16(data[4] << 8 | data[5]);
      stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_COMMAND, command.ToString());

      // Remove unwanted bytes
      // Get length of Message
      UInt16 lengthOfData = Convert.ToUInt16(data[6] << 8 | data[7]);

      if (isEncrypted)
      {
        // Requires the payload plus 24 bytes to be present in the encrypted case.
        if (data.Count < lengthOfData + 4 + 4 + 16)
        {
          throw new LanbeniaException("incorrect block size", LanbeniaException.ExceptionCause.Unspecified);
        }
        byte[] salt = new byte[16];
        // Bytes 16..31 of a 32-byte header form the salt, stored as space-separated hex, for
        // example "0A 1B ...".
        Array.Copy(data.ToArray(), 16, salt, 0, 16);
        string saltAsString = BitConverter.ToString(salt).Replace("-", " ");
        stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_SALT, saltAsString);
      }

      // remove header data
      data.RemoveRange(0, headerSize);

      if (data.Count < lengthOfData)
      {
        throw new LanbeniaException("data length is only " + data.Count + " but should be " + lengthOfData, LanbeniaException.ExceptionCause.Unspecified);
      }

      // delete the rest after messageLength
      data.RemoveRange(lengthOfData, data.Count - lengthOfData);

      // reserved - store the first 4 byte of data in info
      if (!isEncrypted && data.Count >= 4)
      {
        String reserved = "";
        for(int i = 0; i < 4; i++)
        {
          reserved += Convert.ToChar(data[i]).ToString();
        }
        stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_FIRST4BYTEOFDATA, reserved);
      }
    }

    public static String CONFIG_IS_ENCRYPTED = "isEncrypted";
    public static String CONFIG_VERSION = "version";
    public static String CONFIG_COMMAND = "command";
    public static String CONFIG_OFFSET = "offset";
    public static String CONFIG_SKIP_LAYER = "skipLayer";

    public static String INFO_COMMAND = "command";
    public static String INFO_IS_ENCRYPTED = "isEncrypted";
    public static String INFO_FIRST4BYTEOFDATA = "first 4 byte of data";
    public static String INFO_SALT = "salt";

    public static String LAYER_NAME = "LayerLanbeniaIntern";
  }
}
