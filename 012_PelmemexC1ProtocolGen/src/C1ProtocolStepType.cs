namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// Undefined is first, so it has the value 0 and is the default.
	/// </summary>
	public enum C1ProtocolStepType
	{
		// Names other files use are aliases of the member they mean; the rest are step and reagent
		// kinds the C1 templates do not use. Members stand in value order, each value's own name
		// where Enum.ToString looks first (Mono keeps a sorted declaration order), so ToString and
		// the names built from it (templates, images) give the names below, not an alias.
		None = Undefined,
		Undefined = 0,
		LOAD = Capture,
		Load = Capture,
		Capture = 1,
		Harvest,
		HARVEST = Harvest,
		CAPTURE = Flowthrough,
		FlowThrough = Flowthrough,
		FlowthroughWash = Flowthrough,
		Flowthrough = 3,
		COCAPTURE = Mix,
		Mix = 4,
		Backload,
		Script,
		Eject,
		Neutralize,
		NEUTRALIZE = Neutralize,
		Prime,
		Priming = Prime,
		addPlateSealing,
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
