namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// Undefined is first, so it has the value 0 and is the default.
	/// </summary>
	public enum C1ProtocolStepType
	{
		Undefined,
		Capture,
		Harvest,
		Flowthrough,
		Mix,
		Backload,
		Script,
		Eject,
		Neutralize,
		Prime,

		// Names other files use. An alias stands for the member above it means; the rest are
		// step and reagent kinds the C1 templates do not use.
		None = Undefined,
		LOAD = Capture,
		Load = Capture,
		CAPTURE = Flowthrough,
		FlowThrough = Flowthrough,
		FlowthroughWash = Flowthrough,
		COCAPTURE = Mix,
		HARVEST = Harvest,
		NEUTRALIZE = Neutralize,
		Priming = Prime,
		addPlateSealing = 10,
		User,
		Chip,
		LoadCell,
		Heat,
		InletWash,
		Unload,
		Macro,
		Image,
		Filler,
		RegeneratePassivationAgent,
		Wash,
		Incubate,
		Custom,
		Reagent,
		Sample,
		NeutralizeHazardous,
		Reagentless,
		StandardPurge,
		BulkFluid,
		LoadArray,
		LoadCarryover,
		LoadIntraLayerFluid,
		Sonication
	}
}
