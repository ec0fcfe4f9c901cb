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
		MajorError
	}

	public enum Gen2InstrumentEvents
	{
		BootDone,
		WakeUp,
		ShutdownDone,
		MajorError
	}
}
