/*
 * Groups six public fields in a value type, so assigning one copies every field, with
 * DestinationFile copied as a string reference.
 */
namespace Gen2Controller
{
	public struct StartDataAcquisitionOptions
	{
		public bool OK;
		public bool RecordPressures;
		public bool RecordTemperatures;
		public bool RecordInstrument;
		public bool RecordCarrierStates;
		public string DestinationFile;
	}
}
