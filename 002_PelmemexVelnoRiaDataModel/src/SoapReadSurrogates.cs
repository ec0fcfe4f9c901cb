// Lets chip run (.bml) and container files, which are SOAP, be read on Mono. Mono's SOAP reader
// (1) completes every DateTime it reads through DateTime's ISerializable constructor with no
// data, which throws, and (2) loses the references (arrays, strings) held by structs that sit
// in arrays, e.g. the chamber mappings of ChipDefinition.ChamberInfo.BlockInfo. With this
// selector on the reading formatter, a DateTime already read is kept and such structs are
// filled from the values read. Files are written as before.
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
	internal class SoapReadSurrogates : ISurrogateSelector, ISerializationSurrogate
	{
		private ISurrogateSelector next;

		public static ISurrogateSelector Selector()
		{
			return new SoapReadSurrogates();
		}

		public void ChainSelector(ISurrogateSelector selector) { next = selector; }
		public ISurrogateSelector GetNextSelector() { return next; }

		public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
		{
			selector = this;
			if (type == typeof(DateTime) || IsStructWithReferences(type))
				return this;
			selector = null;
			return null;
		}

		private static bool IsStructWithReferences(Type type)
		{
			if (!type.IsValueType || type.IsPrimitive || type.IsEnum)
				return false;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!f.IsNotSerialized && !f.FieldType.IsValueType)
					return true;
			}
			return false;
		}

		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			throw new NotSupportedException("Only used for reading.");
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			if (info == null)
				return obj;
			if (obj is DateTime)
				return new DateTime(info.GetInt64("ticks"));
			Type type = obj.GetType();
			foreach (SerializationEntry e in info)
			{
				FieldInfo f = type.GetField(e.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f == null)
					continue;
				if (f.FieldType.IsEnum && e.Value is string)
					f.SetValue(obj, Enum.Parse(f.FieldType, (string)e.Value));
				else
					f.SetValue(obj, info.GetValue(e.Name, f.FieldType));
			}
			return obj;
		}
	}
}
