/*
 * Reads firmware images stored as text lines of space-separated hex bytes, parsed through
 * HexFile.ParseByte. BootHexFile pairs the bytes into little-endian 16-bit words, takes the entry
 * address from the header words and keeps the rest as Data. OldBootHexFile keeps every byte as it
 * is. Both fill a fixed buffer of 512K elements before copying out the exact length read.
 */
using System;
using System.Linq;
using System.IO;

namespace FirmwareInterface
{
    // Represents a .hex file
    public class BootHexFile
    {
        public ushort[] Data;
        public uint EntryAddress;

        public static BootHexFile Load(string path)
        {
            BootHexFile f = new BootHexFile();
            ushort[] tempData = new ushort[512 * 1024];
            int currentLength = 0;
            using (StreamReader r = new StreamReader(path))
            {
                while (!r.EndOfStream)
                {
                    string line = r.ReadLine();
                    // Lines shorter than three characters, such as blank ones, carry no byte field
                    // and are skipped.
                    if (line.Length < 3)
                        continue;
                    // Each step consumes two three-character byte fields (two hex digits plus a
                    // separator), and the first is the low byte, so "34 12 " yields 0x1234.
                    for (int i = 0; i < line.Length; i += 6)
                    {
                        ushort first = (ushort)HexFile.ParseByte(line, i);
                        ushort second = (ushort)HexFile.ParseByte(line, i + 3);
                        second <<= 8;
                        second |= first;
                        tempData[currentLength] = second;
                        currentLength++;
                    }
                }
            }

            // Words 9 and 10 hold the entry address, high word first. Words 0 to 10 are header and
            // are left out of Data, so the file must yield at least 11 words.
            uint entryAddress = tempData[9];
            entryAddress <<= 16;
            entryAddress |= tempData[10];
            f.EntryAddress = entryAddress;

            f.Data = new ushort[currentLength - 11];
            Array.Copy(tempData, 11, f.Data, 0, currentLength - 11);

            return f;
        }
    }

    // old bootHexFile (from PIC30)
    public class OldBootHexFile
    {
        public byte[] Data;

        public static OldBootHexFile Load(string path)
        {
            OldBootHexFile f = new OldBootHexFile();
            byte[] tempData = new byte[512 * 1024];
            int currentLength = 0;
            using (StreamReader r = new StreamReader(path))
            {
                while (!r.EndOfStream)
                {
                    string line = r.ReadLine();
                    if (line.Length < 3)
                        continue;
                    // One byte per three-character field, with no pairing into words.
                    for (int i = 0; i < line.Length; i += 3)
                    {
                        tempData[currentLength] = (byte)HexFile.ParseByte(line, i);
                        currentLength++;
                    }
                }
            }

            f.Data = new byte[currentLength];
            Array.Copy(tempData, f.Data, currentLength);
            return f;
        }
    }
}
