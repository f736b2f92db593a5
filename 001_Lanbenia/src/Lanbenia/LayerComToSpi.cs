/*
 * Frames outgoing data with a 4-byte header, and on incoming data checks that header and strips
 * it. The header is the characters 'N' and 'T' followed by the payload length as a big-endian
 * 16-bit value. This layer has no configuration and no attribute checks.
 */
using System;
using System.Collections.Generic;

namespace Lanbenia
{
    class LayerComToSpi : Layer
    {
        public LayerComToSpi(short layerId)
            : base(layerId, LAYER_NAME)
        {
        }

        public static string INFO_DATALENGTH = "dataLength";
        public static string LAYER_NAME = "LayerComToSpi";

        override protected void CheckAttributes(LayerAttributes layerAttributes)
        {
        }

        override protected void SetConfiguration(ConfigurationValues config)
        {
        }

        override protected ConfigurationTypes GetConfiguration()
        {
            return null;
        }

        /// <summary>
        /// Only the low 16 bits of the payload count are written, high byte first; a 3-byte payload
        /// gets 'N', 'T', 0x00, 0x03.
        /// </summary>
        override protected void AddData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
        {
            byte[] header = new byte[4];

            header[0] = System.Convert.ToByte('N');
            header[1] = System.Convert.ToByte('T');
            header[2] = System.Convert.ToByte((data.Count & 0xFF00) >> 8);
            header[3] = System.Convert.ToByte(data.Count & 0xFF);

            //insert header
            data.InsertRange(0, header);
        }

        override protected void RemoveData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
        {
            if (data.Count < 4)
            {
                throw new LanbeniaException("data length is " + data.Count + " but should be 4 or more");
            }

            // The length is read big-endian from bytes 2 and 3, before the marker check runs.
            ushort datalength = System.Convert.ToUInt16((data[2] << 8) | data[3]);

            //start checks
            if (data[0] != 'N' || data[1] != 'T')
            {
                throw new LanbeniaException("first two bytes of message are " + data[0].ToString("X2") + " " + data[1].ToString("X2") + " but should be 0x4E54");
            }

            data.RemoveAt(0);
            data.RemoveAt(0);

            // After the two marker bytes are dropped, the two length bytes are still in front, so
            // the payload count is data.Count - 2. For 'N','T',0x00,0x03,a,b,c that gives 5 - 2 =
            // 3, which matches.
            if (datalength == data.Count - 2)
            {
                stackAttributes[LayerId].Set(LayerAttributes.typeInfo, INFO_DATALENGTH, datalength.ToString());
            }
            else
            {
                throw new LanbeniaException("data length is " + (data.Count - 2) + " but should be " + datalength);
            }

            //delete proprietary information from data
            data.RemoveAt(0);
            // Once the checked length is stored as this layer's info, the length bytes go too,
            // leaving only the payload.
            data.RemoveAt(0);
        }
    }
}
