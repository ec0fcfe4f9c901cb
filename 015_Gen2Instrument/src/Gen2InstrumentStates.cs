namespace Gen2Instrument
{
	/// <summary>
	/// Overall instrument lifecycle driven by Gen2InstrumentEvents.
	/// </summary>
	public enum Gen2InstrumentStates
	{
		Off,
		Booting,
		ShuttingDown,
		Ready,
		MajorError,
		// Names the controller uses for the same states.
		Normal = Ready,
		Error = MajorError,
		Failed = MajorError,
		Startup = Booting,
		SelfCalibrating = Booting,
		Connecting = Booting
	}

	public enum Gen2InstrumentEvents
	{
		BootDone,
		WakeUp,
		ShutdownDone,
		MajorError,
		/// <summary>
		/// The instrument is shutting itself down.
		/// </summary>
		AutoShuttingDown,
		// The touch button woke the instrument.
		UserInputStart = WakeUp
	}
}
