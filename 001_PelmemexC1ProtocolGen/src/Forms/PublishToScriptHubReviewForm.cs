/*
 * Builds a Script Hub upload package for one protocol version in a temporary folder, lets the user
 * review it, and saves it as a single zip. When the form is shown it works out the folder paths
 * and creates a script generator. A background worker then writes the barcode scripts, the
 * worksheet report, the summary JSON, copies of the attachments and, optionally, a project file,
 * reporting its progress to the UI. When the worker completes, the review tabs are filled from the
 * fields it set. Saving zips the Data and Attachments folders, then the whole Package folder, and
 * copies the result out; closing the form deletes the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using Pelmemex.C1.ProtocolGen.ScriptGenerator;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Ionic.Zip;
using Pelmemex.VelnoRia.Common;
using Pelmemex.C1.Programmability;
using DevExpress.XtraReports.UI;
using Pelmemex.C1.ProtocolGen.UI.Controls;
using Pelmemex.C1.ProtocolGen.Controls;
using Pelmemex.C1.ProtocolGen;
using Newtonsoft.Json;
using System.Text;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    public partial class PublishToScriptHubReviewForm : DevExpress.XtraEditors.XtraForm
    {
        private ControllerProject protocolManager;
        private C1ProtocolVersion activeVersion;
        private Bitmap protocolImage;


        /// <summary>
        /// Created in the Shown handler. The worker uses it for script generation and reads its
        /// SavedScriptBarcodeFiles afterwards.
        /// </summary>
        private C1ScriptGenerator gen;
        private ReportDataSetFactory dsf;
        /// <summary>
        /// Set by the worker thread. It stays null if generation fails before the worksheet is
        /// built, which is why UpdateSumbitData checks it.
        /// </summary>
        private ProtocolWorksheetAppStore report;
        private bool includeProjectFile;
        private string protocolRevision;


        //locations on the local machine
        private string sourceFolder = string.Empty;
        /// <summary>
        /// Folder layout, set in the Shown handler: workingFolder holds
        /// ScriptHubProtocolPackage.zip and Package. Package holds Data, Attachments, Data.zip,
        /// Attachments.zip and protocolsummary.json. Data holds the generated scripts and a second
        /// Attachments folder.
        /// </summary>
        private string workingFolder = string.Empty;
        private string workingPackageFolder = string.Empty;
        private string workingDataFolder = string.Empty;
        private string workingDataAttachmentsFolder = string.Empty;
        private string workingAttachmentFolder = string.Empty;
        private string packageZipFilePath= string.Empty;
        private string packageDataZipFilePath= string.Empty;
        private string packageAttachmentZipFilePath = string.Empty;
        private string packageImageFilePath = string.Empty;

        C1Licensing sec;

     


        /// <summary>
        /// The worker thread fills these lists. UpdateSumbitData reads them on the UI thread only
        /// after the worker has completed.
        /// </summary>
        private List<string> listOfScriptFiles = new List<string>();
        private List<string> listOfAttachments = new List<string>();


        /// <summary>
        /// Only stores its arguments. The revision is applied, and every folder and file is
        /// produced, later in the Shown handler, so SavePackage has nothing to zip until the form
        /// has been shown and the worker has finished.
        /// </summary>
        public PublishToScriptHubReviewForm(ControllerProject pm, C1ProtocolVersion version, bool includeProjectFile, string revision)
        {
            this.protocolRevision = revision;
            this.includeProjectFile = includeProjectFile;
            this.protocolManager = pm;
            this.activeVersion = version;
            this.InitializeComponent();

            // The instruction text is HTML; the label's AllowHtmlString is set in the designer.
            labelControlInstructions.Text = MessageStrings.ScriptHubPublishReviewInstructionsHTML;
        }

        private void tableLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void SubmitForPublishForm_Shown(object sender, EventArgs e)
        {
            // Only paths are computed here. The folders themselves are created at the start of the
            // worker.
            this.workingFolder = ControllerSystem.GetApplicationRandomTempPath();
            this.workingPackageFolder = Path.Combine(this.workingFolder, "Package");
            this.workingDataFolder = Path.Combine(this.workingPackageFolder, "Data");
            this.workingDataAttachmentsFolder = Path.Combine(this.workingDataFolder, "Attachments");
            this.packageDataZipFilePath = Path.Combine(this.workingPackageFolder, "Data.zip");
            this.packageAttachmentZipFilePath = Path.Combine(this.workingPackageFolder, "Attachments.zip");
            this.workingAttachmentFolder = Path.Combine(this.workingPackageFolder, "Attachments");
            // Attachment paths in the submission data are combined with this folder. An absolute
            // attachment path is used as it stands, because Path.Combine drops the first part in
            // that case.
            this.sourceFolder = Path.GetDirectoryName(this.protocolManager.ProjectFilename);

            // The final zip sits outside Package, so zipping the Package folder never picks up the
            // zip itself.
            this.packageZipFilePath = Path.Combine(workingFolder, "ScriptHubProtocolPackage.zip");
          
            this.packageImageFilePath = Path.Combine(this.workingPackageFolder, "ProtocolImage.bmp");
            // Hides the review tabs and disables the buttons while the worker runs;
            // RunWorkerCompleted reverses each of these.
            labelControlGenerateProgress.Visible = progressBarControl1.Visible = true;
            labelControlInstructions.Visible = false;
            xtraTabControl1.Visible = false;
            this.flowLayoutPanel3.Enabled = false;
            this.progressBarControl1.EditValue = 0;
            this.progressBarControl1.Properties.Minimum = 0;
            // The worker reports progress four times (10, 50, 80, 90) and the handler adds one
            // step per report, ignoring the percentage. The bar therefore ends at 4 of 5.
            this.progressBarControl1.Properties.Maximum = 5;
            this.progressBarControl1.Properties.Step = 1;
            sec = new C1Licensing("NOOP");
            // Stamps the caller's revision onto the version before generation, so the scripts and
            // the submission data both carry it.
            activeVersion.Revision = this.protocolRevision;
            // The generator writes its output files into workingDataFolder, which later becomes
            // Data.zip.
            gen = new C1ScriptGenerator(sec, activeVersion.ChipDefinition, activeVersion, this.workingDataFolder);
            gen.GenerateTextScripts = false;

            this.UseWaitCursor = true;
            this.backgroundWorker1.RunWorkerAsync();
        }

       

        private void DisplaySumbitData()
        {

        }

        private void UpdateSumbitData()
        {
            // The report is null when the worker failed before building it; the other fields are
            // still shown.
            if (this.report != null)
            {
                printControl1.PrintingSystem = this.report.PrintingSystem;
            }
            // Displays the submission data in the same indented JSON form that the worker writes
            // to protocolsummary.json.
            memoEditCustomerData.Text = JsonConvert.SerializeObject(activeVersion.AppStoreSubmissionData, Newtonsoft.Json.Formatting.Indented);

            listBoxControlScripts.Items.Clear();
            foreach (var d in this.listOfScriptFiles)
            {
                listBoxControlScripts.Items.Add(d);
            }

            listBoxControl1.Items.Clear();
            foreach (var d in this.listOfAttachments)
            {
                listBoxControl1.Items.Add(d);
            }
        }
 

        private void simpleButton5_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = "Zip File|*.zip";
            var suggestedFileName = string.Format("{0} {1} ScriptHub Upload.zip", this.activeVersion.Name, this.activeVersion.VersionOrRevisionScriptString);
            // Replaces each character not allowed in a file name with '-'; for example, the name
            // "A/B" becomes "A-B".
            foreach(var i in Path.GetInvalidFileNameChars())
            {
                suggestedFileName = suggestedFileName.Replace(i, '-');
            }

            saveFileDialog1.FileName = suggestedFileName;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                SavePackage(saveFileDialog1.FileName);
            }
        }

        /// <summary>
        /// Builds the upload package from the working folder and copies it to the file.
        /// </summary>
        public void SavePackage(string fileName)
        {
            try
            {
                using (ZipFile zip1 = new ZipFile())
                {
                    // RampRates.xml is removed so it is not included in Data.zip.
                    var pathToRampRates = Path.Combine(this.workingDataFolder, "RampRates.xml");
                    if (File.Exists(pathToRampRates))
                    {
                        File.Delete(pathToRampRates);
                    }

                    zip1.AddDirectory(this.workingDataFolder);
                    zip1.Save(this.packageDataZipFilePath);
                }

                try
                {
                    // Data must be removed once it is zipped. Otherwise the final zip of Package
                    // would contain both Data.zip and the loose Data folder. A failed delete
                    // becomes a readable exception for the catch below.
                    Directory.Delete(this.workingDataFolder, true);
                }
                catch
                {
                    var msg = string.Format("Cannot delete temporary directory\n{0}\nEnsure there are no read only files in the directory.", this.workingDataFolder);
                    throw new Exception(msg);
                }

                using (ZipFile zip1 = new ZipFile())
                {

                    // Attachments.zip is built from the Package/Attachments copy. The
                    // Data/Attachments copy is already inside Data.zip.
                    zip1.AddDirectory(this.workingAttachmentFolder);
                    zip1.Save(this.packageAttachmentZipFilePath);
                }

                try
                {
                    Directory.Delete(this.workingAttachmentFolder, true);
                }
                catch
                {
                    var msg = string.Format("Cannot delete temporary directory\n{0}\nEnsure there are no read only files in the directory.", this.workingAttachmentFolder);
                    throw new Exception(msg);
                }

                //combine everything into one packge
                using (ZipFile zip1 = new ZipFile())
                {
                    zip1.AddDirectory(this.workingPackageFolder);
                    // The Package folder now holds only Data.zip, Attachments.zip, the PDF,
                    // protocolsummary.json and any other top-level files.
                    zip1.Save(this.packageZipFilePath);
                }

                // File.Copy without the overwrite flag throws if the target exists, so an existing
                // target file is deleted first.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                File.Copy(this.packageZipFilePath, fileName);

                // Setting DialogResult closes a form shown modally, which runs the FormClosed
                // cleanup. The copy at fileName is outside the working folder and survives it.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Any failure, including the rewrapped delete errors, is shown to the user and
                // cancels the form.
                XtraMessageBox.Show("Error creating the upload package.\n" + ex.Message);
                DialogResult = DialogResult.Cancel;
            }
        }


       

        private void simpleButton4_Click(object sender, EventArgs e)
        {
            // The designer hides the control box, so this button or a completed save is the usual
            // way to close the form.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It talks to the UI only through ReportProgress, the fields
        /// it fills and e.Result.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // CreateDirectory also creates missing parent folders, and calling it on an
                // existing folder is harmless.
                Directory.CreateDirectory(this.workingFolder);
                Directory.CreateDirectory(this.workingPackageFolder);
                Directory.CreateDirectory(this.workingDataFolder);
                Directory.CreateDirectory(this.workingDataAttachmentsFolder);
                Directory.CreateDirectory(this.workingAttachmentFolder);
               
                backgroundWorker1.ReportProgress(10, "Generating Scripts");
                //Generate Scripts

                foreach (var script in activeVersion.Scripts)
                {
                    var explodedScript =  ControllerScript.GetExplodedScript(script);
                    // A script is generated once per matching barcode. For example, two scripts
                    // and one key whose support has three maps, each matching one barcode, give
                    // six generator calls.
                    foreach (var IFCSupportKey in activeVersion.AppStoreSubmissionData.IFCSupports)
                    {
                        // Keys are matched case-insensitively by upper-casing both sides.
                        foreach (var ifcSupport in activeVersion.ChipDefinition.PublicationControl.IFCSupports.Where(x => x.Key.ToUpper() == IFCSupportKey.ToUpper()))
                        {
                            foreach (var ifcMap in ifcSupport.BarcodeMaps)
                            {
                                foreach (var barcode in activeVersion.ChipDefinition.Barcodes.Where(x => x.Barcode == ifcMap.Item1))
                                {
                                    // Item1 of the map selects the barcode, and Item2 is passed
                                    // through to the generator with it.
                                    gen.GenerateScriptForBarcode(explodedScript, barcode, ifcMap.Item2);
                                }
                            }
                        }
                    }
                }

                // After this call, SavedScriptBarcodeFiles lists what was written; the validation
                // loop below reads it.
                gen.SaveOutputFiles(activeVersion, this.workingDataFolder);
                double estimatedTimeToImageInHours = 0;
                backgroundWorker1.ReportProgress(50, "Creating Protocol Worksheet");
                var rsfVersion = System.Windows.Forms.Application.ProductVersion;

                dsf = new ReportDataSetFactory(rsfVersion, activeVersion, protocolManager);
                using (var scriptImageGen = new ControlChipInletAssignment())
                {
                    using (var protocolImageGenerator = new ProtocolFlowChartControl())
                    {
                        
                        protocolImageGenerator.ConfigureForBitmap();
                        // Both controls are attached only while the data set is built and detached
                        // right after. This keeps the factory from holding them once the using
                        // blocks dispose them.
                        dsf.iScriptGenerator = scriptImageGen;
                        dsf.iProtocolGenerator = protocolImageGenerator;
                        dsf.CreateDataSet(string.Empty, true);
                        dsf.iScriptGenerator = null;
                        dsf.iProtocolGenerator = null;

                        foreach (var s in activeVersion.Scripts)
                        {
                            var protocol = new ThermalProtocolCreator(s);
                            // Uses the middle barcode, such as index 2 of 5 or 2 of 4. This needs
                            // at least one barcode.
                            var barcodeDefinition = activeVersion.ChipDefinition.Barcodes[activeVersion.ChipDefinition.Barcodes.Length / 2];
                            var template = protocol.GetReportProtocolModelTemplate(barcodeDefinition);
                            dsf.AddScriptThermalProtocol(s.Name, template);
                        }

                        ScriptValidateAndEstimate validate = new ScriptValidateAndEstimate(this.workingDataFolder);

                        // Item3 is the saved file path. An entry is skipped when the file is
                        // missing or the system is not supported, so it then adds no estimate.
                        foreach (var scriptFile in gen.SavedScriptBarcodeFiles)
                        {
                            if (File.Exists(scriptFile.Item3))
                            {
                                if(ScriptValidateAndEstimate.SystemSupported())
                                {
                                    validate.ValidateScript(scriptFile.Item3);
                                    dsf.AddScriptBarcodeEstimate(scriptFile.Item1, scriptFile.Item2, validate.LastRun);

                                    //Use the TE time for the first barcode only, these estimates could be used elsewhere
                                    if (scriptFile.Item2 == gen.SavedScriptBarcodeFiles[0].Item2)
                                    {
                                        // For example, with saved entries whose Item2 values are
                                        // A, B and A, only the two A entries add their hours.
                                        estimatedTimeToImageInHours += validate.LastRun.TotalHours;
                                    }
                                }
                            }

                        }
                        try
                        {
                            // Removes any Users folder under Data before packaging. A failed
                            // delete is ignored so that generation continues.
                            var usersPath = System.IO.Path.Combine(this.workingDataFolder, "Users");
                            if (System.IO.Directory.Exists(usersPath))
                            {
                                System.IO.Directory.Delete(usersPath, true);
                            }
                        }
                        catch
                        {
                           
                        }
                        this.report = dsf.GenerateProtocolWorksheetAppStore();

                        var tempQrcpdfPath = System.IO.Path.Combine(this.workingPackageFolder, this.dsf.QRCFilename);
                        // The PDF is written at the Package root and then copied into Data, so it
                        // ends up both at the top level and inside Data.zip.
                        this.report.ExportToPdf(tempQrcpdfPath);

                        var c1QrcpdfPath = System.IO.Path.Combine(this.workingDataFolder, this.dsf.QRCFilename);
                        File.Copy(tempQrcpdfPath, c1QrcpdfPath);


                    }
                }

                // Replaced rather than appended to, so generating again does not repeat the script
                // entries.
                activeVersion.AppStoreSubmissionData.ScriptDatas = new List<C1ProtocolVersionSubmissionData.ScriptData>();
               
                foreach (var script in activeVersion.Scripts)
                {
                    // Hidden scripts are left out of the submission data.
                    if (!script.Hidden)
                    {
                        var ssd = new C1ProtocolVersionSubmissionData.ScriptData();
                        ssd.Name = script.Name;
                        ssd.Description = script.Description;
                        ssd.Instructions = script.SpecialInstructions;
                        activeVersion.AppStoreSubmissionData.ScriptDatas.Add(ssd);
                        foreach(var step in script.Steps)
                        {
                            var std = new C1ProtocolVersionSubmissionData.StepData();
                            std.IncubationTime = step.Incubation.GetIncubationDuration();
                            std.StepType = step.StepType.ToString();
                            std.Name = step.Name;
                            if (step.Reagent != null)
                            {
                                // Builds a hex colour from the RGB values; for example, R=255,
                                // G=128, B=0 gives "#FF8000". Steps without a reagent keep Color
                                // unset.
                                std.Color = "#" + step.Reagent.DisplayColor.R.ToString("X2") + step.Reagent.DisplayColor.G.ToString("X2") + step.Reagent.DisplayColor.B.ToString("X2");
                            }
                            ssd.StepDatas.Add(std);
                        }
                    }
                }

                // This stays 0 when no script file could be validated.
                activeVersion.AppStoreSubmissionData.Performance.EstimatedRunTimeHours = estimatedTimeToImageInHours;
                activeVersion.AppStoreSubmissionData.Revision = this.activeVersion.Revision;

                backgroundWorker1.ReportProgress(80, "Copying Attachements");

                //Serialize the data for the script hub
                var json = JsonConvert.SerializeObject(this.activeVersion.AppStoreSubmissionData, Newtonsoft.Json.Formatting.Indented);
                // Written only after ScriptDatas, the run time and the revision are set, so the
                // JSON includes them.
                File.WriteAllText(System.IO.Path.Combine(this.workingPackageFolder, "protocolsummary.json"), json, Encoding.UTF8);

                foreach (var a in this.activeVersion.AppStoreSubmissionData.FileAttachments)
                {
                    // Each attachment is stored under its file name alone. Two attachments with
                    // the same name make the second File.Copy throw, and that error ends up in
                    // e.Result.
                    var f = Path.Combine(this.workingAttachmentFolder, Path.GetFileName(a.Path));
                    File.Copy(Path.Combine(this.sourceFolder, a.Path), f);
                    var attributes = System.IO.File.GetAttributes(f);
                    // Clears ReadOnly so that the Directory.Delete calls in SavePackage and
                    // FormClosed can remove the copies.
                    System.IO.File.SetAttributes(f, attributes & ~System.IO.FileAttributes.ReadOnly);

                    
                    // A second copy goes under Data/Attachments, so it is also packed into
                    // Data.zip.
                    f = Path.Combine(this.workingDataAttachmentsFolder, Path.GetFileName(a.Path));
                    File.Copy(Path.Combine(this.sourceFolder, a.Path), f);
                    attributes = System.IO.File.GetAttributes(f);
                    System.IO.File.SetAttributes(f, attributes & ~System.IO.FileAttributes.ReadOnly);
                }

                if (this.includeProjectFile == true)
                {
                    var userProjectFile = new C1ProtocolProject();
                    // The shipped project carries a copy of the version renumbered as version 1
                    // with parent 0, empty submission data and the received state. Authors,
                    // institution and lab are taken from the submission data.
                    C1ProtocolVersion newVersion = new C1ProtocolVersion(this.activeVersion);
                    newVersion.VersionNumber = 1;
                    newVersion.ParentVersionNumber = 0;
                    newVersion.GenerateScriptsDate = DateTime.Now;
                    newVersion.Author = this.activeVersion.AppStoreSubmissionData.Authors;
                    newVersion.Institution = this.activeVersion.AppStoreSubmissionData.Institution;
                    newVersion.Lab = this.activeVersion.AppStoreSubmissionData.Lab;
                    newVersion.AppStoreSubmissionData = new C1ProtocolVersionSubmissionData();
                    newVersion.VersionState = C1ProtocolVersion.VersionStates.Receieved;
                    userProjectFile.AddVersion(newVersion);
                    newVersion.ChipDefinition = this.activeVersion.ChipDefinition;

                    // Written into Data, so the project file is packed into Data.zip.
                    var userProjectFilePath = System.IO.Path.Combine(this.workingDataFolder, string.Format("{0}.c1p", newVersion.FileSafeVersionName));

                    IFormatter formatter = new BinaryFormatter();
                    Stream stream = null;
                    try
                    {
                        // FileMode.Create replaces any existing file of that name.
                        stream = new FileStream(userProjectFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
                        formatter.Serialize(stream, userProjectFile);
                    }
                    catch (SerializationException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Close();
                        }
                    }

                }

                DirectoryInfo d = new DirectoryInfo(this.workingDataFolder);
                // "*.py*" matches any extension starting with "py", such as .py or .pyc, in all
                // subfolders of Data.
                FileInfo[] Files = d.GetFiles("*.py*", SearchOption.AllDirectories);
                this.listOfScriptFiles.Clear();
                for (int i = 0; i < Files.Length; i++)
                {
                    FileInfo file = Files[i];
                    // Full paths are kept because the script list's selection handler opens the
                    // file from this string.
                    listOfScriptFiles.Add(file.FullName);
                }

                d = new DirectoryInfo(this.workingAttachmentFolder);
                Files = d.GetFiles("*.*", SearchOption.AllDirectories);
                this.listOfAttachments.Clear();
                for (int i = 0; i < Files.Length; i++)
                {
                    FileInfo file = Files[i];
                    // Only file names are kept, because this list is for display.
                    listOfAttachments.Add(Path.GetFileName(file.FullName));
                }

                backgroundWorker1.ReportProgress(90, "Complete");
            }
            catch (Exception ex)
            {
                // The exception is stored rather than rethrown, so the completion handler decides
                // what to show.
                e.Result = ex;
            }
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.UseWaitCursor = false;
            labelControlGenerateProgress.Visible = progressBarControl1.Visible = false;
            labelControlInstructions.Visible = true;
            xtraTabControl1.Visible = true;
            this.flowLayoutPanel3.Enabled = true;
            // Runs even when the worker failed, so whatever was produced before the error is still
            // displayed.
            UpdateSumbitData();

            // On failure the message shows the stored exception, and the form then closes as
            // cancelled.
            if ((e.Result != null) && (!string.IsNullOrWhiteSpace(e.Result.ToString())))
            {
                XtraMessageBox.Show(string.Format("There was an error generating the package\n{0}", e.Result));
                this.DialogResult = DialogResult.Cancel;
            }
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState carries the step text passed to ReportProgress.
            labelControlGenerateProgress.Text = e.UserState.ToString();
            progressBarControl1.Increment(1);
        }

        private void PublishToAppStoreForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            //Cleanup the working folder.
            if (Directory.Exists(workingFolder))
            {
                try
                {
                    // Removes everything, including the package zip and any unsaved output. Errors
                    // are ignored so that closing never fails.
                    Directory.Delete(this.workingFolder, true);
                }
                catch
                {
                }
            }
        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {
            // Passing a folder path to Process.Start opens that folder in the Windows shell for
            // review.
            System.Diagnostics.Process.Start(this.workingPackageFolder);
        }

        private void listBoxControlScripts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The items are the full paths collected by the worker, so the selection can be read
            // directly as a file path.
            var scriptfile = ((string)listBoxControlScripts.SelectedItem);
            if (string.IsNullOrWhiteSpace(scriptfile)) 
                return;

            try
            {
                // Errors while reading are shown in the text box instead of being thrown.
                memoEditSciptText.Text = Cipher.ReadEncodedFile(scriptfile, Cipher.Scheme.TopazScheme);
            }
            catch (Exception ex)
            {
                memoEditSciptText.Text = "Failed to read script file : "+ex.Message;   
            }
        }
    }
}
