/*
 * Turns strings into numeric codes and back, one char at a time, using two modular-power schemes:
 * Scheme1 works modulo 110549 and yields UInt32 codes, and Scheme2 works modulo 29143 and yields
 * UInt16 codes. The file methods choose a scheme from the Scheme enum, with VelnoriaScheme using
 * Scheme2 and TopazScheme using Scheme1. The EncodeString and DecodeString overloads choose a
 * scheme by the array type. A file must be read back with the scheme it was written with, because
 * the reader only splits the bytes into 2- or 4-byte values of the chosen width.
 */
using System;
using System.IO;

namespace Pelmemex.VelnoRia.Common
{
    public class Cipher
    {

        public enum Scheme
        {
            TopazScheme,
            VelnoriaScheme
        };

        public class Scheme1
        {
            /// <summary>
            /// Raises ch to the 497th power modulo 110549 in 497 multiply-and-reduce steps.
            /// Reducing after each step keeps b below 110549, so no product exceeds 65535 times
            /// 110549 and all of them fit in a UInt64. For example, Encode(0) gives 0 and Encode(1)
            /// gives 1.
            /// </summary>
            public static UInt32 Encode(char ch)
            {
                UInt64 b = 1;
                UInt64 a = ch;
                UInt64 p = 110549;
                for (UInt64 i = 0; i < 497; i++)
                {
                    b = a * b;
                    b = b % p;
                }

                b = b % p;
                return (UInt32)b;
            }

            /// <summary>
            /// Runs the same loop as Encode, but with 221 steps under the same modulus, and casts
            /// the result to char.
            /// </summary>
            public static char Decode(UInt32 ch)
            {
                UInt64 b = 1;
                UInt64 a = ch;
                UInt64 p = 110549;
                for (UInt64 i = 0; i < 221; i++)
                {
                    b = a * b;
                    b = b % p;
                }

                b = b % p;
                return (char)b;
            }

        }

        /// <summary>
        /// Replaces output with a new array as long as input, holding one Scheme2 code per char; an
        /// empty string gives an empty array.
        /// </summary>
        static public void EncodeString(string input, ref UInt16[] output)
        {

            output = new UInt16[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                output[i] = Scheme2.Encode(input[i]);
            }
        }

        /// <summary>
        /// Appends decoded chars to whatever output already holds instead of replacing it. Pass an
        /// empty string, or null, which concatenation treats as empty, to get only the decoded
        /// text.
        /// </summary>
        public static void DecodeString(UInt16[] input, ref String output)
        {
            for (int i = 0; i < input.Length; i++)
            {
                output += Scheme2.Decode(input[i]);
            }
        }

        /// <summary>
        /// The UInt32 counterpart of the overload above, using Scheme1 codes; DecodeString for
        /// UInt32 arrays appends in the same way.
        /// </summary>
        static public void EncodeString(string input, ref UInt32[] output)
        {
            output = new UInt32[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                output[i] = Scheme1.Encode(input[i]);
            }
        }


        public static void DecodeString(UInt32[] input, ref String output)
        {
            for (int i = 0; i < input.Length; i++)
            {
                output += Scheme1.Decode(input[i]);
            }
        }


        /// <summary>
        /// VelnoriaScheme writes 2 bytes per char and TopazScheme writes 4, so a 10-char string
        /// makes a 20- or 40-byte file. Any other scheme value writes nothing and leaves an empty
        /// file. FileMode.Create overwrites an existing file.
        /// </summary>
        public static void WriteEncodedFile(string input, String outputFilePath, Cipher.Scheme scheme)
        {
            FileStream fs = new FileStream(outputFilePath, FileMode.Create);
            BinaryWriter binWriter = new BinaryWriter(fs);
            for (int i = 0; i < input.Length; i++)
            {
                char ch = input[i];

                if (scheme == Cipher.Scheme.VelnoriaScheme)
                {
                    UInt16 c = Cipher.Scheme2.Encode(ch);
                    binWriter.Write(c);
                }
                else if (scheme == Cipher.Scheme.TopazScheme)
                {
                    UInt32 c = Cipher.Scheme1.Encode(ch);
                    binWriter.Write(c);
                }
            }
            binWriter.Close();
            fs.Close();
        }

        /// <summary>
        /// Opens the file read-only and passes the stream to the overload below, which does the
        /// decoding.
        /// </summary>
        public static String ReadEncodedFile(String filepath, Cipher.Scheme scheme)
        {
            FileStream fs = new FileStream(filepath, FileMode.Open, System.IO.FileAccess.Read);
            String output = ReadEncodedFile(fs, scheme);
            fs.Close();
            return output;
        }
        /// <summary>
        /// Reads values in batches of 256 until the stream ends. The first read past the end throws
        /// EndOfStreamException, which clears the loop flag. The rest of that batch's reads throw
        /// and are caught the same way, and then the collected chars are appended. A trailing byte
        /// count too short for a whole value also ends reading and is dropped. An empty file
        /// returns an empty string.
        /// </summary>
        public static String ReadEncodedFile(FileStream fs, Cipher.Scheme scheme)
        {

            BinaryReader binWriter = new BinaryReader(fs);
            String outputBuffer = "";
            String output = "";
            bool done = true;
            while (done)
            {
                for (int i = 0; i < 256; i++)
                {
                    if (scheme == Cipher.Scheme.VelnoriaScheme)
                    {
                        try
                        {
                            UInt16 c = binWriter.ReadUInt16();
                            char ch = Cipher.Scheme2.Decode(c);
                            outputBuffer += ch;
                        }
                        catch (EndOfStreamException)
                        {
                            done = false;
                        }
                    }
                    else if (scheme == Cipher.Scheme.TopazScheme)
                    {
                        try
                        {
                            UInt32 c = binWriter.ReadUInt32();
                            char ch = Cipher.Scheme1.Decode(c);
                            outputBuffer += ch;
                        }
                        catch (EndOfStreamException)
                        {
                            done = false;
                        }
                    }
                }
                output += outputBuffer;
                outputBuffer = "";
            }
            return output;
        }
        public static class Scheme2
        {


            /// <summary>
            /// Works modulo 29143, so every result fits in a UInt16. A char of 29143 or above has
            /// no place below the modulus and is written as it is; no encoded value reaches 29143.
            /// </summary>
            public static UInt16 Encode(char ch)
            {
                if (ch >= 29143)
                {
                    return ch;
                }
                UInt64 b = 1;
                UInt64 a = ch;
                UInt64 p = 29143;
                for (UInt64 i = 0; i < 347; i++)
                {
                    b = a * b;
                    b = b % p;
                }

                b = b % p;
                return (UInt16)b;
            }

            /// <summary>
            /// Passes values of 29143 or above through unchanged, as Encode does. Otherwise it
            /// raises the code to the 83rd power modulo 29143, using the same multiply-and-reduce
            /// loop that Encode runs for 347 steps.
            /// </summary>
            public static char Decode(UInt16 ch)
            {
                if (ch >= 29143)
                {
                    return (char)ch;
                }

                UInt64 b = 1;
                UInt64 a = ch;
                UInt64 p = 29143;
                for (UInt64 i = 0; i < 83; i++)
                {
                    b = a * b;
                    b = b % p;
                }

                b = b % p;
                return (char)b;

            }

        }
    }
}
