// Reads plate CSV files for the sample, detector and immuno plate imports of ChipRun, written
// from those callers. A plate file holds, for each plate, a plate block
//   Plate Name,<name> / Barcode ID,<barcode> / Description,<text> / Plate Type,SBS96|SBS384|Inlets
// followed (after an empty line) by a wells block whose first row holds the column headers:
//   sample plates:   Well Location,Sample Name,Sample Concentration,Sample Type
//   detector plates: Well Location,<probe type>,<probe type> Type[,<probe type 2>,<probe type 2> Type]
//   immuno plates:   Well Location,Name,Comment
// Well locations are plate positions such as B7, or inlet numbers for "Inlets".
using System;
using System.Collections.Generic;
using Pelmemex.VelnoRia.GeneralOperation;

namespace Pelmemex.VelnoRia.DataModel
{
	public class PlateInfo
	{
		public string Name = string.Empty;
		public string Barcode = string.Empty;
		public string Description = string.Empty;
		public string PlateType = string.Empty;
	}

	public class WellInfo
	{
		public string Location = string.Empty;
		public string Name = string.Empty;
		public string Type = string.Empty;
		public string Concentration = string.Empty;
	}

	public class ImmunoWellInfo
	{
		public string Location = string.Empty;
		public string Name = string.Empty;
		public string Comment = string.Empty;
	}

	/// <summary>The plate CSV reader; it keeps the plate last read until it is cleared.</summary>
	public static class PlateReader
	{
		public enum ePlateType
		{
			ePlate_Sample,
			ePlate_Immuno,
			ptDetector
		}

		private static readonly string[] plateHeaders = { "Plate Name", "Barcode ID", "Description", "Plate Type" };
		private const string wellLocation = "Well Location";

		private static ePlateType plateType;
		private static int plateCount;
		private static PlateInfo plateInfo;
		private static List<WellInfo> plateWells = new List<WellInfo>();
		private static List<ImmunoWellInfo> immunoWells = new List<ImmunoWellInfo>();
		private static List<string> probeNames = new List<string>();
		private static List<WellInfo> probe1Wells = new List<WellInfo>();
		private static List<WellInfo> probe2Wells = new List<WellInfo>();

		public static void ClearPlateReader()
		{
			plateCount = 0;
			plateInfo = null;
			plateWells = new List<WellInfo>();
			immunoWells = new List<ImmunoWellInfo>();
			probeNames = new List<string>();
			probe1Wells = new List<WellInfo>();
			probe2Wells = new List<WellInfo>();
		}

		/// <summary>Reads the first plate of the file; throws when the file is not a plate file of that kind.</summary>
		public static void SetCSV(string fileName, ePlateType type)
		{
			plateType = type;
			ReadPlate(fileName, 0);
		}

		/// <summary>Reads the plate with this 0-based index from a sample plate file.</summary>
		public static void UpdateSampleDefinition(string fileName, int plateIndex)
		{
			plateType = ePlateType.ePlate_Sample;
			ReadPlate(fileName, plateIndex);
		}

		public static int GetPlateCount() { return plateCount; }
		public static PlateInfo GetPlateInfo() { return plateInfo; }
		public static List<WellInfo> GetPlateWells() { return plateWells; }
		public static List<ImmunoWellInfo> GetImmunoWells() { return immunoWells; }
		public static int GetProbeCount() { return probeNames.Count; }
		public static List<string> GetProbeNames() { return probeNames; }
		public static List<WellInfo> GetProbe1Wells() { return probe1Wells; }
		public static List<WellInfo> GetProbe2Wells() { return probe2Wells; }

