/*
 * Parses Intel HEX text into blocks of 16-bit words, which BootInterface.Program then sends. Load
 * walks the records while tracking the extended linear address. It routes each data record's words
 * through GetBlock and AppendData, which split the data across fixed windows of MaxBlockSize
 * words. StartAddress and EndAddress track the overall range. The static parse helpers are also
 * used by the boot-file loaders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace FirmwareInterface
{
    public class HexFile
    {
        /// <summary>
        /// There is no validation: digits map to 0-9, and any other character is lower-cased and
        /// counted from 'a', so 'F' gives 15.
        /// </summary>
        public static uint ParseHex(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return (uint)c - '0';
            }
            c = Char.ToLowerInvariant(c);
            return (uint)(c - 'a' + 10);
        }

        /// <summary>
        /// Two hex digits, high digit first: "1F" gives 1*16+15 = 31.
        /// </summary>
        public static uint ParseByte(string s, int position)
        {
            return ParseHex(s[position]) * 16 + ParseHex(s[position + 1]);
        }

        public static uint ParseUInt16(string s, int position)
        {
            return (ParseByte(s, position) << 8) | ParseByte(s, position + 2);
        }

        /// <summary>
        /// Big-endian across eight hex digits.
        /// </summary>
        public static uint ParseUInt32(string s, int position)
        {
            return (ParseByte(s, position) << 24) | (ParseByte(s, position + 2) << 16) | (ParseByte(s, position + 4) << 8) | (ParseByte(s, position + 6));
        }


        public List<HexFileBlock> Blocks = new List<HexFileBlock>();
        public uint StartAddress;
        public uint EndAddress;

        private HexFile()
        {
            // Starting at the extremes lets the first data record set both bounds through Min and
            // Max.
            StartAddress = 0xffffffff;
            EndAddress = 0;
        }



        /// <summary>
        /// Returns the first block whose window contains address; a window starts at the block's
        /// StartAddress and spans MaxBlockSize words. If none does, it creates and registers a new
        /// block starting exactly at address.
        /// </summary>
        public HexFileBlock GetBlock(uint address)
        {
            foreach (var b in Blocks)
            {
                if (b.CanContainsAddress(address))
                    return b;
            }
            HexFileBlock newb = new HexFileBlock(address);
            Blocks.Add(newb);
            return newb;
        }

        public static HexFile Load(string path)
        {
            HexFile file = new HexFile();
            string[] lines = File.ReadAllLines(path);
            bool EOF = false;
            uint extendedLinearAddress = 0;
            // 256 words hold any record, since the one-byte length allows at most 255 bytes, or
            // 127 words.
            ushort[] tempData = new ushort[256];
            for (int i = 0; i < lines.Length && !EOF; i++)
            {
                string line = lines[i];
                if (String.IsNullOrEmpty(line) || line[0] != ':')
                {
                    continue;
                }
                // Read all the fields
                uint recordLength = HexFile.ParseByte(line, 1);
                uint loadOffset = HexFile.ParseUInt16(line, 3);
                uint recordType = HexFile.ParseByte(line, 7);
                // Data bytes are paired big-endian into words, four characters per word starting
                // at character 9. An odd final byte is dropped.
                for (int j = 0; j < recordLength / 2; j++)
                {
                    tempData[j] = (ushort)(HexFile.ParseByte(line, 9 + j * 4) * 256 + HexFile.ParseByte(line, 9 + j * 4 + 2));
                }

                switch (recordType)
                {
                    case 0: // Data record
                        // save it to a file block
                        for (uint p = 0; p < recordLength / 2; )
                        {

                            // The loop repeats until every word is placed, because AppendData may
                            // stop at a window end and the rest then goes to another block. The
                            // address is loadOffset plus extendedLinearAddress plus the word index
                            // p, so offset 0x0100 under extended address 0x10000 starts at
                            // 0x10100.
                            var block = file.GetBlock(loadOffset + p + extendedLinearAddress);
                            p += block.AppendData(loadOffset + extendedLinearAddress + p, tempData, p, (recordLength / 2 - p));
                        }
                        file.StartAddress = Math.Min(file.StartAddress, loadOffset + extendedLinearAddress);
                        // EndAddress adds the record length counted in bytes.
                        file.EndAddress = Math.Max(file.EndAddress, loadOffset + extendedLinearAddress + recordLength);
                        break;
                    case 1: // End of file record
                        // Setting this stops the loop, so lines after the end record are never
                        // read.
                        EOF = true;
                        break;
                    case 4: // extended linear address record
                        // The first data word becomes the upper 16 bits, so data 0001 gives
                        // 0x10000.
                        extendedLinearAddress = ((uint)tempData[0]) << 16;
                        break;
                    default:
                        // Any other record type, such as segment address records, aborts loading
                        // with HexParserException.
                        throw new HexParserException();
                }
            }
            return file;
        }
    }

    public class HexFileBlock
    {
        public ushort[] Data;
        private uint startAddress;
        public uint StartAddress
        {
            get
            {
                return startAddress;
            }
        }
        private uint blockLength;
        public uint EndAddress
        {
            get
            {
                return startAddress + blockLength;
            }
        }
        public uint BlockLength
        {
            get
            {
                return blockLength;
            }
        }
        /// <summary>
        /// Shared by all blocks and read both when sizing new blocks and in CanContainsAddress.
        /// Changing it affects later blocks and the window checks of existing ones.
        /// </summary>
        public static int MaxBlockSize = 512;

        public HexFileBlock(uint startAddress)
        {
            Data = new ushort[MaxBlockSize];
            this.startAddress = startAddress;
            this.blockLength = 0;
        }

        public bool CanContainsAddress(uint address)
        {
            return address >= startAddress && (address < startAddress + MaxBlockSize);
        }

        // Appends data and returns the number of bytes which are set
        public uint AppendData(uint address, ushort[] data, uint startData, uint dataLength)
        {

            // Copies only up to the window end and returns the number of words copied. blockLength
            // becomes the end of this copy, not the largest end seen so far. With a block starting
            // at 0x1000 and address 0x11F0, 32 words give min(32, 16) = 16, and Load places the
            // other 16 in a new block at 0x1200.
            uint length = (uint)Math.Min(dataLength, startAddress + MaxBlockSize - address);
            Array.Copy(data, startData, Data, address - startAddress, length);
            blockLength = address - startAddress + length;
            return length;
        }
    }
}
