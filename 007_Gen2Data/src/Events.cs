using System;
using System.Collections.Generic;

namespace Gen2Data {
	/// <summary>
	/// Represents a single event record with no specific value.
	/// </summary>
	public class TextEventRecord {
		public long Time;
		public string Description;
	}

	/// <summary>
	/// Represents an event record that is either true or false.
	/// </summary>
	public class BooleanStateEventRecord {
		public long Time;
		public bool State;
	}

	/// <summary>
	/// FloatEventRecord is a struct, unlike the two record classes, so it is copied on assignment
	/// and its Time defaults to zero.
	/// </summary>
	public struct FloatEventRecord {
		public long Time;
		public float Value;
	}

	/// <summary>
	/// Callers should read GetNames and GetValues together and match entries by index.
	/// </summary>
	public interface IMultiFloatItemConverter {
		string Name { get; }
		List<string> GetNames();
		float[] GetValues();
		Int64 Tick { get; }
	}
}
