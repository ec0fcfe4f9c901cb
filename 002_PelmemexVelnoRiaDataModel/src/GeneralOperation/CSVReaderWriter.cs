// A CSV file seen as blocks of cells separated by empty lines, written from its callers in
// ChipRun (plate import/export) and PlateReader. A block has either its headers down the first
// column(s) with values to their right (Layout.Row) or its headers across the first row(s) with
// one record per row below them (Layout.Column).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.GeneralOperation
{
	public class CSVReaderWriter
	{
		public enum Layout
		{
			Row,
			Column,
			RowDominate = Column
		}

		public enum Confidence
		{
			None,
			Match
		}

		public class CSVReaderBlock
		{
			private readonly List<List<string>> cells = new List<List<string>>();
			private int numberDataRows = -1;
			private int numberDataColumns = -1;

			public Layout DataLayout = Layout.Column;
			public int NumberOfHeaders = 1;
			public int HeaderIndex = 0;

			public int NumberDataRows
			{
				get
				{
					if (numberDataRows >= 0)
						return numberDataRows;
					return DataLayout == Layout.Row ? cells.Count : Math.Max(0, cells.Count - NumberOfHeaders);
				}
				set { numberDataRows = value; }
			}

			public int NumberDataColumns
			{
				get
				{
					if (numberDataColumns >= 0)
						return numberDataColumns;
					int max = 0;
					foreach (List<string> row in cells)
						max = Math.Max(max, row.Count);
					return DataLayout == Layout.Row ? Math.Max(0, max - NumberOfHeaders) : max;
				}
				set { numberDataColumns = value; }
			}

			internal List<List<string>> Cells { get { return cells; } }

			private string GetCell(int row, int col)
			{
				if (row < 0 || row >= cells.Count || col < 0 || col >= cells[row].Count)
					return null;
				return cells[row][col];
			}

			private void SetCell(int row, int col, string text)
			{
				while (cells.Count <= row)
					cells.Add(new List<string>());
				List<string> r = cells[row];
				while (r.Count <= col)
					r.Add(string.Empty);
				r[col] = text ?? string.Empty;
			}

			/// <summary>Header cell at (row, column) of the block.</summary>
			public void SetHeaderItem(int row, int col, string text) { SetCell(row, col, text); }

			public bool GetHeaderItem(int row, int col, ref string text)
			{
				string s = GetCell(row, col);
				if (s == null)
					return false;
				text = s;
				return true;
			}

			/// <summary>Row (Row layout) or column (Column layout) holding the header; -1 when absent. Names match in any case.</summary>
			private int FindHeader(string name)
			{
				if (DataLayout == Layout.Row)
				{
					for (int r = 0; r < cells.Count; r++)
						if (string.Compare(GetCell(r, HeaderIndex), name, true) == 0)
							return r;
				}
				else if (HeaderIndex < cells.Count)
				{
					for (int c = 0; c < cells[HeaderIndex].Count; c++)
						if (string.Compare(cells[HeaderIndex][c], name, true) == 0)
							return c;
				}
				return -1;
			}

			/// <summary>The index-th value under the header.</summary>
			public bool GetDataItem(string header, int index, ref string text)
			{
				int h = FindHeader(header);
				if (h < 0)
					return false;
				string s = DataLayout == Layout.Row ? GetCell(h, NumberOfHeaders + index) : GetCell(NumberOfHeaders + index, h);
				if (s == null)
					return false;
				text = s;
				return true;
			}

			public bool SetDataItem(string header, int index, string text)
			{
				int h = FindHeader(header);
				if (h < 0)
					return false;
				if (DataLayout == Layout.Row)
					SetCell(h, NumberOfHeaders + index, text);
				else
					SetCell(NumberOfHeaders + index, h, text);
				return true;
			}

			/// <summary>Match when every header is found at the header position of the given layout.</summary>
			public Confidence TestBlockHeaders(int headerIndex, Layout layout, string[] headers)
			{
				List<string> names = new List<string>();
				if (layout == Layout.Row)
				{
					for (int r = 0; r < cells.Count; r++)
					{
						string s = GetCell(r, headerIndex);
						if (s != null)
							names.Add(s.ToUpperInvariant());
					}
				}
				else if (headerIndex < cells.Count)
				{
					foreach (string s in cells[headerIndex])
						names.Add(s.ToUpperInvariant());
				}
				foreach (string h in headers)
				{
					if (!names.Contains(h.ToUpperInvariant()))
						return Confidence.None;
				}
				return Confidence.Match;
			}
		}

		private readonly List<CSVReaderBlock> blocks = new List<CSVReaderBlock>();

		public CSVReaderBlock[] Blocks { get { return blocks.ToArray(); } }

		public void AddBlock(CSVReaderBlock block) { blocks.Add(block); }

		/// <summary>How many blocks carry all the headers in the given layout.</summary>
		public int GetBlockHeaderCount(int headerIndex, Layout layout, string[] headers)
		{
			int n = 0;
			foreach (CSVReaderBlock b in blocks)
			{
				if (b != null && b.TestBlockHeaders(headerIndex, layout, headers) == Confidence.Match)
					n++;
			}
			return n;
		}

		/// <summary>Reads a CSV file into blocks (split at empty lines); false when it cannot be read.</summary>
		public bool ReadFile(string fileName)
		{
			string[] lines;
			try
			{
				lines = File.ReadAllLines(fileName);
			}
			catch (Exception)
			{
				return false;
			}
			blocks.Clear();
			char delimiter = Utilities.CSVDelimitor()[0];
			CSVReaderBlock current = null;
			foreach (string line in lines)
			{
				List<string> fields = SplitLine(line, delimiter);
				bool empty = true;
				foreach (string f in fields)
					if (f.Trim().Length > 0)
						empty = false;
				if (empty)
				{
					current = null;
					continue;
				}
				if (current == null)
				{
					current = new CSVReaderBlock();
					blocks.Add(current);
				}
				current.Cells.Add(fields);
			}
			return true;
		}

		/// <summary>Writes the blocks, separated by empty lines.</summary>
		public bool WriteFile(string fileName)
		{
			string delimiter = Utilities.CSVDelimitor();
			try
			{
				using (StreamWriter sw = new StreamWriter(fileName))
				{
					for (int i = 0; i < blocks.Count; i++)
					{
						if (i > 0)
							sw.WriteLine();
						foreach (List<string> row in blocks[i].Cells)
						{
							List<string> quoted = new List<string>();
							foreach (string f in row)
								quoted.Add(Quote(f, delimiter));
							sw.WriteLine(string.Join(delimiter, quoted.ToArray()));
						}
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static string Quote(string field, string delimiter)
		{
			if (field.Contains(delimiter) || field.Contains("\""))
				return "\"" + field.Replace("\"", "\"\"") + "\"";
			return field;
		}

		private static List<string> SplitLine(string line, char delimiter)
		{
			List<string> fields = new List<string>();
			StringBuilder sb = new StringBuilder();
			bool inQuotes = false;
			for (int i = 0; i < line.Length; i++)
			{
				char ch = line[i];
				if (inQuotes)
				{
					if (ch == '"' && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
					else if (ch == '"') inQuotes = false;
					else sb.Append(ch);
				}
				else if (ch == '"') inQuotes = true;
				else if (ch == delimiter) { fields.Add(sb.ToString()); sb.Length = 0; }
				else sb.Append(ch);
			}
			fields.Add(sb.ToString());
			return fields;
		}
	}
}
