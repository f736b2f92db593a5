/*
 * Puts a command header in front of outgoing payloads. It also parses and strips the header of
 * incoming responses, storing the response command and encryption flag as this layer's info. The
 * outgoing header is 8 bytes, or 32 when isEncrypted is "true", in which case an offset is also
 * written. skipLayer set to "true" bypasses header creation and the attribute checks, but not the
 * parsing of responses.
 */
using System;
using System.Collections.Generic;

namespace Lanbenia
{
    class LayerLanbeniaInternMassStorageKeychanger : Layer
    {
        public LayerLanbeniaInternMassStorageKeychanger(short layerId)
            : base(layerId, LAYER_NAME)
        {
        }

        public static string CONFIG_IS_ENCRYPTED = "isEncrypted";
        public static string CONFIG_VERSION = "version";
        public static string CONFIG_COMMAND = "command";
        public static string CONFIG_OFFSET = "offset";
        public static string CONFIG_SKIP_LAYER = "skipLayer";

        public static string INFO_COMMAND = "command";
		public static string INFO_IS_ENCRYPTED = "isEncrypted";
		
        public static string LAYER_NAME = "LayerLanbeniaInternMassStorageKeychanger";

        override protected void CheckAttributes(LayerAttributes layerAttributes)
        {
            if (layerAttributes.Contains(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) && layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) == "true")
            {
                return;
            }

            try
            {
                IsConfigurationExisting(layerAttributes, CONFIG_IS_ENCRYPTED);
                IsConfigurationExisting(layerAttributes, CONFIG_VERSION);
                IsConfigurationExisting(layerAttributes, CONFIG_COMMAND);

                // The offset is required only for encrypted messages, because only the 32-byte
                // header carries it.
                if (layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_IS_ENCRYPTED) == "true")
                {
                    IsConfigurationExisting(layerAttributes, CONFIG_OFFSET);
                }
            }
            catch (LanbeniaException e)
            {
                throw e; //re-throw
            }
        }

        override protected void AddData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
        {
            LayerAttributes attributes = stackAttributes[LayerId];

            if (attributes.Contains(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) && attributes.Get(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) == "true")
            {
                return;
            }

            byte[] header;

            if (attributes.Get(LayerAttributes.typeConfig, CONFIG_IS_ENCRYPTED) == "true")
            {
                header = new byte[32];
            }
            else
            {
                header = new byte[8];
            }

            //common header
            header[0] = 0x00;
            // Byte 1 holds the header's own size, 8 or 32.
            header[1] = System.Convert.ToByte(header.Length);
            // Version and command bytes are taken at index 1 then 0. The payload length is written
            // high byte first, so a 5-byte payload gives 0x00 then 0x05.
            header[2] = attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_VERSION, 1);
            header[3] = attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_VERSION, 0);
            header[4] = attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_COMMAND, 1);
            header[5] = attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_COMMAND, 0);
            header[6] = System.Convert.ToByte((data.Count & 0xFF00) >> 8);
            header[7] = System.Convert.ToByte(data.Count & 0xFF);

            if (attributes.Get(LayerAttributes.typeConfig, CONFIG_IS_ENCRYPTED) == "true")
            {
                // The offset fills bytes 8 to 11 in index order 3, 2, 1, 0; bytes 12 to 31 of the
                // encrypted header stay zero.
                header[8] = attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_OFFSET, 3);
                header[9] = attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_OFFSET, 2);
                header[10] = attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_OFFSET, 1);
                header[11] = attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_OFFSET, 0);
            }

            //insert header
            data.InsertRange(0, header);
        }

        /// <summary>
        /// Reads the response with a layout that differs from the one AddData builds. Byte 0 is the
        /// header length and byte 1 the encryption flag. Bytes 4-5 hold the command and bytes 6-7
        /// the payload length, both low byte first. For 08 80 xx xx 34 12 02 00 a b this gives
        /// header 8, encrypted true, command 0x1234 (4660) and payload 2, leaving a b.
        /// </summary>
        override protected void RemoveData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
        {
            if (data.Count < 8)
            {
                throw new LanbeniaException("data length is only " + data.Count + " which is impossible for a header to fit in");
            }

            // The fields below always come from the first eight bytes, whatever length byte 0
            // declares; RemoveRange then drops that many bytes.
            System.UInt16 headerLength = System.Convert.ToUInt16(data[0]);

            if (data.Count < headerLength)
            {
                throw new LanbeniaException("data length is only " + data.Count + " but should be " + headerLength + " or more");
            }

            //check encryption
            string encrypted = (data[1] == 0x80 ? "true" : "false");
            // Only the exact value 0x80 in byte 1 counts as encrypted; any other value is stored
            // as "false".
            stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_IS_ENCRYPTED, encrypted);

            //service command
            UInt16 command = System.Convert.ToUInt16((data[5] << 8) | data[4]);
            stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_COMMAND, command.ToString());
            
            //payload length
            UInt16 payloadLength = System.Convert.ToUInt16((data[7] << 8) | data[6]);

            //remove the whole common header
            data.RemoveRange(0, headerLength);

            // The remaining bytes must match the declared payload length exactly. The header has
            // already been removed from data when this throws.
            if (data.Count != payloadLength)
            {
                throw new LanbeniaException("data length is only " + data.Count + " but should be " + payloadLength);
            }
        }

        protected override void SetConfiguration(ConfigurationValues config)
        {
        }

        override protected ConfigurationTypes GetConfiguration()
        {
            return null;
        }
    }
}
