// Stand-in for DevExpress.XtraPrinting: a PrintingSystem holding a document as plain text
// pages, the PrintControl that shows them, and (in Export.Pdf) a small writer of those pages
// as a PDF file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting
{
    /// <summary>A created document: pages of text lines.</summary>
    public class PrintingSystem : IDisposable
    {
        /// <summary>Lines per page and characters per line of the plain text pages.</summary>
        public const int LinesPerPage = 60, CharsPerLine = 95;

        /// <summary>
        /// Pages here are arrays of wrapped text lines, unlike DevExpress, whose PrintingSystem
        /// pages are laid-out graphic pages with their own sizes and margins.
        /// </summary>
        public List<string[]> Pages { get; } = new List<string[]>();
        public string DocumentName { get; set; } = string.Empty;

        public event EventHandler DocumentChanged;

        /// <summary>Replaces the document by <paramref name="lines"/>, wrapped and cut into pages.</summary>
        public void SetDocument(string name, IEnumerable<string> lines)
        {
            DocumentName = name ?? string.Empty;
            Pages.Clear();
            var page = new List<string>();
            foreach (string line in lines)
            {
                foreach (string part in Wrap(line ?? string.Empty))
                {
                    if (part == "\f") { if (page.Count > 0) { Pages.Add(page.ToArray()); page.Clear(); } continue; }
                    page.Add(part);
                    if (page.Count == LinesPerPage) { Pages.Add(page.ToArray()); page.Clear(); }
                }
            }
            if (page.Count > 0 || Pages.Count == 0) Pages.Add(page.ToArray());
            DocumentChanged?.Invoke(this, EventArgs.Empty);
        }

        private static IEnumerable<string> Wrap(string line)
        {
            if (line == "\f") { yield return line; yield break; }
            line = line.Replace("\t", "    ").Replace("\r", string.Empty);
            foreach (string l in line.Split('\n'))
            {
                string rest = l;
                while (rest.Length > CharsPerLine)
                {
                    int cut = rest.LastIndexOf(' ', CharsPerLine);
                    if (cut <= 0) cut = CharsPerLine;
                    yield return rest.Substring(0, cut);
                    rest = rest.Substring(cut).TrimStart(' ');
                }
                yield return rest;
            }
        }

        /// <summary>The pages as one text, pages separated by a rule.</summary>
        public string ToText()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < Pages.Count; i++)
            {
                if (i > 0) sb.AppendLine().AppendLine(string.Format("---------- page {0} of {1} ----------", i + 1, Pages.Count)).AppendLine();
                foreach (string l in Pages[i]) sb.AppendLine(l);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the text lines in Courier on A4 pages, unlike DevExpress, which exports the
        /// laid-out document with its fonts, images and graphics.
        /// </summary>
        public void ExportToPdf(string path) => Export.Pdf.PdfTextWriter.Write(path, DocumentName, Pages);

        /// <summary>
        /// An empty body in this stub; the DevExpress PrintingSystem releases its document and
        /// resources on Dispose.
        /// </summary>
        public void Dispose() { }
    }
}

namespace DevExpress.XtraPrinting.Control
{
    /// <summary>Shows the pages of a PrintingSystem as read-only text.</summary>
    public class PrintControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Pages are shown as one read-only monospace text box with page rules between them, unlike
        /// the DevExpress PrintControl, which draws each page as an image with zoom and page
        /// navigation.
        /// </summary>
        private readonly TextBox view = new TextBox();
        private PrintingSystem printingSystem;

        public PrintControl()
        {
            view.Multiline = true;
            view.ReadOnly = true;
            view.ScrollBars = ScrollBars.Both;
            view.WordWrap = false;
            view.Dock = DockStyle.Fill;
            view.Font = new Font(FontFamily.GenericMonospace, 9f);
            view.BackColor = SystemColors.Window;
            Controls.Add(view);
        }

