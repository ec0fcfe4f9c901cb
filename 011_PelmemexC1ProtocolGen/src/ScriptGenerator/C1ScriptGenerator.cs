using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.C1.ProtocolGen.ScriptGenerator
{
    /// <summary>
    /// A generic script generator class to extend for python file output.
    /// </summary>
    public class C1ScriptGenerator
    {
        /// <summary>
        /// The key to use
        /// </summary>
        internal Programmability.C1Licensing security = null;

        /// <summary>
        /// The chip definition to use
        /// </summary>
        internal C1ProtocolChipDefinition chipDef = null;

        /// <summary>
        /// The version
        /// </summary>
        internal C1ProtocolVersion version = null;

        /// <summary>
        /// The chip inlet mapping for this version
        /// </summary>
        internal ChipInletMapping chipInletMap = null;

        /// <summary>
        /// A value specifying that output should be generated in text files named .pyd
        /// </summary>
        public bool GenerateTextScripts { get; set; }

        /// <summary>
        /// Gets an array of the paths of generated files
        /// </summary>
        public string[] GeneratedScriptPaths { get { return savedScriptPaths.ToArray(); } }

        /// <summary>
        /// Gets the generated scripts
        /// </summary>
        public C1ScriptGeneratorScript[] GeneratedScripts { get { return generatedScripts.ToArray(); } }

        #region Output Paths
        /// <summary>
        /// The path to save the generated scripts
        /// </summary>
        protected string outputPath = string.Empty;

        protected string outputScriptPath = string.Empty;

        protected string outputTextScriptPath = string.Empty;

        protected string outputCommonPath = string.Empty;

        protected string outputProtocolPath = string.Empty;
        #endregion

        #region Saved File Data
        private List<string> savedScriptPaths = new List<string>();
        #endregion

        #region Generated Scripts Data
        /// <summary>
        /// Contains the generated scripts dictionary to output
        /// </summary>
        protected List<C1ScriptGeneratorScript> generatedScripts = new List<C1ScriptGeneratorScript>();
        #endregion

        /// <summary>
        /// The C1 system canonnical script path hard coded
        /// </summary>
        internal string c1systemScriptsPath = @"C:\Data\Scripts";

        /// <summary>
        /// Holds the thermal protocol data for including in output
        /// </summary>
        internal List<Tuple<C1ProtocolScriptStep, Guid, ProtocolModelTemplate>> applicationThermalProtocols = new List<Tuple<C1ProtocolScriptStep, Guid, ProtocolModelTemplate>>();

        #region Constructors
        /// <summary>
        /// Initialize the C1 script generator base class
        /// </summary>
        /// <param name="chipDef"></param>
        /// <param name="version"></param>
        public C1ScriptGenerator(Programmability.C1Licensing sec, C1ProtocolChipDefinition chipDef, C1ProtocolVersion version, string c1SystemScriptPath)
        {
            // The inlet map comes from the constructor's version. SaveOutputFiles' own version
            // parameter is used only to name the project file.
            this.chipInletMap = new ChipInletMapping(version);
            this.chipDef = chipDef;
            this.version = version;
            this.security = sec;
            this.c1systemScriptsPath = c1SystemScriptPath;
        }
        #endregion
        #region Public Interface
        /// <summary>
        /// Generate the script object with the specified barcode instance.
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public void GenerateScriptForBarcode(C1ProtocolScript script, C1ProtocolChipDefinition.BarcodeDefinition barcode)
        {
            // Each call appends; the list is never cleared, so every script generated so far is
            // written on each save.
            generatedScripts.Add(new C1ScriptGeneratorScript(this, script, barcode));
        }

        /// <summary>
        /// Generate the script object with the specified barcode instance and barcode graphic.
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public void GenerateScriptForBarcode(C1ProtocolScript script, C1ProtocolChipDefinition.BarcodeDefinition barcode, string publicationSupportedBarcodes)
        {
            generatedScripts.Add(new C1ScriptGeneratorScript(this, script, barcode, publicationSupportedBarcodes));
        }

        /// <summary>
        /// Saved file script list for printing to execution
        /// </summary>
        private List<Tuple<string, string, string>> savedScriptBarcodeFiles = new List<Tuple<string, string, string>>();

        /// <summary>
        /// Gets the file paths for all the barcode generated scripts
        /// </summary>
        /// <returns></returns>
        public Tuple<string, string, string>[] SavedScriptBarcodeFiles
        {
            get
            {
                return savedScriptBarcodeFiles.ToArray();
            }
        }

        /// <summary>
        /// Prepares everything for output and actually saves it to disk
        /// </summary>
        /// <param name="version"></param>
        /// <param name="outputFolder"></param>
        public void SaveOutputFiles(C1ProtocolVersion version, string outputFolder)
        {
            try
            {
                // reset
                savedScriptBarcodeFiles = new List<Tuple<string, string, string>>();
                // Reset so SavedScriptBarcodeFiles and GeneratedScriptPaths reflect only this
                // save.
                savedScriptPaths = new List<string>();

                // get paths prepared
                outputPath = outputFolder;
                PrepareOutputFolder();

                // pre-determine if we want to overwrite any existing files
                DialogResult overwriteConfirmed = DialogResult.Yes;
                // The user is asked once, at the first existing .pyc. Answering No returns before
                // any file is written, though the folders already exist.
                bool overwriteRequired = false;
                foreach (var generatedScript in generatedScripts)
                {
                    foreach (var script in generatedScript.GeneratedScripts)
                    {
                        var filename = Path.Combine(outputScriptPath, script.Item1) + ".pyc";
                        if (File.Exists(filename))
                        {
                            string msg = "One or more scripts already exist in the destination.\nWould you like to overwrite the existing files?";
                            overwriteConfirmed = DevExpress.XtraEditors.XtraMessageBox.Show(msg, "Generate Scripts", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            if (overwriteConfirmed != DialogResult.Yes) return;

                            overwriteRequired = true;
                            break;
                        }
                    }

                    if (overwriteRequired) break;
                }

                // build the project file
                {
                    var projectFile = new StringBuilder();

                    // save the script files
                    foreach (C1ScriptGeneratorScript generatedScript in generatedScripts)
                    {
                        foreach (var script in generatedScript.GeneratedScripts)
                        {
                            var filename = Path.Combine(outputScriptPath, script.Item1) + ".pyc";
                            // Delete first so the encoded output fully replaces any earlier file.
                            if (File.Exists(filename)) File.Delete(filename);
                            Cipher.WriteEncodedFile(script.Item2, filename, Cipher.Scheme.TopazScheme);

                            // When a supported-barcodes string was given, the barcode's display
                            // name is derived from it. Otherwise its ToString is used.
                            if (!string.IsNullOrWhiteSpace(generatedScript.PublicationSupportedBarcodes))
                            {
                                savedScriptBarcodeFiles.Add(new Tuple<string, string, string>(generatedScript.Script.Name, generatedScript.Barcode.DisplayName(generatedScript.PublicationSupportedBarcodes), filename));
                            }
                            else
                            {
                                savedScriptBarcodeFiles.Add(new Tuple<string, string, string>(generatedScript.Script.Name, generatedScript.Barcode.ToString(), filename));
                            }

                            savedScriptPaths.Add(filename);
                            // The project file lists script file names relative to the Scripts
                            // folder, one per line, in generation order.
                            projectFile.AppendLine(script.Item1 + ".pyc");

                            // write a script in text format (used for development debug)
                            if (GenerateTextScripts)
                            {
                                var filenameTxt = Path.Combine(outputTextScriptPath, script.Item1) + ".pyd";
                                if (File.Exists(filenameTxt)) File.Delete(filenameTxt);
                                // Plain, unencrypted text; the folder exists only if
                                // GenerateTextScripts was already true when PrepareOutputFolder
                                // ran.
                                File.WriteAllText(filenameTxt, script.Item2);
                            }
                        }
                    }

                    // save the project file for all the scripts
                    var projFile = string.Format("{0} {1}.prj", version.Name, version.VersionOrRevisionScriptString);
                    // Invalid file name characters become '-', e.g. name "A/B" with revision "2"
                    // gives "A-B 2.prj".
                    foreach (var c in Path.GetInvalidFileNameChars()) projFile = projFile.Replace(c, '-');
                    var projPath = Path.Combine(outputScriptPath, projFile);
                    if (File.Exists(projPath)) File.Delete(projPath);
                    File.WriteAllText(projPath, projectFile.ToString());

                    // save the thermal cycle protocols

                    foreach (var path in applicationThermalProtocols)
                    {
                        // Thermal protocols are named by their Guid, so entries sharing a Guid
                        // overwrite each other and the last one wins.
                        var filename = Path.Combine(outputProtocolPath, string.Format("{0}.pclc", path.Item2.ToString()));

                        if (File.Exists(filename)) File.Delete(filename);

                        if (!path.Item3.SaveToFile(filename))
                        {
                            // Ends the save; scripts and project file already written stay on
                            // disk.
                            throw new Exception("Failed to save thermal protocol file " + filename);
                        }
                    }

                    // copy over all the chip scripts c1 barcode files
                    foreach (C1ProtocolChipDefinition.BarcodeDefinition bc in chipDef.Barcodes)
                    {
                        var barcodeFile = Path.Combine(chipDef.BaseTemplatePath, bc.C1Library);
                        var outputBarcodeFile = Path.Combine(outputCommonPath, bc.C1Library);

                        // Copy failures end the save with an error, so a missing library in
                        // Common is reported.
                        if (File.Exists(outputBarcodeFile)) File.Delete(outputBarcodeFile);
                        File.Copy(barcodeFile, outputBarcodeFile);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including those from the dialog and encoding, surfaces as
                // C1ScriptGeneratorException, with the original as inner exception.
                throw new C1ScriptGeneratorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Class represents a generator error
        /// </summary>
        public class C1ScriptGeneratorException : Exception
        {
            /// <summary>
            /// Create
            /// </summary>
            /// <param name="msg"></param>
            /// <param name="ex"></param>
            public C1ScriptGeneratorException(string msg, Exception ex) : base(msg, ex) { }
        }
        #endregion

        #region  Helper Functions

        /// <summary>
        /// Prepare all the output directories in which to save files.
        /// </summary>
        protected void PrepareOutputFolder()
        {
            // create output paths we need
            // Scripts = scripts, common (to hold reader barcode), and thermalprotocols
            // Debug = Unencrypted scripts
            outputScriptPath = Path.Combine(outputPath, "Scripts");
            // Layout: Scripts holds the .pyc and .prj files; Common and ThermalProtocols sit under
            // Scripts, and UnencryptedScripts sits beside it.
            outputTextScriptPath = Path.Combine(outputPath, "UnencryptedScripts");
            outputCommonPath = Path.Combine(outputScriptPath, "Common");
            outputProtocolPath = Path.Combine(outputScriptPath, "ThermalProtocols");

            if (!Directory.Exists(outputPath)) Directory.CreateDirectory(outputPath);
            if (!Directory.Exists(outputScriptPath)) Directory.CreateDirectory(outputScriptPath);
            // The unencrypted folder is created only when text output is requested.
            if (GenerateTextScripts && !Directory.Exists(outputTextScriptPath)) Directory.CreateDirectory(outputTextScriptPath);
            if (!Directory.Exists(outputCommonPath)) Directory.CreateDirectory(outputCommonPath);
            if (!Directory.Exists(outputProtocolPath)) Directory.CreateDirectory(outputProtocolPath);
        }

        #endregion
    }

}
