/*
 * Converts text to and from numbers, one per character, by raising each character code to a fixed
 * power modulo a fixed number, using one multiplication per step. Scheme2 produces 16-bit values
 * and Scheme1 produces 32-bit values. The Scheme enum selects between them for file I/O:
 * VelnoriaScheme maps to Scheme2 and TopazScheme to Scheme1. Files from WriteEncodedFile have no
 * header, so the same scheme must be passed to ReadEncodedFile to read them back.
 */
using System;
using System.IO;

namespace Gen2Controller
{
    /// <summary>
    ///  This class encodes/decodes strings for the Gen2 System
    /// </summary>
    public class Cipher
    {
        public static void EncodeString(string input, ref ushort[] output)
        {
            // Replaces whatever array the caller passed with a new one holding one encoded value
            // per character, so an empty string yields an empty array.
            output = new ushort[input.Length];
            for (int i = 0; i < input.Length; ++i )
            {
                output[i] = Scheme2.Encode(input[i]);
            }
        }

        public static void DecodeString(ushort[] input, ref string output)
        {
            for(int i = 0;i<input.Length;++i)
            {
                // Appends to the caller's existing string rather than replacing it, and string
                // concatenation treats a null output as empty.
                output = output + Scheme2.Decode(input[i]);
            }
        }

        public static void EncodeString(string input, ref uint[] output)
        {
            output = new uint[input.Length];
            for (int i = 0; i < input.Length; ++i)
            {
                output[i] = Scheme1.Encode(input[i]);
            }
        }

        public static void DecodeString(uint[] input, ref string output)
        {
            for (int i = 0; i < input.Length; ++i)
            {
                output = output + Scheme1.Decode(input[i]);
            }
        }

        public enum Scheme { TopazScheme = 0, VelnoriaScheme = 1 };


        public static void WriteEncodedFile(string input, string outputFilePath, Scheme scheme)
        {
            // FileMode.Create truncates any existing file. BinaryWriter writes little-endian, so
            // each character takes 2 bytes under VelnoriaScheme and 4 bytes under TopazScheme.
            FileStream fs = new FileStream(outputFilePath, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);

            for (int i = 0; i < input.Length; ++i)
            {
                char ch = input[i];
                if (scheme == Scheme.VelnoriaScheme)
                {
                    UInt16 val = Scheme2.Encode(ch);
                    bw.Write(val);
                }
                else if (scheme == Scheme.TopazScheme)
                {
                    UInt32 val = Scheme1.Encode(ch);
                    bw.Write(val);
                }
            }
            bw.Close();
            fs.Close();
        }


        public static string ReadEncodedFile(string filepath, Scheme scheme)
        {
            // This overload opens the file and closes it after reading, while the FileStream
            // overload leaves closing the stream to its caller.
            FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            string ret = ReadEncodedFile(fs, scheme);
            fs.Close();
            return ret;
        }

        
        public static string ReadEncodedFile(FileStream fs, Scheme scheme)
        {
            BinaryReader br = new BinaryReader(fs);
            string output = "";
            string block = "";
            bool keepGoing = true;

            while (keepGoing)
            {
                // Characters are gathered in blocks of up to 256 before being appended to the
                // output. The inner loop stops as soon as a read fails, and the outer loop then
                // appends the partial block and exits.
                for (int i = 0; i < 256 && keepGoing != false;++i)
                {
                    if (scheme == Scheme.VelnoriaScheme)
                    {
                        try
                        {
                            UInt16 val = br.ReadUInt16();
                            char ch = Scheme2.Decode(val);
                            block = block + ch;
                        }
                        catch(EndOfStreamException)
                        { 
                            // Any failure ends reading, including trailing bytes too few for a
                            // whole value, and the text decoded so far is returned without an
                            // error.
                            keepGoing = false;
                        }
                        catch
                        {
                            keepGoing = false;
                        }
                    }
                    else if (scheme == Scheme.TopazScheme)
                    {
                        try
                        {
                            UInt32 val = br.ReadUInt32();
                            char ch = Scheme1.Decode(val);
                            block = block + ch;
                        }
                        catch (EndOfStreamException)
                        {
                            keepGoing = false;
                        }
                        catch
                        {
                            keepGoing = false;
                        }
                    }
                }
                output += block;
                block = "";
            }

            return output;
        }

        /// <summary>
        /// Scheme2, is for use in the Velnoria platform. It works modulo 29143: a char of 29143 or
        /// above is written as it is, and no encoded value reaches 29143.
        /// </summary>
        public static class Scheme2
        {
            public static UInt16 Encode(char ch)
            {
                // Codes of 29143 and above are returned unchanged, so a char of 40000 is written
                // as 40000.
                if (ch >= 29143)
                {
                    return ch;
                }
                UInt32 val = 1;

                // Computes ch to the 347th power modulo 29143. Keeping val below 29143 keeps each
                // product under 29143 squared, which fits in UInt32. For example, a ch of 0 gives
                // 0 and a ch of 1 gives 1.
                for (int i = 0; i < 347; ++i)
                {
                    val = ch * val;
                    val = val % 29143;
                }
                val = val % 29143;
                return (UInt16)val;
            }

            public static char Decode(UInt16 ch)
            {
                if (ch >= 29143)
                {
                    return (char)ch;
                }
                UInt32 val = 1;
                // Uses the same loop with exponent 83, and values of 29143 and above pass through
                // unchanged, as in Encode.
                for (int i = 0; i < 83; ++i)
                {
                    val = ch * val;
                    val = val % 29143;
                }
                val = val % 29143;
                return (char)val;
            }
        }

        /// <summary>
        /// Scheme1 is for use with the Topaz platform
        /// </summary>
        public class Scheme1
        {
            public static UInt32 Encode(char ch)
            {
                UInt64 val = 1;

                // Computes ch to the 497th power modulo 110549. A char is at most 65535, below the
                // modulus, and its product with val stays well within UInt64.
                for (int i = 0; i < 497; ++i)
                {
                    val = ch * val;
                    val = val % 110549;
                }
                val = val % 110549;
                return (UInt32)val;
            }

            public static char Decode(UInt32 ch)
            {
                UInt64 val = 1;
                // Uses exponent 221 with the same modulus. The input may be any UInt32, and its
                // product with a val below 110549 still fits in UInt64.
                for (int i = 0; i < 221; ++i)
                {
                    val = ch * val;
                    val = val % 110549;
                }
                val = val % 110549;
                return (char)val;
            }
        }
    }
}
