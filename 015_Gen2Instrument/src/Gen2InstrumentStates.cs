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
		/// Raised with BootDone: the controller starts its boot-time self-test on it.
		/// </summary>
		AutoShuttingDown = BootDone,
		// The touch button woke the instrument.
		UserInputStart = WakeUp
	}
}