		private static void ReadPlate(string fileName, int plateIndex)
		{
			CSVReaderWriter csv = new CSVReaderWriter();
			if (!csv.ReadFile(fileName))
				throw new Exception("Cannot read " + fileName);

			// Pair each plate block with the wells block that follows it.
			List<CSVReaderWriter.CSVReaderBlock> plates = new List<CSVReaderWriter.CSVReaderBlock>();
			List<CSVReaderWriter.CSVReaderBlock> wells = new List<CSVReaderWriter.CSVReaderBlock>();
			foreach (CSVReaderWriter.CSVReaderBlock b in csv.Blocks)
			{
				if (b.TestBlockHeaders(0, CSVReaderWriter.Layout.Row, plateHeaders) == CSVReaderWriter.Confidence.Match)
				{
					b.DataLayout = CSVReaderWriter.Layout.Row;
					plates.Add(b);
				}
				else if (b.TestBlockHeaders(0, CSVReaderWriter.Layout.Column, new string[] { wellLocation }) == CSVReaderWriter.Confidence.Match && wells.Count < plates.Count)
				{
					b.DataLayout = CSVReaderWriter.Layout.Column;
					wells.Add(b);
				}
			}
			if (plates.Count < 1 || wells.Count != plates.Count)
				throw new Exception("Invalid plate file format: each plate needs a plate block and a wells block.");
			if (plateIndex < 0 || plateIndex >= plates.Count)
				throw new Exception("The file has no plate #" + (plateIndex + 1) + ".");

			plateCount = plates.Count;
			CSVReaderWriter.CSVReaderBlock pb = plates[plateIndex];
			plateInfo = new PlateInfo();
			pb.GetDataItem("Plate Name", 0, ref plateInfo.Name);
			pb.GetDataItem("Barcode ID", 0, ref plateInfo.Barcode);
			pb.GetDataItem("Description", 0, ref plateInfo.Description);
			pb.GetDataItem("Plate Type", 0, ref plateInfo.PlateType);

			CSVReaderWriter.CSVReaderBlock wb = wells[plateIndex];
			if (plateType == ePlateType.ptDetector)
				ReadDetectorWells(wb);
			else
			{
				for (int i = 0; i < wb.NumberDataRows; i++)
				{
					string location = string.Empty;
					if (!wb.GetDataItem(wellLocation, i, ref location) || location.Trim().Length == 0)
						continue;
					if (plateType == ePlateType.ePlate_Immuno)
					{
						ImmunoWellInfo w = new ImmunoWellInfo();
						w.Location = location.Trim();
						wb.GetDataItem("Name", i, ref w.Name);
						wb.GetDataItem("Comment", i, ref w.Comment);
						immunoWells.Add(w);
					}
					else
					{
						WellInfo w = new WellInfo();
						w.Location = location.Trim();
						wb.GetDataItem("Sample Name", i, ref w.Name);
						wb.GetDataItem("Sample Concentration", i, ref w.Concentration);
						wb.GetDataItem("Sample Type", i, ref w.Type);
						plateWells.Add(w);
					}
				}
			}
		}

		private static void ReadDetectorWells(CSVReaderWriter.CSVReaderBlock wb)
		{
			string header = string.Empty;
			for (int c = 0; wb.GetHeaderItem(0, c, ref header); c++)
			{
				if (string.Compare(header, wellLocation, true) != 0 && !header.EndsWith(" Type") && header.Trim().Length > 0)
					probeNames.Add(header);
			}
			if (probeNames.Count < 1 || probeNames.Count > 2)
				throw new Exception("A detector plate file needs one or two probe type columns.");
			for (int p = 0; p < probeNames.Count; p++)
			{
				List<WellInfo> list = p == 0 ? probe1Wells : probe2Wells;
				for (int i = 0; i < wb.NumberDataRows; i++)
				{
					string location = string.Empty;
					if (!wb.GetDataItem(wellLocation, i, ref location) || location.Trim().Length == 0)
						continue;
					WellInfo w = new WellInfo();
					w.Location = location.Trim();
					wb.GetDataItem(probeNames[p], i, ref w.Name);
					wb.GetDataItem(probeNames[p] + " Type", i, ref w.Type);
					list.Add(w);
				}
			}
		}
	}
}
