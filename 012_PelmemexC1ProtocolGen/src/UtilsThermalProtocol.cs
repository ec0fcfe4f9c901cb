/*
 * Builds incubation thermal protocols with one segment that runs once and holds a single slice:
 * one at a given temperature, and one that holds the previous step's temperature or falls back to
 * SystemDefaults.RoomTemperature.
 */
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.C1.ProtocolGen
{
	public static class UtilsThermalProtocol
	{
		
		
		public static ProtocolModelTemplate GetSingleStepThermalProtocolModelTemplate(int duration, double temp)
		{
			ProtocolModelTemplate template = new ProtocolModelTemplate();
			template.Name = "Incubation";
			ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate();
			segment.Name = "Incubation";
			// Setting minimum, maximum and current repeats all to 1 pins the segment to exactly
			// one run.
			segment.MinRepeats = 1;
			segment.MaxRepeats = 1;
			segment.Repeat = 1;
			ProtocolSliceTemplate slice = new ProtocolSliceTemplate();
			slice.Duration = duration;
			slice.Temperature = temp;
			slice.Name = "";
			segment.AddSlice(null, ProtocolSegmentTemplate.AddSliceType.NewName, slice);
			template.AddSegment(null, ProtocolModelTemplate.AddSegmentType.NewName, segment);

			return template;
		}

		/// <summary>
		/// previousTemp 37.0 gives a 37.0 slice, so a room-temperature step after a heated one
		/// keeps that heat. A null previousTemp gives SystemDefaults.RoomTemperature.
		/// </summary>
		public static ProtocolModelTemplate GetRoomTemperatureThermalProtocolModelTemplate(int duration, double? previousTemp)
		{
			ProtocolModelTemplate template = new ProtocolModelTemplate();
			template.Name = "Incubation";
			ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate();
			segment.Name = "Incubation";
			segment.MinRepeats = 1;
			segment.MaxRepeats = 1;
			segment.Repeat = 1;
			ProtocolSliceTemplate slice = new ProtocolSliceTemplate();
			slice.Duration = duration;

			if (previousTemp.HasValue)
			{
				slice.Temperature = previousTemp.Value;
			}
			else
			{
				slice.Temperature = SystemDefaults.RoomTemperature;
			}
			slice.Name = "";
			segment.AddSlice(null, ProtocolSegmentTemplate.AddSliceType.NewName, slice);
			template.AddSegment(null, ProtocolModelTemplate.AddSegmentType.NewName, segment);

			return template;
		}
	}
}
