// Containers (chip inlets or SBS plates) and their wells, written from their callers in
// ChipRun, ChipDefinition and VelnoRiaChip.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>
	/// The well layout of a chip-inlet (FICC) container or an SBS plate. Wells are numbered from 1;
	/// the indexing method decides whether that number runs row by row or column by column.
	/// </summary>
	[Serializable]
	public class ContainerBase : Element
	{
		public enum eIndexedMethod
		{
			RowByRow,
			ColumnByColumn
		}

		public eContainerType ContainerType = eContainerType.FICC;
		public eContainerFormat ContainerFormat = eContainerFormat.SBS384;
		public eIndexedMethod IndexedMethod = eIndexedMethod.RowByRow;
		public string ContainerTypeName = string.Empty;
		public int iNumberOfWells;
		public int iNumberOfColumns;
		public int iNumberOfUsedWells;
		/// <summary>Row letter of the first inlet.</summary>
		public char FirstInletLocation = 'A';
		public string[] ActualInletLocations;
		public string[] ActualInletTypes;
		/// <summary>How the wells of this (source) container are dispensed into the chip inlets.</summary>
		public DispenseRecording ToChipContainerMapping;

		public int iNumberOfRows
		{
			get { return iNumberOfColumns > 0 ? (iNumberOfWells + iNumberOfColumns - 1) / iNumberOfColumns : 0; }
		}

		public ContainerBase() { }

		/// <summary>A container with the size of the given chip container (the chip's inlets).</summary>
		protected ContainerBase(ContainerBase chipContainer)
		{
			ContainerType = eContainerType.FICC;
			if (chipContainer != null)
			{
				ContainerFormat = chipContainer.ContainerFormat;
				IndexedMethod = chipContainer.IndexedMethod;
				iNumberOfWells = chipContainer.iNumberOfWells;
				iNumberOfColumns = chipContainer.iNumberOfColumns;
				iNumberOfUsedWells = chipContainer.iNumberOfUsedWells;
				FirstInletLocation = chipContainer.FirstInletLocation;
				ActualInletLocations = chipContainer.ActualInletLocations;
				ActualInletTypes = chipContainer.ActualInletTypes;
			}
		}

		/// <summary>An SBS plate of the given format.</summary>
		protected ContainerBase(eContainerFormat format)
		{
			ContainerType = eContainerType.SBSPlate;
			ContainerFormat = format;
			int rows, cols;
			GetPlateDimensions(format, out rows, out cols);
			iNumberOfColumns = cols;
			iNumberOfWells = rows * cols;
			iNumberOfUsedWells = iNumberOfWells;
			if (format == eContainerFormat.Column_SBS96_Plate)
				IndexedMethod = eIndexedMethod.ColumnByColumn;
		}

		public static void GetPlateDimensions(eContainerFormat format, out int rows, out int cols)
		{
			switch (format)
			{
				case eContainerFormat.SBS96:
				case eContainerFormat.Column_SBS96_Plate:
					rows = 8; cols = 12; break;
				case eContainerFormat.SBS1536:
					rows = 32; cols = 48; break;
				default:
					rows = 16; cols = 24; break;
			}
		}

		public int FirstLocationColumnIndex() { return 1; }
		public string FirstLocationRowIndex() { return FirstInletLocation.ToString(); }

		/// <summary>Normalises the first inlet row read from the chip definition.</summary>
		public void ParseFirstInletLocationData()
		{
			FirstInletLocation = char.IsLetter(FirstInletLocation) ? char.ToUpper(FirstInletLocation) : 'A';
			if (iNumberOfUsedWells == 0)
				iNumberOfUsedWells = iNumberOfWells;
		}

		/// <summary>The 0-based array index of the well at (column, row), both 1-based; -1 when outside.</summary>
		protected int WellArrayIndex(int col, int row)
		{
			int rows = iNumberOfRows;
			if (col < 1 || row < 1 || col > iNumberOfColumns || row > rows)
				return -1;
			int index = IndexedMethod == eIndexedMethod.ColumnByColumn
				? (col - 1) * rows + (row - 1)
				: (row - 1) * iNumberOfColumns + (col - 1);
			return index < iNumberOfWells ? index : -1;
		}

		/// <summary>A well is used when it is on the container and, for a mapped plate, dispensed into the chip.</summary>
		public bool IsWellUsed(int col, int row)
		{
			if (WellArrayIndex(col, row) < 0)
				return false;
			if (ContainerType == eContainerType.FICC || ToChipContainerMapping == null)
				return true;
			return ToChipContainerMapping.IsSourceWellUsed((row - 1) * iNumberOfColumns + col);
		}

		/// <summary>Reads a container saved as a SOAP file; null when it cannot be read.</summary>
		public static object Open(string fileName)
		{
			try
			{
				using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					SoapFormatter formatter = new SoapFormatter();
					formatter.Binder = new ChipRunSerializationBinder();
					formatter.SurrogateSelector = SoapReadSurrogates.Selector();
					return formatter.Deserialize(fs) as ContainerBase;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}
	}

	/// <summary>A well of a container: its 1-based number and position.</summary>
	[Serializable]
	public class ContainerWell
	{
		public int Index;
		public int ColumnIndex;
		public int RowNumericIndex;

		public ContainerWell(int index, int columnIndex, int rowIndex)
		{
			Index = index;
			ColumnIndex = columnIndex;
			RowNumericIndex = rowIndex;
		}
	}
}
