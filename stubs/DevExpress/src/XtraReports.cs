// Stand-in for DevExpress.XtraReports.UI: the XtraReport base as a plain report renderer.
// CreateDocument lays the report's data rows out as plain text pages, ShowPreviewDialog shows
// them, ExportToPdf writes them as a PDF file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport : Component
    {
        private bool created;

        public string Name { get; set; } = string.Empty;
        public string DisplayName { get; set; }
        public object DataSource { get; set; }
        public PrintingSystem PrintingSystem { get; } = new PrintingSystem();

        /// <summary>Lays the data out as text pages in PrintingSystem.</summary>
        public void CreateDocument()
        {
            PrintingSystem.SetDocument(DisplayName ?? Name, GetDocumentLines());
            created = true;
        }

        /// <summary>
        /// The lines of the document: the report name, then every table of the data source
        /// with its rows, one "column: value" line per filled column.
        /// </summary>
        protected virtual IEnumerable<string> GetDocumentLines()
        {
            yield return DisplayName ?? Name;
            yield return new string('=', Math.Max(3, (DisplayName ?? Name).Length));
            yield return string.Empty;
            foreach (string line in DescribeData(DataSource)) yield return line;
        }

        /// <summary>Plain text of a DataSet, DataTable or list.</summary>
        private IEnumerable<string> DescribeData(object source)
        {
            if (source is DataSet ds)
            {
                foreach (DataTable t in ds.Tables)
                    foreach (string l in DescribeTable(t)) yield return l;
            }
            else if (source is DataTable table)
            {
                foreach (string l in DescribeTable(table)) yield return l;
            }
            else if (source is IEnumerable list && !(source is string))
            {
                int n = 0;
                foreach (object o in list)
                {
                    n++;
                    yield return string.Format("{0}. {1}", n, o);
                }
            }
            else if (source != null)
                yield return source.ToString();
        }

        private IEnumerable<string> DescribeTable(DataTable t)
        {
            if (t.Rows.Count == 0) yield break;
            yield return t.TableName;
            yield return new string('-', Math.Max(3, t.TableName.Length));
            int n = 0;
            foreach (DataRow row in t.Rows)
            {
                if (row.RowState == DataRowState.Deleted) continue;
                n++;
                yield return string.Format("[{0}]", n);
                foreach (DataColumn c in t.Columns)
                {
                    object v = row[c];
                    if (v == null || v is DBNull) continue;
                    string text = GetText(c, v);
                    if (string.IsNullOrEmpty(text)) continue;
                    yield return string.Format("  {0}: {1}", GetCaption(c), text);
                }
            }
            yield return string.Empty;
        }

        /// <summary>The heading of a column's values: its caption.</summary>
        protected virtual string GetCaption(DataColumn column) => column.Caption;

        /// <summary>
        /// The text of a filled value; images (and image bytes), which text pages cannot draw,
        /// are left out.
        /// </summary>
        protected virtual string GetText(DataColumn column, object value) =>
            value is System.Drawing.Image || value is byte[] ? null : Convert.ToString(value, CultureInfo.CurrentCulture);

        private void EnsureDocument() { if (!created) CreateDocument(); }

        /// <summary>Shows the pages in a modal preview window.</summary>
        public void ShowPreviewDialog()
        {
            EnsureDocument();
            using (var form = new Form { Text = DisplayName ?? Name, Width = 800, Height = 900, StartPosition = FormStartPosition.CenterScreen })
            {
                var view = new XtraPrinting.Control.PrintControl { Dock = DockStyle.Fill, PrintingSystem = PrintingSystem };
                form.Controls.Add(view);
                form.ShowDialog();
            }
        }

        public void ExportToPdf(string path)
        {
            EnsureDocument();
            PrintingSystem.ExportToPdf(path);
        }

        public void ExportToPdf(Stream stream)
        {
            EnsureDocument();
            XtraPrinting.Export.Pdf.PdfTextWriter.Write(stream, PrintingSystem.DocumentName, PrintingSystem.Pages);
        }
    }
}

namespace DevExpress.XtraRichEdit
{
    // Script Builder imports this namespace but uses none of its types; the rich text
    // editor stands here on the plain RichTextBox.
    public class RichEditControl : RichTextBox { }
}
