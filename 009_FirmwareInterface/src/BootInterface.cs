/*
 * Drives a bootloader over a byte transport that subclasses supply through the virtual members,
 * whose base versions do nothing or return defaults. Every 16-bit word travels as three bytes
 * holding bits 0-5, 6-11 and 12-15, and the device echoes each byte back so it can be checked. A
 * command starts with the marker word 0x1F23. Its result is awaited by polling HasCommandCompleted
 * and then read with ReadResponse. Program chains Prepare, then Load and Program for each hex
 * block, and throws a BootInterfaceException subtype at the first failure. lastResponseCode
 * carries the device's detail byte from ReadResponse into those exceptions.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO.Ports;

namespace FirmwareInterface
{
    // Implements the bootloader commands for our model
    public class BootInterface
    {
        public enum BootCommand
        {
            Prepare = 0xF0,
            Program = 0x0F,
            Load = 0x33,
            ToggleTest = 0x85,
            Echo = 0x18
        }

        public enum BootCommandResponse
        {
            Success = 0x10,
            Error = 0x01,
            CommunicationError = 0x02,
            Continue = 0xFF
        }

        protected byte lastResponseCode = 0;

        // default constructor 
        public BootInterface()
        {

        }

        // Virtual section, to be overriden
        public virtual void Boot(int mode)
        { }
        public virtual void Open()
        { }
        public virtual void Close()
        { }
        public virtual void Purge()
        { }
        public virtual void SetReadTimeout(int timeout)
        { }

        public virtual void WriteByte(byte c)
        { }
        public virtual byte ReadByte()
        { return 0; }
        public virtual byte SimpleReadByte()
        { return 0; }

        // Checking section
        public virtual bool HasCommandCompleted()
        { return false; }
        public virtual byte[] ReadBytes(int length)
        { return null; }

        /// <summary>
        /// Sends length words starting at startIndex in the three-byte encoding without waiting. It
        /// then reads all 3*length echoes in one ReadBytes call and throws
        /// UnexceptedResponseException at the first mismatch. Program uses at most 16 words, which
        /// is 48 echoed bytes.
        /// </summary>
        public void WriteWords(ushort[] data, int startIndex, int length)
        {
            byte[] sendedData = new byte[length * 3];
            for (int i = 0; i < length; i++)
            {
                ushort dd = data[i + startIndex];
                byte c;
                c = (byte)(dd & 0x3f);
                sendedData[i * 3] = c;
                WriteByte(c);
                c = (byte)((dd >> 6) & 0x3f);
                sendedData[i * 3 + 1] = c;
                WriteByte(c);
                c = (byte)((dd >> 12) & 0xf);
                sendedData[i * 3 + 2] = c;
                WriteByte(c);
            }
            byte[] buffer = ReadBytes(length * 3);
            for (int i = 0; i < length * 3; i++)
            {
                if (buffer[i] != sendedData[i])
                {
                    throw new UnexceptedResponseException();
                }
            }
        }

        /// <summary>
        /// Lockstep form: each byte is written and its echo read before the next one goes out. For
        /// 0x1F23 the bytes are 0x23, 0x3C and 0x01.
        /// </summary>
        public void WriteWord(ushort word)
        {
            byte c;
            c = (byte)(word & 0x3f);
            WriteByte(c);
            if (ReadByte() != c)
            {
                throw new UnexceptedResponseException();
            }
            c = (byte)((word >> 6) & 0x3f);
            WriteByte(c);
            if (ReadByte() != c)
            {
                throw new UnexceptedResponseException();
            }
            c = (byte)((word >> 12) & 0xf);
            WriteByte(c);
            if (ReadByte() != c)
            {
                throw new UnexceptedResponseException();
            }
        }

        /// <summary>
        /// The high 16 bits go first.
        /// </summary>
        public void WriteAddress(uint address)
        {
            ushort w;
            w = (ushort)((address >> 16) & 0xffff);
            WriteWord(w);
            w = (ushort)(address & 0xffff);
            WriteWord(w);
        }

        /// <summary>
        /// Sends 0x61 and returns as soon as the same byte comes back. The counter is checked after
        /// it is incremented, so this makes 11 tries in all, and a read that throws counts as a
        /// failed try. Purging first keeps stale input from matching the probe.
        /// </summary>
        public void AutoBaudLock()
        {
            int i = 0;
            byte c = 0x61;
            SetReadTimeout(500);
            Purge();
            do
            {
                i++;
                WriteByte(c);
                byte b = 0;
                try
                {
                    b = SimpleReadByte();
                    if (b == c)
                        return;
                }
                catch (Exception) { }
            }
            while (i <= 10);
            throw new AutoBaudLockException();
        }

        public void WriteEntryAddress(uint entryAddress)
        {
            WriteWord(2218);
            WriteAddress(entryAddress);
        }

        public void WriteBootHexFile(BootHexFile h)
        {
            for (int i = 0; i < h.Data.Length; i++)
            {
                ushort w = h.Data[i];
                WriteWord(w);
            }
        }

        /// <summary>
        /// Each of the three reads is triggered by writing a 0 byte. The pieces are joined as
        /// c2&lt;&lt;12 | c1&lt;&lt;6 | c0, the inverse of WriteWord, so 0x01, 0x3C and 0x23 give
        /// 0x1F23.
        /// </summary>
        public virtual ushort ReadWordData()
        {
            WriteByte(0);
            byte c0 = ReadByte();
            WriteByte(0);
            byte c1 = ReadByte();
            WriteByte(0);
            byte c2 = ReadByte();

            UInt32 ret;
            ret = (UInt32)c2;
            ret <<= 6;
            ret |= (UInt32)c1;
            ret <<= 6;
            ret |= c0;
            
            return (ushort)ret;
        }

        #region Commands

        /// <summary>
        /// Expects two words: the 0x1F23 marker, then a word whose high byte is the status and
        /// whose low byte is the detail code. A wrong marker maps to CommunicationError, and any
        /// status other than Success maps to Error. Continue is never returned here.
        /// </summary>
        public virtual BootCommandResponse ReadResponse()
        {
            ushort first, second;
            first = ReadWordData();
            second = ReadWordData();
            if (first != 0x1F23)
                return BootCommandResponse.CommunicationError;
            byte resp = (byte)((second >> 8) & 0xff);
            lastResponseCode = (byte)(second & 0xff);
            if (resp == (byte)BootCommandResponse.Success)
                return BootCommandResponse.Success;
            return BootCommandResponse.Error;
        }

        /// <summary>
        /// The command code goes out as a full word, so Load (0x33) is sent as the bytes 0x33,
        /// 0x00, 0x00.
        /// </summary>
        public virtual void WriteCommand(BootCommand command)
        {
            WriteWord(0x1F23);
            WriteWord((byte)command);
        }

        /// <summary>
        /// Writes the length word and the 32-bit address, then each element of data in turn.
        /// </summary>
        public void WriteProgramBlock(ushort[] data, uint loadAddress, uint length)
        {
            WriteWord((ushort)length);
            WriteAddress(loadAddress);
            for (int i = 0; i < data.Length; i++)
            {
                WriteWord(data[i]);
            }
        }

        public void WriteEndProgramBlock()
        {
            WriteWord(0x0000);
        }

        /// <summary>
        /// Blocks go out one after another with a 200 ms pause after each, and a single zero word
        /// ends the sequence.
        /// </summary>
        public void WriteHexFileProgram(HexFile file)
        {
            foreach (var block in file.Blocks)
            {
                WriteProgramBlock(block.Data, block.StartAddress, block.BlockLength);
                Thread.Sleep(200);
            }
            WriteEndProgramBlock();
        }


        #endregion

        /// <summary>
        /// Polls HasCommandCompleted every 500 ms after an initial 100 ms. It throws
        /// TimeoutBootInterfaceException once more than maxTimeInSeconds has passed. The limit is
        /// checked only between polls, so the real wait can run up to half a second past it.
        /// </summary>
        public void WaitForResponse(int maxTimeInSeconds)
        {
            Thread.Sleep(100); // small delay - to be sure that the expected response time is not immediate
            DateTime start = DateTime.Now;
            while (true)
            {
                if (HasCommandCompleted())
                    return;
                if ((DateTime.Now - start).TotalSeconds > maxTimeInSeconds)
                    throw new TimeoutBootInterfaceException();
                Thread.Sleep(500);
            }
        }

        public void VerifyEcho()
        {
            WriteCommand(BootCommand.Echo);
            WaitForResponse(2);
            BootCommandResponse response = ReadResponse();
            if (response != BootCommandResponse.Success)
            {
                throw new BootInterfaceCommandException(response, lastResponseCode);
            }
        }

        public void Program(HexFile file)
        {
            // Prepare device
            WriteCommand(BootCommand.Prepare);
            // Prepare gets up to three minutes, the longest wait in the sequence.
            WaitForResponse(180);
            // Waiting is in seconds
            BootCommandResponse r = ReadResponse();
            if (r != BootCommandResponse.Success)
            {
                throw new BootInterfaceCommandException(r, lastResponseCode);
            }
            foreach (var block in file.Blocks)
            {
                // Load data in blocks
                WriteCommand(BootCommand.Load);
                WriteWord((ushort)((block.StartAddress >> 16) & 0xffff));
                WriteWord((ushort)(block.StartAddress & 0xffff));
                WriteWord((ushort)block.BlockLength);
                ushort[] data = block.Data;
                // Data is sent in echo-checked chunks of 16 words, so a 40-word block goes out as
                // 16, 16 and 8.
                for (int i = 0; i < block.BlockLength; i += 16)
                {
                    WriteWords(data, i, (int)Math.Min(block.BlockLength - i, 16));
                }
                // A zero 32-bit value, sent as two zero words, follows the data before the wait
                // for the Load response.
                uint a = 0;
                WriteWord((ushort)((a >> 16) & 0xffff));
                WriteWord((ushort)(a & 0xffff));
                WaitForResponse(10);
                r = ReadResponse();
                if (r != BootCommandResponse.Success)
                {
                    throw new BootInterfaceCommandException(r, lastResponseCode);
                }

                // Program data in blocks
                WriteCommand(BootCommand.Program);
                WaitForResponse(60);
                r = ReadResponse();
                if (r != BootCommandResponse.Success)
                {
                    throw new BootInterfaceCommandException(r, lastResponseCode);
                }
            }


        }
    }
}
