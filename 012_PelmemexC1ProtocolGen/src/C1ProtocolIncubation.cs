using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// How a step incubates: at one temperature for a time, at the temperature it is already at,
	/// along a thermal protocol, or not at all. Duration (seconds), Temperature (°C) and
	/// MixWhileIncubate are held by their parameters.
	/// </summary>
	[Serializable]
	public class C1ProtocolIncubation : C1ProtocolNotifier
	{
		private C1ProtocolIncubationType incubationType = C1ProtocolIncubationType.None;
		private ProtocolModelTemplate thermalProtocolTemplate;

		public C1ProtocolIncubation()
		{
			IncubationTempParam = new C1ProtocolParameter<double>("IncubationTemperature", "Temperature", string.Empty, false, SystemDefaults.RoomTemperature, 4.0, 95.0);
			IncubationTimeParam = new C1ProtocolParameter<int>("IncubationTime", "Duration", string.Empty, false, 0, 0, 86400);
			MixWhileIncubateParam = new C1ProtocolParameter<bool>("MixWhileIncubate", "Mix while incubating", "#####MIX_WHILE_INCUBATE#####", false, false);
		}

		public C1ProtocolIncubation(C1ProtocolIncubation src)
		{
			incubationType = src.incubationType;
			IncubationTempParam = src.IncubationTempParam.Clone();
			IncubationTimeParam = src.IncubationTimeParam.Clone();
			MixWhileIncubateParam = src.MixWhileIncubateParam.Clone();
			if (src.thermalProtocolTemplate != null)
			{
				thermalProtocolTemplate = new ProtocolModelTemplate(src.thermalProtocolTemplate);
			}
		}

		public IC1ProtocolParameter IncubationTempParam { get; set; }

		public IC1ProtocolParameter IncubationTimeParam { get; set; }

		public IC1ProtocolParameter MixWhileIncubateParam { get; set; }

		public C1ProtocolIncubationType IncubationType
		{
			get { return incubationType; }
			set { incubationType = value; OnPropertyChanged("IncubationType"); }
		}

		public int Duration
		{
			get { return IncubationTimeParam.Int32Value; }
			set { IncubationTimeParam.Value = value; OnPropertyChanged("Duration"); }
		}

		public double Temperature
		{
			get { return IncubationTempParam.DoubleValue; }
			set { IncubationTempParam.Value = value; OnPropertyChanged("Temperature"); }
		}

		public bool MixWhileIncubate
		{
			get { return MixWhileIncubateParam.BoolValue; }
			set { MixWhileIncubateParam.Value = value; OnPropertyChanged("MixWhileIncubate"); }
		}

		/// <summary>
		/// The thermal protocol of a Protocol incubation.
		/// </summary>
		public ProtocolModelTemplate ThermalProtocolTemplate
		{
			get { return thermalProtocolTemplate; }
			set { thermalProtocolTemplate = value; OnPropertyChanged("ThermalProtocolTemplate"); }
		}

		/// <summary>
		/// The thermal protocol the instrument runs for this incubation: one slice for a single
		/// step, one slice at the start temperature for room temperature, the template for a
		/// protocol, and none otherwise.
		/// </summary>
		public ProtocolModelTemplate GetThermalProtocol(double? startTemperature)
		{
			switch (incubationType)
			{
				case C1ProtocolIncubationType.SingleStep:
					return UtilsThermalProtocol.GetSingleStepThermalProtocolModelTemplate(Duration, Temperature);
				case C1ProtocolIncubationType.RoomTemperature:
					return UtilsThermalProtocol.GetRoomTemperatureThermalProtocolModelTemplate(Duration, startTemperature);
				case C1ProtocolIncubationType.Protocol:
					return (thermalProtocolTemplate != null) ? new ProtocolModelTemplate(thermalProtocolTemplate) : null;
				default:
					return null;
			}
		}

		/// <summary>
		/// The temperature the incubation ends at, when it sets one.
		/// </summary>
		public double? LastIncubationTemperature()
		{
			if (incubationType == C1ProtocolIncubationType.SingleStep)
			{
				return Temperature;
			}
			if (incubationType == C1ProtocolIncubationType.Protocol && thermalProtocolTemplate != null && thermalProtocolTemplate.Segments.Count > 0)
			{
				ProtocolSegmentTemplate last = thermalProtocolTemplate.Segments[thermalProtocolTemplate.Segments.Count - 1];
				if (last.Slices.Count > 0)
				{
					return ((ProtocolSliceTemplate)last.Slices[last.Slices.Count - 1]).Temperature;
				}
			}
			return null;
		}

		/// <summary>
		/// The incubation time in seconds: slice durations times segment repeats.
		/// </summary>
		public float GetIncubationDuration()
		{
			ProtocolModelTemplate template = GetThermalProtocol(null);
			if (template == null)
			{
				return 0;
			}
			float seconds = 0;
			foreach (ProtocolSegmentTemplate segment in template.Segments)
			{
				foreach (ProtocolSliceTemplate slice in segment.Slices)
				{
					seconds += slice.Duration * Math.Max(1, segment.Repeat);
				}
			}
			return seconds;
		}

		/// <summary>
		/// Reads an &lt;Incubation&gt; template: Type, Duration, Temperature, MixWhileIncubate.
		/// </summary>
		public static C1ProtocolIncubation ReadXMLTemplate(XElement element)
		{
			C1ProtocolIncubation incubation = new C1ProtocolIncubation();
			string type = (string)element.Element("Type");
			if (!string.IsNullOrWhiteSpace(type))
			{
				incubation.incubationType = (C1ProtocolIncubationType)Enum.Parse(typeof(C1ProtocolIncubationType), type.Trim());
			}
			incubation.IncubationTimeParam.Value = (int?)element.Element("Duration") ?? 0;
			incubation.IncubationTempParam.Value = (double?)element.Element("Temperature") ?? SystemDefaults.RoomTemperature;
			incubation.MixWhileIncubateParam.Value = (bool?)element.Element("MixWhileIncubate") ?? false;
			return incubation;
		}
	}
}
