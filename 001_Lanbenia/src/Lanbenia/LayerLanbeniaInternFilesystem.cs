/*
 * Puts a fixed 20-byte header in front of outgoing payloads. The header is built from the version,
 * command and address configuration values, the payload length and a CRC of the payload. Incoming
 * data passes through unchanged, because RemoveData does nothing. Setting skipLayer to "true"
 * turns off both the header and the attribute checks.
 */
using System;
using System.Collections.Generic;

namespace Lanbenia
{
    class LayerLanbeniaInternFilesystem : Layer
    {
        public LayerLanbeniaInternFilesystem(short layerId)
            : base(layerId, LAYER_NAME)
        {
        }

        public static string CONFIG_SKIP_LAYER = "skipLayer";
        public static string CONFIG_VERSION = "version";
        public static string CONFIG_COMMAND = "command";
        public static string CONFIG_ADDRESS = "address";

        public static string LAYER_NAME = "LayerLanbeniaInternMassStorage";

        override protected void AddData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
        {
            LayerAttributes attributes = stackAttributes[LayerId];

            if (attributes.Contains(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) && attributes.Get(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) == "true")
            {
                return;
            }

            List<byte> header = new List<byte>();

            // The checksum covers only the payload, since it is computed before the header is
            // inserted in front of it.
            uint crcValue = CalculateCrc32(data.ToArray(), 0, data.Count);

            // Layout: two fixed bytes, two version bytes, two command bytes, the payload length
            // low byte first, four address bytes, the CRC low byte first, then four zero bytes.
            // That is 20 bytes in all.
            header.Add(0x14);
            header.Add(0);
            header.Add(attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_VERSION, 0));
            header.Add(attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_VERSION, 1));
            header.Add(attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_COMMAND, 0));
            header.Add(attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_COMMAND, 1));
            // Only the low 16 bits of the count fit; a 300-byte payload gives 0x2C then 0x01.
            header.Add(System.Convert.ToByte(data.Count & 0xFF));
            header.Add(System.Convert.ToByte((data.Count >> 8) & 0xFF));
            header.Add(attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_ADDRESS, 0));
            header.Add(attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_ADDRESS, 1));
            header.Add(attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_ADDRESS, 2));
            header.Add(attributes.GetAsByte(LayerAttributes.typeConfig, CONFIG_ADDRESS, 3));
            header.Add(System.Convert.ToByte(crcValue & 0xFF));
            header.Add(System.Convert.ToByte((crcValue >> 8) & 0xFF));
            header.Add(System.Convert.ToByte((crcValue >> 16) & 0xFF));
            header.Add(System.Convert.ToByte((crcValue >> 24) & 0xFF));
            header.Add(0);
            header.Add(0);
            header.Add(0);
            header.Add(0);

            //insert header
            data.InsertRange(0, header);
        }

        /// <summary>
        /// Left empty, so responses reach the layer above without any header being checked or
        /// removed.
        /// </summary>
        override protected void RemoveData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
        {
        }

        override protected void CheckAttributes(LayerAttributes layerAttributes)
        {
            if (layerAttributes.Contains(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) && layerAttributes.Get(LayerAttributes.typeConfig, CONFIG_SKIP_LAYER) == "true")
            {
                return;
            }

            IsConfigurationExisting(layerAttributes, CONFIG_VERSION);
            IsConfigurationExisting(layerAttributes, CONFIG_COMMAND);
            IsConfigurationExisting(layerAttributes, CONFIG_ADDRESS);
        }

        /// <summary>
        /// Rebuilds the 256-entry lookup table on every call. Each byte value is shifted left
        /// through eight bit steps, with the constant XORed in whenever the top bit is set. The
        /// buffer is then folded into a 32-bit register.
        /// </summary>
        private uint CalculateCrc32(byte[] buffer, ushort startindex, int length)
        {
            UInt32[] crc_tbl = new UInt32[256];
            UInt32 crc = 0x04C11DB7;

            /* create new table 1 byte at a time */
            for (uint nByte = 0; nByte < 0x100; ++nByte)
            {
                UInt32 thisRemainder = nByte << 24;
                for (uint bit = 8; bit > 0; --bit)
                {
                    if ((thisRemainder & 0x80000000) != 0x00)
                        thisRemainder = (thisRemainder << 1) ^ crc;
                    else
                        thisRemainder = (thisRemainder << 1);
                }
                crc_tbl[nByte] = thisRemainder;
            }

            // The register starts from this seed, and no final XOR or reflection is applied, so
            // the result is the register value after the last byte. With length 0 the seed is
            // returned unchanged.
            UInt32 crcValue = 0x12345678;
            for (uint counter = startindex; counter < startindex + length; ++counter)
            {
                // Shifts the register left by one byte and ORs in the next byte. It then XORs the
                // table entry picked by the byte shifted out; crcValue >> 24 is always 0 to 255,
                // so the index stays in range.
                crcValue = (crcValue << 8 | buffer[counter]) ^ crc_tbl[(crcValue >> 24)];
            }
            return crcValue;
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
