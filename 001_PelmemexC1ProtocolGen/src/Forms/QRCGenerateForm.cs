/*
 * Builds a worksheet data set for a version, turns it into a QRCReport, and either hands the
 * report back to the caller or exports it as a PDF. CreateWorksheetData lends two image generator
 * controls to the factory while the data set is built. It then adds one thermal profile per
 * script. CreateReport feeds the note box and the active version through it and keeps the result
 * in the report field. SavePdf builds the report first only if none exists yet. Both button
 * handlers show any exception in a message box and leave the dialog open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Pelmemex.C1.ProtocolGen.Controls;
using Pelmemex.C1.ProtocolGen.UI.Controls;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Builds the protocol worksheet of the active version. "Preview" returns OK with Report set
    /// (the caller previews it); "Save PDF" writes the worksheet to a PDF file.
    /// </summary>
    public class QRCGenerateForm : XtraForm
    {
        /// <summary>
        /// Supplies the active version and the project file name used for the save dialog's
        /// starting folder.
        /// </summary>
        private ControllerProject protocolControl;
        /// <summary>
        /// Null until CreateReport runs; once it is set, SavePdf reuses it instead of building a
        /// new one.
        /// </summary>
        private QRCReport report = null;
        private Label labelNote;
        private TextBox textBoxNote;
        private SimpleButton simpleButtonPreview;
        private SimpleButton simpleButtonPdf;
        private SimpleButton simpleButtonCancel;

        public QRCGenerateForm(ControllerProject ctrl)
        {
            this.protocolControl = ctrl;
            InitializeComponent();
        }

        public QRCReport Report
        {
            get { return this.report; }
        }

        /// <summary>
        /// Fills the worksheet data set of a version: protocol and chip images, reagents and the
        /// thermal profile of each script.
        /// </summary>
        public static ReportDataSetFactory CreateWorksheetData(ControllerProject ctrl, C1ProtocolVersion version, string note)
        {
            ReportDataSetFactory dsf = new ReportDataSetFactory(Application.ProductVersion, version, ctrl);
            // Both generator controls are disposed when these blocks end, so the factory's
            // references to them are cleared before that happens.
            using (var scriptImageGen = new ControlChipInletAssignment())
            {
                using (var protocolImageGenerator = new ProtocolFlowChartControl())
                {
                    // Done before the control is handed to the factory.
                    protocolImageGenerator.ConfigureForBitmap();
                    dsf.iScriptGenerator = scriptImageGen;
                    dsf.iProtocolGenerator = protocolImageGenerator;
                    dsf.CreateDataSet(note, false);
                    dsf.iScriptGenerator = null;
                    dsf.iProtocolGenerator = null;
                }
            }

            // Thermal profiles are added only when the version has a chip definition with at least
            // one barcode; otherwise the data set has none.
            if ((version.ChipDefinition != null) && (version.ChipDefinition.Barcodes.Length > 0))
            {
                // Takes the middle barcode: with 5 barcodes the index is 5 / 2 = 2, and with 4 it
                // is also 2, the upper of the two middle ones.
                var barcodeDefinition = version.ChipDefinition.Barcodes[version.ChipDefinition.Barcodes.Length / 2];
                foreach (var s in version.Scripts)
                {
                    // One profile per script, stored under the script's name.
                    var protocol = new ThermalProtocolCreator(s);
                    dsf.AddScriptThermalProtocol(s.Name, protocol.GetReportProtocolModelTemplate(barcodeDefinition));
                }
            }
            return dsf;
        }

        /// <summary>
        /// Builds the worksheet report of the active version.
        /// </summary>
        public QRCReport CreateReport()
        {
            // The note is read at the moment of the call, so later edits to the box do not reach a
            // report that is already built.
            ReportDataSetFactory dsf = CreateWorksheetData(this.protocolControl, this.protocolControl.ActiveVersion, this.textBoxNote.Text);
            this.report = dsf.GenerateQRCReport();
            return this.report;
        }

        /// <summary>
        /// Writes the worksheet to the PDF file, replacing one that is there.
        /// </summary>
        public void SavePdf(string fileName)
        {
            // A report built earlier by CreateReport is exported as it is.
            if (this.report == null)
            {
                CreateReport();
            }
            // An existing file is deleted before the export; if Delete throws, for example on a
            // locked file, the click handler reports it.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            this.report.ExportToPdf(fileName);
        }

        private void simpleButtonPreview_Click(object sender, EventArgs e)
        {
            try
            {
                // The finally block clears the wait cursor whether the build succeeds or throws.
                this.UseWaitCursor = true;
                CreateReport();
                // Reached only when CreateReport did not throw, so a caller that gets OK finds
                // Report set.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("The protocol worksheet could not be created.\n" + ex.Message, "Protocol Worksheet", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                this.UseWaitCursor = false;
            }
        }

        private void simpleButtonPdf_Click(object sender, EventArgs e)
        {
            C1ProtocolVersion version = this.protocolControl.ActiveVersion;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "PDF File|*.pdf";
                // A separate factory is constructed here only to get the suggested file name for
                // the version.
                dlg.FileName = new ReportDataSetFactory(Application.ProductVersion, version, this.protocolControl).QRCFilename;
                // Starts in the project's folder when the project has a file name; otherwise the
                // dialog uses its default folder.
                if (!string.IsNullOrWhiteSpace(this.protocolControl.ProjectFilename))
                {
                    dlg.InitialDirectory = Path.GetDirectoryName(this.protocolControl.ProjectFilename);
                }
                // Cancelling the save dialog returns quietly and leaves this form open.
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    this.UseWaitCursor = true;
                    SavePdf(dlg.FileName);
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show("The protocol worksheet could not be saved.\n" + ex.Message, "Protocol Worksheet", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                finally
                {
                    this.UseWaitCursor = false;
                }
            }
        }

        /// <summary>
        /// Preview is the AcceptButton, so Enter previews, and the Close button closes with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelNote = new Label();
            this.textBoxNote = new TextBox();
            this.simpleButtonPreview = new SimpleButton();
            this.simpleButtonPdf = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();

            this.labelNote.Text = "Note printed on the worksheet:";
            this.labelNote.Location = new Point(12, 12);
            this.labelNote.AutoSize = true;
            this.textBoxNote.Location = new Point(12, 32);
            this.textBoxNote.Size = new Size(400, 60);
            this.textBoxNote.Multiline = true;

            this.simpleButtonPreview.Text = "Preview";
            this.simpleButtonPreview.Location = new Point(168, 104);
            this.simpleButtonPreview.Click += new EventHandler(this.simpleButtonPreview_Click);
            this.simpleButtonPdf.Text = "Save PDF...";
            this.simpleButtonPdf.Location = new Point(249, 104);
            this.simpleButtonPdf.Click += new EventHandler(this.simpleButtonPdf_Click);
            this.simpleButtonCancel.Text = "Close";
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(337, 104);

            this.Controls.Add(this.labelNote);
            this.Controls.Add(this.textBoxNote);
            this.Controls.Add(this.simpleButtonPreview);
            this.Controls.Add(this.simpleButtonPdf);
            this.Controls.Add(this.simpleButtonCancel);
            this.AcceptButton = this.simpleButtonPreview;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(424, 140);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Protocol Worksheet";
        }
    }
}