        public bool IsMetric { get; set; }
        public Font TooltipFont { get; set; }

        public PrintingSystem PrintingSystem
        {
            get => printingSystem;
            set
            {
                if (printingSystem != null) printingSystem.DocumentChanged -= OnDocumentChanged;
                printingSystem = value;
                if (printingSystem != null) printingSystem.DocumentChanged += OnDocumentChanged;
                OnDocumentChanged(this, EventArgs.Empty);
            }
        }

        private void OnDocumentChanged(object sender, EventArgs e) => view.Text = printingSystem?.ToText() ?? string.Empty;
    }
}

namespace DevExpress.XtraPrinting.Export.Pdf
{
    /// <summary>Writes text pages as a minimal PDF (A4, Courier 9 pt, one text object per page).</summary>
    public static class PdfTextWriter
    {
        public static void Write(string path, string title, IList<string[]> pages)
        {
            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                Write(fs, title, pages);
        }

        public static void Write(Stream stream, string title, IList<string[]> pages)
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            var offsets = new List<long>();
            var output = new MemoryStream();
            void Emit(string s) { byte[] b = latin1.GetBytes(s); output.Write(b, 0, b.Length); }
            void BeginObject(int n) { while (offsets.Count < n) offsets.Add(0); offsets[n - 1] = output.Position; Emit(n + " 0 obj\n"); }

            if (pages.Count == 0) pages = new List<string[]> { new string[0] };
            int pageCount = pages.Count;
            // Objects: 1 catalog, 2 pages, 3 font, 4 info, then page/content pairs.
            Emit("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            BeginObject(1); Emit("<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
            var kids = new StringBuilder();
            for (int i = 0; i < pageCount; i++) kids.Append(5 + 2 * i).Append(" 0 R ");
            BeginObject(2); Emit("<< /Type /Pages /Kids [" + kids.ToString().TrimEnd() + "] /Count " + pageCount + " >>\nendobj\n");
            BeginObject(3); Emit("<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>\nendobj\n");
            BeginObject(4); Emit("<< /Title (" + Escape(title ?? string.Empty) + ") /Producer (Script Builder) >>\nendobj\n");
            for (int i = 0; i < pageCount; i++)
            {
                var content = new StringBuilder();
                content.Append("BT\n/F1 9 Tf\n11 TL\n40 800 Td\n");
                foreach (string line in pages[i]) content.Append('(').Append(Escape(line)).Append(") Tj T*\n");
                content.Append("ET\n");
                byte[] body = latin1.GetBytes(content.ToString());
                int pageObj = 5 + 2 * i, contentObj = pageObj + 1;
                BeginObject(pageObj);
                Emit("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + contentObj + " 0 R >>\nendobj\n");
                BeginObject(contentObj);
                Emit("<< /Length " + body.Length.ToString(CultureInfo.InvariantCulture) + " >>\nstream\n");
                output.Write(body, 0, body.Length);
                Emit("\nendstream\nendobj\n");
            }
            long xref = output.Position;
            var sb = new StringBuilder();
            sb.Append("xref\n0 ").Append(offsets.Count + 1).Append('\n');
            sb.Append("0000000000 65535 f \n");
            foreach (long o in offsets) sb.Append(o.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            sb.Append("trailer\n<< /Size ").Append(offsets.Count + 1).Append(" /Root 1 0 R /Info 4 0 R >>\nstartxref\n")
              .Append(xref.ToString(CultureInfo.InvariantCulture)).Append("\n%%EOF\n");
            Emit(sb.ToString());
            output.Position = 0;
            output.CopyTo(stream);
        }

        /// <summary>A PDF string literal body: Latin-1 characters, others as '?'.</summary>
        private static string Escape(string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c == '\\' || c == '(' || c == ')') sb.Append('\\').Append(c);
                else if (c < 32) sb.Append(' ');
                else if (c > 255 || (c >= 127 && c < 160)) sb.Append('?');
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
