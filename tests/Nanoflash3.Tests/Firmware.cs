/*
 * Writes small firmware files for the tests and returns their paths. Fw writes a 256-byte zeroed
 * header followed by chunks built by Chunk, and Img writes a raw image. Both take their data from
 * Block, so the CRC chunk in Fw is computed over exactly the bytes the write chunks carry.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller;

namespace Nanoflash3.Tests
{
    /// <summary>Small firmware files in the formats the library reads (.fw chunks, .img dataflash image).</summary>
    public static class Firmware
    {
        static byte[] Chunk(ushort command, int number, byte[] data)
        {
            // The last four header bytes are the command and the number, each big-endian: command
            // 0x733D with number 3 ends in 73 3D 00 03.
            var chunk = new List<byte> { 0, 8, 2, 0, (byte)(command >> 8), (byte)command, (byte)(number >> 8), (byte)number };
            chunk.AddRange(data);
            return chunk.ToArray();
        }

        /// <summary>
        /// Byte i is i*7+n cut to 8 bits, so block 1 starts 1, 8, 15 and each block differs from
        /// the others by its offset n.
        /// </summary>
        public static byte[] Block(int n) { return Enumerable.Range(0, 1024).Select(i => (byte)(i * 7 + n)).ToArray(); }

        /// <summary>256 bytes of file header, then survey (product code), progress, erase, blocks, CRC, end.</summary>
        public static string Fw(string path, uint productCode, int blocks = 3, bool goodCrc = true)
        {
            var file = new List<byte>(new byte[256]);
            file.AddRange(Chunk(Device.CmdSurvey, 4, new[] { (byte)(productCode >> 24), (byte)(productCode >> 16), (byte)(productCode >> 8), (byte)productCode }));
            file.AddRange(Chunk(0x733D, 3, new[] { (byte)' ', (byte)'1', (byte)'0' }));
            file.AddRange(Chunk(Device.CmdErase, 0, new byte[0]));
            for (int n = 0; n < blocks; n++) file.AddRange(Chunk(Device.CmdWrite, n, Block(n)));
            // With goodCrc false the lowest bit is flipped, so the stored CRC no longer matches
            // the blocks.
            uint crc = Device.Crc32(Enumerable.Range(0, blocks).SelectMany(Block)) ^ (goodCrc ? 0u : 1u);
            file.AddRange(Chunk(Device.CmdCrc, 4, new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }));
            file.AddRange(Chunk(0x55AA, 0, new byte[0]));
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        /// <summary>A dataflash image: 55 AA at 510, the second block all 0xFF (not written).</summary>
        public static string Img(string path, int blocks = 3)
        {
            byte[] image = Enumerable.Range(0, blocks).SelectMany(Block).ToArray();
            image[510] = 0x55; image[511] = 0xAA;
            // Needs at least two blocks, since bytes 1024 to 2047 are overwritten.
            for (int i = 1024; i < 2048; i++) image[i] = 0xFF;
            File.WriteAllBytes(path, image);
            return path;
        }
    }
}
