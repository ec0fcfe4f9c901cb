using System;
using System.Collections.Generic;
using System.Globalization;

namespace FirmwareInterface
{
    /// <summary>
    /// A named message to or from a board: the name, then its parameters in order. On the wire a
    /// message is one line, the name and each parameter followed by ';' (for example "set;P;1;").
    /// </summary>
    public class Message
    {
        /// <summary>
        /// The name of the reply that ends every command.
        /// </summary>
        public static readonly string DoneName = "done";

        public Message(string name)
        {
            Name = name;
            Parameters = new List<MessageParameter>();
        }

        public string Name { get; set; }

        public List<MessageParameter> Parameters { get; private set; }

        public void AppendInteger(int value)
        {
            Parameters.Add(new IntParameter(value));
        }

        public void AppendDouble(double value)
        {
            Parameters.Add(new DoubleParameter(value));
        }

        public void AppendChar(char value)
        {
            Parameters.Add(new CharParameter(value));
        }

        public void AppendHex32(uint value)
        {
            Parameters.Add(new Hex32Parameter(value));
        }

        /// <summary>
        /// Integers read as doubles too.
        /// </summary>
        public double GetDouble(int index)
        {
            MessageParameter p = Parameters[index];
            if (p is IntParameter)
                return (p as IntParameter).Value;
            return (p as DoubleParameter).Value;
        }

        public int GetInteger(int index)
        {
            MessageParameter p = Parameters[index];
            if (p is Hex32Parameter)
                return (int)(p as Hex32Parameter).Value;
            return (p as IntParameter).Value;
        }

        /// <summary>
        /// A number that came as an integer reads as the character of that code.
        /// </summary>
        public char GetChar(int index)
        {
            MessageParameter p = Parameters[index];
            if (p is IntParameter)
                return (char)(p as IntParameter).Value;
            return (p as CharParameter).Character;
        }

        public uint GetHex32(int index)
        {
            MessageParameter p = Parameters[index];
            if (p is IntParameter)
                return (uint)(p as IntParameter).Value;
            return (p as Hex32Parameter).Value;
        }

        /// <summary>
        /// The wire form: "name;p1;p2;".
        /// </summary>
        public override string ToString()
        {
            string text = Name + ";";
            foreach (MessageParameter p in Parameters)
                text += p.ToString() + ";";
            return text;
        }

        /// <summary>
        /// Reads one line of the wire form. A single non-digit character is a CharParameter, "0x"
        /// starts a Hex32Parameter, a number with '.' or an exponent is a DoubleParameter, and any
        /// other number an IntParameter.
        /// </summary>
        public static Message Parse(string line)
        {
            string[] fields = line.Trim().TrimEnd(';').Split(';');
            Message message = new Message(fields[0]);
            for (int i = 1; i < fields.Length; i++)
                message.Parameters.Add(MessageParameter.Parse(fields[i]));
            return message;
        }
    }

    public abstract class MessageParameter
    {
        public static MessageParameter Parse(string text)
        {
            int i;
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return new Hex32Parameter(uint.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            if (text.Length == 1 && !char.IsDigit(text[0]))
                return new CharParameter(text[0]);
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                return new IntParameter(i);
            return new DoubleParameter(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
        }
    }

    public class IntParameter : MessageParameter
    {
        public IntParameter(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class CharParameter : MessageParameter
    {
        public CharParameter(char character)
        {
            Character = character;
        }

        public char Character { get; private set; }

        public override string ToString()
        {
            return Character.ToString();
        }
    }

    public class DoubleParameter : MessageParameter
    {
        public DoubleParameter(double value)
        {
            Value = value;
        }

        public double Value { get; private set; }

        /// <summary>
        /// Round-trip format, always with a '.' or an exponent so it reads back as a double.
        /// </summary>
        public override string ToString()
        {
            string text = Value.ToString("R", CultureInfo.InvariantCulture);
            if (text.IndexOfAny(new char[] { '.', 'E', 'N', 'I' }) < 0)
                text += ".0";
            return text;
        }
    }

    public class Hex32Parameter : MessageParameter
    {
        public Hex32Parameter(uint value)
        {
            Value = value;
        }

        public uint Value { get; private set; }

        public override string ToString()
        {
            return "0x" + Value.ToString("X8", CultureInfo.InvariantCulture);
        }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }

    public delegate void MessageReceivedEventHandler(object sender, MessageEventArgs e);

    public delegate void DataTrafficEventHandler(object sender, DataTrafficEventArgs e);
}
