// A dispense mapping (.dsp): which source-plate well was dispensed into which chip inlet.
// Written from its callers in ChipRun and the containers. The file is plain text:
//   Dispense Mapping File Format v1
//   Mapping Type,Samples|Reagents
//   Source Plate Format,SBS96|SBS384|...
//   Target Layout ID,<SampleReagentWellLayoutID of the chip>
//   <source well, e.g. A1>,<chip inlet number>       (one line per dispensed well)
using System;
using System.Collections;
using System.IO;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Dispensing
{
	[Serializable]
	public class DispenseRecording
	{
		public enum DispensingType
		{
			Samples,
			Reagents
		}

		public DispensingType MappingType;
		public eContainerFormat SourcePlateContainerFormat;
		public ChipUIRenderingDefinition TargetPlateDefinition = new ChipUIRenderingDefinition();
		/// <summary>Chip inlet number -> 1-based row-major source well number.</summary>
		private Hashtable inletToSourceWell = new Hashtable();

		private int SourceColumns
		{
			get
			{
				int rows, cols;
				ContainerBase.GetPlateDimensions(SourcePlateContainerFormat, out rows, out cols);
				return cols;
			}
		}

		/// <summary>Reads a .dsp file; null when it is missing or not a dispense mapping.</summary>
		public static DispenseRecording ReadFromFile(string fileName)
		{
			try
			{
				string[] lines = File.ReadAllLines(fileName);
				if (lines.Length < 4 || !lines[0].Trim().StartsWith("Dispense Mapping File Format", StringComparison.OrdinalIgnoreCase))
					return null;
				string[] delimiter = new string[] { Utilities.CSVDelimitor() };
				DispenseRecording dr = new DispenseRecording();
				for (int i = 1; i < lines.Length; i++)
				{
					string[] items = lines[i].Split(delimiter, StringSplitOptions.None);
					if (items.Length < 2)
						continue;
					string key = items[0].Trim();
					string value = items[1].Trim();
					if (string.Compare(key, "Mapping Type", true) == 0)
						dr.MappingType = (DispensingType)Enum.Parse(typeof(DispensingType), value, true);
					else if (string.Compare(key, "Source Plate Format", true) == 0)
						dr.SourcePlateContainerFormat = (eContainerFormat)Enum.Parse(typeof(eContainerFormat), value, true);
					else if (string.Compare(key, "Target Layout ID", true) == 0)
						dr.TargetPlateDefinition.SampleReagentWellLayoutID = value;
					else
					{
						int row, col;
						if (!Utilities.ParsePlatePosition(key, out row, out col))
							return null;
						dr.inletToSourceWell[Convert.ToInt32(value)] = (row - 1) * dr.SourceColumns + col;
					}
				}
				return dr;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>The source well dispensed into the chip inlet; false when the inlet got none.</summary>
		public bool WellMapLookup(int inletIndex, ref int sourceWellIndex)
		{
			if (!inletToSourceWell.ContainsKey(inletIndex))
				return false;
			sourceWellIndex = (int)inletToSourceWell[inletIndex];
			return true;
		}

		public bool IsSourceWellUsed(int sourceWellIndex)
		{
			return inletToSourceWell.ContainsValue(sourceWellIndex);
		}

		/// <summary>Position of the source well with this 1-based row-major number.</summary>
		public ContainerWell GetSourceWell(int sourceWellIndex)
		{
			int cols = SourceColumns;
			return new ContainerWell(sourceWellIndex, (sourceWellIndex - 1) % cols + 1, (sourceWellIndex - 1) / cols + 1);
		}

		/// <summary>The chip inlet the source well was dispensed into; null when it was not dispensed.</summary>
		public ContainerWell GetTargetWell(int sourceWellIndex)
		{
			foreach (DictionaryEntry e in inletToSourceWell)
			{
				if ((int)e.Value == sourceWellIndex)
					return new ContainerWell((int)e.Key, (int)e.Key, 1);
			}
			return null;
		}
	}
}
