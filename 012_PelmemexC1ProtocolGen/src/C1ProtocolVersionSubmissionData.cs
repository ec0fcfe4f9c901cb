/*
 * Holds the metadata sent when submitting a protocol version: descriptive text, performance
 * figures with tested cells and links, file attachments, and scripts made of steps. Every nested
 * type has a copy constructor, and the outer copy constructor chains through them so a copy shares
 * no list with its source. IsCompleteForSumbission checks required fields, ValidateContents checks
 * attachments on disk, and OnDeserialized callbacks replace null lists left by deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.IO;

namespace Pelmemex.C1.ProtocolGen
{
	[Serializable()]
	public class C1ProtocolVersionSubmissionData
	{
		[Serializable()]
		public class TestedCellData
		{
			public TestedCellData()
			{
				CellName = string.Empty;
				CellType = string.Empty;
				Description = string.Empty;
			}

			public TestedCellData(string cellType)
			{
				CellType = string.Empty;
				Description = string.Empty;
				CellType = cellType;
			}

			public TestedCellData(TestedCellData source)
			{
				CellType = source.CellType;
				CellName = source.CellName;
				Description = source.Description;
			}

			public string CellType { get; set; }
			public string CellName { get; set; }
			public string Description { get; set; }
		}

		[Serializable()]
		public class PerformanceData
		{
			public int NumberofChipRuns;
			public double EstimatedRunTimeHours;
			public int PrepTimeHours;
			/// <summary>
			/// Comma-separated cell type names, excluded from Json.NET serialization by JsonIgnore
			/// and read by the callback below to rebuild TestedCells.
			/// </summary>
			[JsonIgnore]
			public string CellTypes;

			public string Description = string.Empty;
			public List<HyperlinkData> Publications = new List<HyperlinkData>();
			public List<HyperlinkData> DataLinks = new List<HyperlinkData>();
			public List<TestedCellData> TestedCells = new List<TestedCellData>();

			public PerformanceData()
			{
			}

			/// <summary>
			/// Copies the scalars and rebuilds each list from new element copies, so edits to the
			/// copy's links or tested cells do not reach the source.
			/// </summary>
			public PerformanceData(PerformanceData source)
			{
				Description = source.Description;
				CellTypes = source.CellTypes;
				NumberofChipRuns = source.NumberofChipRuns;
				EstimatedRunTimeHours = source.EstimatedRunTimeHours;
				PrepTimeHours = source.PrepTimeHours;
				foreach (HyperlinkData er in source.Publications)
				{
					Publications.Add(new HyperlinkData(er));
				}
				foreach (HyperlinkData er in source.DataLinks)
				{
					DataLinks.Add(new HyperlinkData(er));
				}

				foreach (TestedCellData tested in source.TestedCells)
				{
					TestedCells.Add(new TestedCellData(tested));
				}
			}

			/// <summary>
			/// When deserialization leaves TestedCells null, it is rebuilt from CellTypes: e.g. "A,
			/// B" splits on the comma into two entries whose trimmed CellType values are "A" and
			/// "B".
			/// </summary>
			[OnDeserialized]
			void Deserialize(StreamingContext context)
			{
				if (TestedCells == null)
				{
					TestedCells = new List<TestedCellData>();
					string[] cellTypes = CellTypes.Split(',');
					foreach (string cellType in cellTypes)
					{
						TestedCells.Add(new TestedCellData(cellType.Trim()));
					}
				}
			}
		}

		[Serializable()]
		public class FileAttachment
		{
			public string Name;
			public string Path;

			public FileAttachment()
			{
			}

			public FileAttachment(FileAttachment source)
			{
				Name = source.Name;
				Path = source.Path;
			}

			public FileAttachment(string name, string path)
			{
				Name = name;
				Path = path;
			}
		}

		[Serializable()]
		public class ScriptData
		{
			public string Name = string.Empty;
			public string Description = string.Empty;
			public string Instructions = string.Empty;
			public List<StepData> StepDatas = new List<StepData>();

			public ScriptData()
			{
			}

			public ScriptData(ScriptData source)
			{
				Name = source.Name;
				Description = source.Description;
				Instructions = source.Instructions;

				foreach (StepData stepData in source.StepDatas)
				{
					StepDatas.Add(new StepData(stepData));
				}
			}
		}

		[Serializable()]
		public class StepData
		{
			public string Color;
			public string Name;
			public string StepType;
			public float IncubationTime;

			public StepData()
			{
				Color = string.Empty;
				Name = string.Empty;
				StepType = string.Empty;
			}

			public StepData(StepData source)
			{
				Color = source.Color;
				Name = source.Name;
				StepType = source.StepType;
				IncubationTime = source.IncubationTime;
			}
		}

		public int LevelOfValidation;
		public string Revision;
		public string Name = string.Empty;
		public string Overview = string.Empty;
		public string Method = string.Empty;
		public string Authors = string.Empty;
		public string Institution = string.Empty;
		public string Lab = string.Empty;
		public string Tags = string.Empty;
		public PerformanceData Performance = new PerformanceData();
		public List<FileAttachment> FileAttachments = new List<FileAttachment>();
		public List<ScriptData> ScriptDatas = new List<ScriptData>();
		public List<string> IFCSupports = new List<string>();

		public C1ProtocolVersionSubmissionData()
		{
		}

		/// <summary>
		/// Seeds only the identity fields from an existing version; everything else keeps its field
		/// defaults, such as an empty Performance and empty lists.
		/// </summary>
		public C1ProtocolVersionSubmissionData(C1ProtocolVersion version)
		{
			Name = version.Name;
			Authors = version.Author;
			Institution = version.Institution;
			Lab = version.Lab;
		}

		public C1ProtocolVersionSubmissionData(C1ProtocolVersionSubmissionData source)
		{
			Name = source.Name;
			Overview = source.Overview;
			Method = source.Method;
			Authors = source.Authors;
			Institution = source.Institution;
			Lab = source.Lab;
			Tags = source.Tags;
			LevelOfValidation = source.LevelOfValidation;
			Revision = source.Revision;

			// Performance, each attachment and each script are copied element by element, while
			// IFCSupports strings are added directly because strings are immutable.
			Performance = new PerformanceData(source.Performance);

			foreach (FileAttachment er in source.FileAttachments)
			{
				FileAttachments.Add(new FileAttachment(er));
			}

			foreach (ScriptData scriptData in source.ScriptDatas)
			{
				ScriptDatas.Add(new ScriptData(scriptData));
			}

			IFCSupports.AddRange(source.IFCSupports);
		}

		/// <summary>
		/// True only when all six text fields and the performance description are non-blank, prep
		/// time and chip runs are positive, and at least one tested cell exists; e.g. PrepTimeHours
		/// of 0 alone makes it false. Tags, Revision, EstimatedRunTimeHours and attachments are not
		/// checked.
		/// </summary>
		public bool IsCompleteForSumbission()
		{
			if (string.IsNullOrWhiteSpace(Authors) ||
				  string.IsNullOrWhiteSpace(Institution) ||
				  string.IsNullOrWhiteSpace(Lab) ||
				  string.IsNullOrWhiteSpace(Method) ||
				  string.IsNullOrWhiteSpace(Overview) ||
				  string.IsNullOrWhiteSpace(Name) ||
					string.IsNullOrWhiteSpace(Performance.Description) ||
					Performance.PrepTimeHours <= 0 ||
					Performance.NumberofChipRuns <= 0 ||
					Performance.TestedCells.Count == 0
			  )
			{
				return false;
			}
			return true;
		}


		/// <summary>
		/// Attachments are kept in an "Attachments" subfolder of basePath, joined with the
		/// platform's path separator.
		/// </summary>
		public string AttachementPath(string basePath)
		{
			return System.IO.Path.Combine(basePath, "Attachments");
		}

		/// <summary>
		/// Each attachment Path is resolved relative to the attachments folder, and the first
		/// missing file raises FileNotFoundException naming the full path; an empty list passes.
		/// Path.Combine returns an already rooted attachment Path unchanged.
		/// </summary>
		public void ValidateContents(string basePath)
		{
			string attachementPath = AttachementPath(basePath);
			foreach (FileAttachment fileAttachment in FileAttachments)
			{
				if (!File.Exists(Path.Combine(attachementPath, fileAttachment.Path)))
				{
					throw new FileNotFoundException(
						"The attachement file could not be found at the following path:\n" +
						Path.Combine(attachementPath, fileAttachment.Path));
				}

			}
		}

		#region serialization callbacks
		/// <summary>
		/// Replaces a null IFCSupports after deserialization so the copy constructor's AddRange and
		/// other callers can treat it as a list.
		/// </summary>
		[OnDeserialized]
		void Deserialize(StreamingContext context)
		{
			if (IFCSupports == null)
			{
				IFCSupports = new List<string>();
			}
		}
		#endregion
	}
}
