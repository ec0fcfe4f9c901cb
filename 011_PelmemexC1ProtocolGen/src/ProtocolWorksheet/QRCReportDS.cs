/*
 * Holds the protocol worksheet's data in eleven DataTables, each a TypedTableBase subclass paired
 * with a QRCRow subclass whose properties read and write columns by name. Each table builds its
 * own columns in its constructor, and its NewRowFromBuilder override makes the DataTable create
 * the typed row. That is why the casts in the indexers and NewXRow methods hold. A row is filled
 * between NewXRow and AddXRow and joins its table only on the add. Tables are linked only by
 * matching values such as ScriptName, ScriptID or ReagentMixID; no DataRelation or constraint ties
 * them together.
 */
using System;
using System.Data;
using System.Drawing;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// The protocol worksheet's data: a typed DataSet with one table per worksheet section,
	/// filled by ReportDataSetFactory and read by the worksheet reports.
	/// </summary>
	[Serializable]
	public class QRCReportDS : DataSet
	{
		/// <summary>
		/// A typed row: a value that was never set reads as the type's default.
		/// </summary>
		public abstract class QRCRow : DataRow
		{
			/// <summary>
			/// Rows are built only by the DataTable through a DataRowBuilder, so each typed
			/// subclass passes the builder on and has an internal constructor; callers get new rows
			/// from the tables' NewXRow methods.
			/// </summary>
			protected QRCRow(DataRowBuilder builder) : base(builder)
			{
			}

			/// <summary>
			/// Reads a column by name and maps DBNull to default(T): null for string and Bitmap, 0
			/// for int, false for bool, DateTime.MinValue for DateTime. The cast is an unboxing or
			/// reference cast, so T must be the column's exact declared type; each property below
			/// asks for the type its table constructor gave the column.
			/// </summary>
			protected T Get<T>(string column)
			{
				// An unknown column name makes the DataRow indexer throw ArgumentException, so
				// every name passed here must match one added in the owning table's constructor.
				object value = this[column];
				return (value == DBNull.Value) ? default(T) : (T)value;
			}

			/// <summary>
			/// Stores null as DBNull.Value, which is how a DataRow cell marks a missing value, and
			/// Get reads it back as default(T). Value-type properties never take the null branch:
			/// setting an int property to 0 stores 0, not DBNull, yet both read back as 0.
			/// </summary>
			protected void Set(string column, object value)
			{
				this[column] = value ?? DBNull.Value;
			}
		}

		/// <summary>
		/// Fields of the worksheet header. Each property is a Get/Set pair over the
		/// VersionDataTable column of the same name; the table has no key, so nothing here limits
		/// it to one row.
		/// </summary>
		public class VersionRow : QRCRow
		{
			internal VersionRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string VersionName
			{
				get { return Get<string>("VersionName"); }
				set { Set("VersionName", value); }
			}

			public string VersionNumber
			{
				get { return Get<string>("VersionNumber"); }
				set { Set("VersionNumber", value); }
			}

			public string Description
			{
				get { return Get<string>("Description"); }
				set { Set("Description", value); }
			}

			/// <summary>
			/// An unset date reads as DateTime.MinValue rather than null, so a reader cannot tell
			/// it apart from a stored MinValue.
			/// </summary>
			public DateTime DateGenerated
			{
				get { return Get<DateTime>("DateGenerated"); }
				set { Set("DateGenerated", value); }
			}

			public string GenerateNote
			{
				get { return Get<string>("GenerateNote"); }
				set { Set("GenerateNote", value); }
			}

			public string Author
			{
				get { return Get<string>("Author"); }
				set { Set("Author", value); }
			}

			public string Lab
			{
				get { return Get<string>("Lab"); }
				set { Set("Lab", value); }
			}

			public string Institution
			{
				get { return Get<string>("Institution"); }
				set { Set("Institution", value); }
			}

			public string Instructions
			{
				get { return Get<string>("Instructions"); }
				set { Set("Instructions", value); }
			}

			/// <summary>
			/// Bitmap is a reference type, so an unset image reads as null and a reader must check
			/// for it before drawing.
			/// </summary>
			public Bitmap ProtocolImage
			{
				get { return Get<Bitmap>("ProtocolImage"); }
				set { Set("ProtocolImage", value); }
			}

			public string SoftwareVersion
			{
				get { return Get<string>("SoftwareVersion"); }
				set { Set("SoftwareVersion", value); }
			}

			public string FullVersionName
			{
				get { return Get<string>("FullVersionName"); }
				set { Set("FullVersionName", value); }
			}
		}

		/// <summary>
		/// Builds the Version columns. The names here are what the row properties and QRCReport's
		/// column hooks look up, so renaming one without its property makes that property throw at
		/// run time.
		/// </summary>
		public class VersionDataTable : TypedTableBase<VersionRow>
		{
			public VersionDataTable()
			{
				TableName = "Version";
				Columns.Add("VersionName", typeof(string));
				Columns.Add("VersionNumber", typeof(string));
				Columns.Add("Description", typeof(string));
				Columns.Add("DateGenerated", typeof(DateTime));
				Columns.Add("GenerateNote", typeof(string));
				Columns.Add("Author", typeof(string));
				Columns.Add("Lab", typeof(string));
				Columns.Add("Institution", typeof(string));
				Columns.Add("Instructions", typeof(string));
				Columns.Add("ProtocolImage", typeof(Bitmap));
				Columns.Add("SoftwareVersion", typeof(string));
				Columns.Add("FullVersionName", typeof(string));
			}

			/// <summary>
			/// The cast holds because NewRowFromBuilder below makes every row of this table a
			/// VersionRow; an index outside 0..Count-1 makes Rows throw.
			/// </summary>
			public VersionRow this[int index]
			{
				get { return (VersionRow)Rows[index]; }
			}

			/// <summary>
			/// DataTable has no Count member of its own, so this exposes Rows.Count, which includes
			/// only rows already added.
			/// </summary>
			public int Count
			{
				get { return Rows.Count; }
			}

			/// <summary>
			/// Returns a detached row with this table's schema and all cells DBNull; it is not in
			/// Rows until AddVersionRow, so Count and the indexer do not see it before then.
			/// </summary>
			public VersionRow NewVersionRow()
			{
				return (VersionRow)NewRow();
			}

			public void AddVersionRow(VersionRow row)
			{
				Rows.Add(row);
			}

			/// <summary>
			/// DataTable calls this whenever it creates a row, so NewRow, and through it
			/// NewVersionRow, yields a VersionRow.
			/// </summary>
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new VersionRow(builder);
			}

			/// <summary>
			/// Tells DataTable which row class to use for the row arrays it creates, matching
			/// NewRowFromBuilder.
			/// </summary>
			protected override Type GetRowType()
			{
				return typeof(VersionRow);
			}
		}

		public class ScriptRow : QRCRow
		{
			internal ScriptRow(DataRowBuilder builder) : base(builder)
			{
			}

			/// <summary>
			/// ReagentMixRow.ScriptID refers to this ID, but nothing in the set makes it unique or
			/// checks that a reference matches.
			/// </summary>
			public int ID
			{
				get { return Get<int>("ID"); }
				set { Set("ID", value); }
			}

			public string Instructions
			{
				get { return Get<string>("Instructions"); }
				set { Set("Instructions", value); }
			}

			public string ScriptName
			{
				get { return Get<string>("ScriptName"); }
				set { Set("ScriptName", value); }
			}

			public string VersionName
			{
				get { return Get<string>("VersionName"); }
				set { Set("VersionName", value); }
			}

			public string Description
			{
				get { return Get<string>("Description"); }
				set { Set("Description", value); }
			}

			public Bitmap ChipInletImage
			{
				get { return Get<Bitmap>("ChipInletImage"); }
				set { Set("ChipInletImage", value); }
			}
		}

		public class ScriptDataTable : TypedTableBase<ScriptRow>
		{
			public ScriptDataTable()
			{
				TableName = "Script";
				// ID is a plain int column with no primary key or auto-increment, so distinct IDs
				// must be assigned by whoever fills the table; an unset ID reads as 0.
				Columns.Add("ID", typeof(int));
				Columns.Add("Instructions", typeof(string));
				Columns.Add("ScriptName", typeof(string));
				Columns.Add("VersionName", typeof(string));
				Columns.Add("Description", typeof(string));
				Columns.Add("ChipInletImage", typeof(Bitmap));
			}

			public ScriptRow this[int index]
			{
				get { return (ScriptRow)Rows[index]; }
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public ScriptRow NewScriptRow()
			{
				return (ScriptRow)NewRow();
			}

			public void AddScriptRow(ScriptRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new ScriptRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(ScriptRow);
			}
		}

		/// <summary>
		/// Reagent rows name their script and step by text (ScriptName, StepName), not by ID, so
		/// two scripts sharing a name cannot be told apart here.
		/// </summary>
		public class ReagentRow : QRCRow
		{
			internal ReagentRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string ScriptName
			{
				get { return Get<string>("ScriptName"); }
				set { Set("ScriptName", value); }
			}

			public string StepName
			{
				get { return Get<string>("StepName"); }
				set { Set("StepName", value); }
			}

			public string ReagentName
			{
				get { return Get<string>("ReagentName"); }
				set { Set("ReagentName", value); }
			}

			/// <summary>
			/// Volumes are stored as text, so they are formatted before they are stored; nothing in
			/// this set parses them or checks units.
			/// </summary>
			public string DispenseVolume
			{
				get { return Get<string>("DispenseVolume"); }
				set { Set("DispenseVolume", value); }
			}

			public string ChipInlets
			{
				get { return Get<string>("ChipInlets"); }
				set { Set("ChipInlets", value); }
			}

			/// <summary>
			/// An unset Aspirate reads as false, the same as an explicit false.
			/// </summary>
			public bool Aspirate
			{
				get { return Get<bool>("Aspirate"); }
				set { Set("Aspirate", value); }
			}

			/// <summary>
			/// Holds a packed ARGB int. QRCReport.GetText shows any column named Color as #RRGGBB
			/// through Color.FromArgb; for example -65536, which is 0xFFFF0000, is shown as
			/// #FF0000.
			/// </summary>
			public int Color
			{
				get { return Get<int>("Color"); }
				set { Set("Color", value); }
			}
		}

		public class ReagentDataTable : TypedTableBase<ReagentRow>
		{
			public ReagentDataTable()
			{
				TableName = "Reagent";
				Columns.Add("ScriptName", typeof(string));
				Columns.Add("StepName", typeof(string));
				Columns.Add("ReagentName", typeof(string));
				Columns.Add("DispenseVolume", typeof(string));
				Columns.Add("ChipInlets", typeof(string));
				Columns.Add("Aspirate", typeof(bool));
				Columns.Add("Color", typeof(int));
			}

			public ReagentRow this[int index]
			{
				get { return (ReagentRow)Rows[index]; }
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public ReagentRow NewReagentRow()
			{
				return (ReagentRow)NewRow();
			}

			public void AddReagentRow(ReagentRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new ReagentRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(ReagentRow);
			}
		}

		/// <summary>
		/// Same ScriptName linking and Color encoding as ReagentRow, with no step name, so these
		/// rows are grouped per script only.
		/// </summary>
		public class AspirationsRow : QRCRow
		{
			internal AspirationsRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string ScriptName
			{
				get { return Get<string>("ScriptName"); }
				set { Set("ScriptName", value); }
			}

			public string ReagentName
			{
				get { return Get<string>("ReagentName"); }
				set { Set("ReagentName", value); }
			}

			public int Color
			{
				get { return Get<int>("Color"); }
				set { Set("Color", value); }
			}

			public string ChipInlets
			{
				get { return Get<string>("ChipInlets"); }
				set { Set("ChipInlets", value); }
			}

			public string Instructions
			{
				get { return Get<string>("Instructions"); }
				set { Set("Instructions", value); }
			}
		}

		public class AspirationsDataTable : TypedTableBase<AspirationsRow>
		{
			public AspirationsDataTable()
			{
				TableName = "Aspirations";
				Columns.Add("ScriptName", typeof(string));
				Columns.Add("ReagentName", typeof(string));
				Columns.Add("Color", typeof(int));
				Columns.Add("ChipInlets", typeof(string));
				Columns.Add("Instructions", typeof(string));
			}

			public AspirationsRow this[int index]
			{
				get { return (AspirationsRow)Rows[index]; }
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public AspirationsRow NewAspirationsRow()
			{
				return (AspirationsRow)NewRow();
			}

			public void AddAspirationsRow(AspirationsRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new AspirationsRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(AspirationsRow);
			}
		}

		public class ReagentMixRow : QRCRow
		{
			internal ReagentMixRow(DataRowBuilder builder) : base(builder)
			{
			}

			/// <summary>
			/// ID is what ReagentMixComponentsRow.ReagentMixID refers to, and ScriptID refers to
			/// ScriptRow.ID; both are plain ints, so a row whose reference matches nothing stays in
			/// its table unnoticed.
			/// </summary>
			public int ID
			{
				get { return Get<int>("ID"); }
				set { Set("ID", value); }
			}

			public int Color
			{
				get { return Get<int>("Color"); }
				set { Set("Color", value); }
			}

			public int ScriptID
			{
				get { return Get<int>("ScriptID"); }
				set { Set("ScriptID", value); }
			}

			/// <summary>
			/// Text, like the other volumes; the total is not summed from the component rows here,
			/// so it shows whatever was stored.
			/// </summary>
			public string TotalPrepVolume
			{
				get { return Get<string>("TotalPrepVolume"); }
				set { Set("TotalPrepVolume", value); }
			}

			public string ReagentMixName
			{
				get { return Get<string>("ReagentMixName"); }
				set { Set("ReagentMixName", value); }
			}

			public string Instructions
			{
				get { return Get<string>("Instructions"); }
				set { Set("Instructions", value); }
			}
		}

		public class ReagentMixDataTable : TypedTableBase<ReagentMixRow>
		{
			public ReagentMixDataTable()
			{
				TableName = "ReagentMix";
				// ID, Color and ScriptID are int columns; an unset one reads as 0 through the row
				// properties, so 0 should not also be used as a real ID.
				Columns.Add("ID", typeof(int));
				Columns.Add("Color", typeof(int));
				Columns.Add("ScriptID", typeof(int));
				Columns.Add("TotalPrepVolume", typeof(string));
				Columns.Add("ReagentMixName", typeof(string));
				Columns.Add("Instructions", typeof(string));
			}

			public ReagentMixRow this[int index]
			{
				get { return (ReagentMixRow)Rows[index]; }
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public ReagentMixRow NewReagentMixRow()
			{
				return (ReagentMixRow)NewRow();
			}

			public void AddReagentMixRow(ReagentMixRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new ReagentMixRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(ReagentMixRow);
			}
		}

		public class ReagentMixComponentsRow : QRCRow
		{
			internal ReagentMixComponentsRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string Comments
			{
				get { return Get<string>("Comments"); }
				set { Set("Comments", value); }
			}

			public string ComponentName
			{
				get { return Get<string>("ComponentName"); }
				set { Set("ComponentName", value); }
			}

			/// <summary>
			/// Links the component to ReagentMixRow.ID; reports that group components by mix must
			/// match on this value.
			/// </summary>
			public int ReagentMixID
			{
				get { return Get<int>("ReagentMixID"); }
				set { Set("ReagentMixID", value); }
			}

			public string Units
			{
				get { return Get<string>("Units"); }
				set { Set("Units", value); }
			}

			public string PartNumber
			{
				get { return Get<string>("PartNumber"); }
				set { Set("PartNumber", value); }
			}

			/// <summary>
			/// The three concentrations and TubeVolume are text beside a separate Units column, so
			/// the reader pairs value and unit; this set does no arithmetic on them.
			/// </summary>
			public string ChamberConcentration
			{
				get { return Get<string>("ChamberConcentration"); }
				set { Set("ChamberConcentration", value); }
			}

			public string PrepConcentration
			{
				get { return Get<string>("PrepConcentration"); }
				set { Set("PrepConcentration", value); }
			}

			public string StockSolutionConcentration
			{
				get { return Get<string>("StockSolutionConcentration"); }
				set { Set("StockSolutionConcentration", value); }
			}

			public string TubeVolume
			{
				get { return Get<string>("TubeVolume"); }
				set { Set("TubeVolume", value); }
			}
		}

		public class ReagentMixComponentsDataTable : TypedTableBase<ReagentMixComponentsRow>
		{
			public ReagentMixComponentsDataTable()
			{
				TableName = "ReagentMixComponents";
				Columns.Add("Comments", typeof(string));
				Columns.Add("ComponentName", typeof(string));
				Columns.Add("ReagentMixID", typeof(int));
				Columns.Add("Units", typeof(string));
				Columns.Add("PartNumber", typeof(string));
				Columns.Add("ChamberConcentration", typeof(string));
				Columns.Add("PrepConcentration", typeof(string));
				Columns.Add("StockSolutionConcentration", typeof(string));
				Columns.Add("TubeVolume", typeof(string));
			}

			public ReagentMixComponentsRow this[int index]
			{
				get { return (ReagentMixComponentsRow)Rows[index]; }
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public ReagentMixComponentsRow NewReagentMixComponentsRow()
			{
				return (ReagentMixComponentsRow)NewRow();
			}

			public void AddReagentMixComponentsRow(ReagentMixComponentsRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new ReagentMixComponentsRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(ReagentMixComponentsRow);
			}
		}

		public class StepRow : QRCRow
		{
			internal StepRow(DataRowBuilder builder) : base(builder)
			{
			}

			/// <summary>
			/// Carries only names: the reagent a step uses, keyed by the same ScriptName and
			/// StepName pair that ReagentRow carries.
			/// </summary>
			public string ScriptName
			{
				get { return Get<string>("ScriptName"); }
				set { Set("ScriptName", value); }
			}

			public string StepName
			{
				get { return Get<string>("StepName"); }
				set { Set("StepName", value); }
			}

			public string ReagentName
			{
				get { return Get<string>("ReagentName"); }
				set { Set("ReagentName", value); }
			}
		}

		public class StepDataTable : TypedTableBase<StepRow>
		{
			public StepDataTable()
			{
				TableName = "Step";
				Columns.Add("ScriptName", typeof(string));
				Columns.Add("StepName", typeof(string));
				Columns.Add("ReagentName", typeof(string));
			}

			public StepRow this[int index]
			{
				get { return (StepRow)Rows[index]; }
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public StepRow NewStepRow()
			{
				return (StepRow)NewRow();
			}

			public void AddStepRow(StepRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new StepRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(StepRow);
			}
		}

		/// <summary>
		/// Every field, Duration and Temperature included, is text. Rows keep the order they were
		/// added in, and the table has no sort key, so the profile order is the add order.
		/// </summary>
		public class ProtocolProfileRow : QRCRow
		{
			internal ProtocolProfileRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string ScriptName
			{
				get { return Get<string>("ScriptName"); }
				set { Set("ScriptName", value); }
			}

			public string Duration
			{
				get { return Get<string>("Duration"); }
				set { Set("Duration", value); }
			}

			public string SegmentGroup
			{
				get { return Get<string>("SegmentGroup"); }
				set { Set("SegmentGroup", value); }
			}

			public string Segment
			{
				get { return Get<string>("Segment"); }
				set { Set("Segment", value); }
			}

			public string Temperature
			{
				get { return Get<string>("Temperature"); }
				set { Set("Temperature", value); }
			}

			public string Slice
			{
				get { return Get<string>("Slice"); }
				set { Set("Slice", value); }
			}
		}

		public class ProtocolProfileDataTable : TypedTableBase<ProtocolProfileRow>
		{
			public ProtocolProfileDataTable()
			{
				TableName = "ProtocolProfile";
				Columns.Add("ScriptName", typeof(string));
				Columns.Add("Duration", typeof(string));
				Columns.Add("SegmentGroup", typeof(string));
				Columns.Add("Segment", typeof(string));
				Columns.Add("Temperature", typeof(string));
				Columns.Add("Slice", typeof(string));
			}

			public ProtocolProfileRow this[int index]
			{
				get { return (ProtocolProfileRow)Rows[index]; }
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public ProtocolProfileRow NewProtocolProfileRow()
			{
				return (ProtocolProfileRow)NewRow();
			}

			public void AddProtocolProfileRow(ProtocolProfileRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new ProtocolProfileRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(ProtocolProfileRow);
			}
		}

		/// <summary>
		/// The barcode text and estimated run time per script, both stored as text exactly as
		/// given.
		/// </summary>
		public class BarcodeRow : QRCRow
		{
			internal BarcodeRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string ScriptName
			{
				get { return Get<string>("ScriptName"); }
				set { Set("ScriptName", value); }
			}

			public string BarcodeString
			{
				get { return Get<string>("BarcodeString"); }
				set { Set("BarcodeString", value); }
			}

			public string EstimatedRunTime
			{
				get { return Get<string>("EstimatedRunTime"); }
				set { Set("EstimatedRunTime", value); }
			}
		}

		public class BarcodeDataTable : TypedTableBase<BarcodeRow>
		{
			public BarcodeDataTable()
			{
				TableName = "Barcode";
				Columns.Add("ScriptName", typeof(string));
				Columns.Add("BarcodeString", typeof(string));
				Columns.Add("EstimatedRunTime", typeof(string));
			}

			public BarcodeRow this[int index]
			{
				get { return (BarcodeRow)Rows[index]; }
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public BarcodeRow NewBarcodeRow()
			{
				return (BarcodeRow)NewRow();
			}

			public void AddBarcodeRow(BarcodeRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new BarcodeRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(BarcodeRow);
			}
		}

		/// <summary>
		/// InKit11..InKit15 are five boolean kit columns. QRCReport.GetCaption heads a column named
		/// InKit1x with KitLookup["KPN" + ColumnName.Substring(6)], so InKit11 takes the kit stored
		/// under KPN1 and InKit15 the one under KPN5; a key missing from KitLookup falls back to
		/// the base caption.
		/// </summary>
		public class FLDMUtilizationRow : QRCRow
		{
			internal FLDMUtilizationRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string VersionName
			{
				get { return Get<string>("VersionName"); }
				set { Set("VersionName", value); }
			}

			public string ReagentName
			{
				get { return Get<string>("ReagentName"); }
				set { Set("ReagentName", value); }
			}

			public string PartNumber
			{
				get { return Get<string>("PartNumber"); }
				set { Set("PartNumber", value); }
			}

			public string StockConcentration
			{
				get { return Get<string>("StockConcentration"); }
				set { Set("StockConcentration", value); }
			}

			public bool InKit11
			{
				get { return Get<bool>("InKit11"); }
				set { Set("InKit11", value); }
			}

			public bool InKit12
			{
				get { return Get<bool>("InKit12"); }
				set { Set("InKit12", value); }
			}

			public bool InKit13
			{
				get { return Get<bool>("InKit13"); }
				set { Set("InKit13", value); }
			}

			public bool InKit14
			{
				get { return Get<bool>("InKit14"); }
				set { Set("InKit14", value); }
			}

			public bool InKit15
			{
				get { return Get<bool>("InKit15"); }
				set { Set("InKit15", value); }
			}
		}

		public class FLDMUtilizationDataTable : TypedTableBase<FLDMUtilizationRow>
		{
			public FLDMUtilizationDataTable()
			{
				TableName = "FLDMUtilization";
				Columns.Add("VersionName", typeof(string));
				Columns.Add("ReagentName", typeof(string));
				Columns.Add("PartNumber", typeof(string));
				Columns.Add("StockConcentration", typeof(string));
				// The caption lookup depends on the prefix InKit1 and the single character after
				// it, so renaming these columns or adding a sixth breaks the KPN mapping.
				Columns.Add("InKit11", typeof(bool));
				Columns.Add("InKit12", typeof(bool));
				Columns.Add("InKit13", typeof(bool));
				Columns.Add("InKit14", typeof(bool));
				Columns.Add("InKit15", typeof(bool));
			}

			public FLDMUtilizationRow this[int index]
			{
				get { return (FLDMUtilizationRow)Rows[index]; }
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public FLDMUtilizationRow NewFLDMUtilizationRow()
			{
				return (FLDMUtilizationRow)NewRow();
			}

			public void AddFLDMUtilizationRow(FLDMUtilizationRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new FLDMUtilizationRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(FLDMUtilizationRow);
			}
		}

		/// <summary>
		/// Kit membership appears here as KitPartNumber and KitName text per reagent, unlike the
		/// boolean kit columns of FLDMUtilizationRow.
		/// </summary>
		public class ReagentShoppingListRow : QRCRow
		{
			internal ReagentShoppingListRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string VersionName
			{
				get { return Get<string>("VersionName"); }
				set { Set("VersionName", value); }
			}

			public string Name
			{
				get { return Get<string>("Name"); }
				set { Set("Name", value); }
			}

			public string PartNumber
			{
				get { return Get<string>("PartNumber"); }
				set { Set("PartNumber", value); }
			}

			public string StockConcentration
			{
				get { return Get<string>("StockConcentration"); }
				set { Set("StockConcentration", value); }
			}

			public string Vendor
			{
				get { return Get<string>("Vendor"); }
				set { Set("Vendor", value); }
			}

			public string KitPartNumber
			{
				get { return Get<string>("KitPartNumber"); }
				set { Set("KitPartNumber", value); }
			}

			public string KitName
			{
				get { return Get<string>("KitName"); }
				set { Set("KitName", value); }
			}
		}

		public class ReagentShoppingListDataTable : TypedTableBase<ReagentShoppingListRow>
		{
			public ReagentShoppingListDataTable()
			{
				// Like the other tables, it has no key, so the same reagent can be added twice and
				// each copy is kept as a separate row.
				TableName = "ReagentShoppingList";
				Columns.Add("VersionName", typeof(string));
				Columns.Add("Name", typeof(string));
				Columns.Add("PartNumber", typeof(string));
				Columns.Add("StockConcentration", typeof(string));
				Columns.Add("Vendor", typeof(string));
				Columns.Add("KitPartNumber", typeof(string));
				Columns.Add("KitName", typeof(string));
			}

			public ReagentShoppingListRow this[int index]
			{
				get { return (ReagentShoppingListRow)Rows[index]; }
			}

			public int Count
			{
				get { return Rows.Count; }
			}

			public ReagentShoppingListRow NewReagentShoppingListRow()
			{
				return (ReagentShoppingListRow)NewRow();
			}

			public void AddReagentShoppingListRow(ReagentShoppingListRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new ReagentShoppingListRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(ReagentShoppingListRow);
			}
		}

		/// <summary>
		/// Creates every table and adds it to Tables in this order, which is the order Tables
		/// enumerates them; each typed property and its Tables entry are the same object.
		/// </summary>
		public QRCReportDS()
		{
			// DataSetName is what the DataSet uses as its root element name when it is written as
			// XML.
			DataSetName = "QRCReportDS";
			Version = new VersionDataTable();
			Tables.Add(Version);
			Script = new ScriptDataTable();
			Tables.Add(Script);
			Reagent = new ReagentDataTable();
			Tables.Add(Reagent);
			Aspirations = new AspirationsDataTable();
			Tables.Add(Aspirations);
			ReagentMix = new ReagentMixDataTable();
			Tables.Add(ReagentMix);
			ReagentMixComponents = new ReagentMixComponentsDataTable();
			Tables.Add(ReagentMixComponents);
			Step = new StepDataTable();
			Tables.Add(Step);
			ProtocolProfile = new ProtocolProfileDataTable();
			Tables.Add(ProtocolProfile);
			Barcode = new BarcodeDataTable();
			Tables.Add(Barcode);
			FLDMUtilization = new FLDMUtilizationDataTable();
			Tables.Add(FLDMUtilization);
			ReagentShoppingList = new ReagentShoppingListDataTable();
			Tables.Add(ReagentShoppingList);
		}

		/// <summary>
		/// The setters are private and are used only in the constructor, so the tables are never
		/// replaced and a reference taken earlier stays current.
		/// </summary>
		public VersionDataTable Version { get; private set; }

		public ScriptDataTable Script { get; private set; }

		public ReagentDataTable Reagent { get; private set; }

		public AspirationsDataTable Aspirations { get; private set; }

		public ReagentMixDataTable ReagentMix { get; private set; }

		public ReagentMixComponentsDataTable ReagentMixComponents { get; private set; }

		public StepDataTable Step { get; private set; }

		public ProtocolProfileDataTable ProtocolProfile { get; private set; }

		public BarcodeDataTable Barcode { get; private set; }

		public FLDMUtilizationDataTable FLDMUtilization { get; private set; }

		public ReagentShoppingListDataTable ReagentShoppingList { get; private set; }
	}
}
