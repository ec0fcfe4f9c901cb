/*
 * Builds a typed report data set describing one protocol version and turns it into worksheet
 * reports or a PDF file. The constructor fixes the output file name and the software version
 * string. CreateDataSet then fills a fresh data set with version details, kit usage, a reagent
 * shopping list and, for each script, reagent, aspiration, reagent-mix and step rows, filling the
 * kit lookup table as it goes. AddScriptBarcodeEstimate and AddScriptThermalProtocol append rows
 * to that same data set, so they must run after CreateDataSet. The three Generate methods bind the
 * data set and lookup table to a report, returning null or doing nothing while no data set exists.
 */
namespace Pelmemex.C1.ProtocolGen
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraPrinting.Export.Pdf;
    using DevExpress.XtraReports.UI;
    using Pelmemex.VelnoRia.Common;
    using Pelmemex.C1.ProtocolGen.ScriptGenerator;

    /// <summary>
    /// Holds the data set being built together with the protocol and project it describes. The
    /// report methods read the data set, so CreateDataSet must run first. The two Add methods also
    /// need it, and rows they add are lost if CreateDataSet runs again, because that call replaces
    /// the data set.
    /// </summary>
    public class ReportDataSetFactory
    {
        /// <summary>
        /// Set in the constructor to the build name taken from the running assembly's version info,
        /// and copied into the version row as the software version.
        /// </summary>
        public string ProductVersion { get; set; }
        private ControllerProject controllerProject;
        private C1ProtocolVersion protocolVersion;
        /// <summary>
        /// Null until CreateDataSet runs; each call to CreateDataSet replaces it with a new, empty
        /// data set before filling it.
        /// </summary>
        private QRCReportDS ds;
        /// <summary>
        /// Keeps a reference to every protocol and script bitmap placed into the data set; entries
        /// are only ever added, across all CreateDataSet calls.
        /// </summary>
        private List<Bitmap> generatedBitmaps = new List<Bitmap>();

        /// <summary>
        /// Only the version and project are stored; the version name and its version-or-revision
        /// string also shape the PDF file name, and ProductVersion comes from the executing
        /// assembly rather than from an argument.
        /// </summary>
        public ReportDataSetFactory(string productVersion, C1ProtocolVersion version, ControllerProject projectController)
        {
            controllerProject = projectController;
            protocolVersion = version;
            // For example, a version named "Mix A" with revision string "v2" gives "Protocol
            // Worksheet Mix A v2.pdf".
            QRCFilename = string.Format("Protocol Worksheet {0} {1}.pdf", protocolVersion.Name, protocolVersion.VersionOrRevisionString);

            // Every character that the platform forbids in file names becomes '-', so a version
            // name such as "A/B" yields "A-B" and Path.Combine in GenerateQRCPDF gets a plain file
            // name.
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                QRCFilename = QRCFilename.Replace(invalidChar, '-');
            }

            // Reads the product version string from the file version info of this assembly's file
            // and the assembly version, and lets Utilities split them into a build name and
            // version number; only the build name is kept.
            Assembly a = Assembly.GetExecutingAssembly();
            var assemblyVersion = a.GetName().Version;
            var fvi = FileVersionInfo.GetVersionInfo(a.Location);
            string buildName;
            string versionNum;
            Utilities.GetVersionAndBuild(fvi.ProductVersion, assemblyVersion, out buildName, out versionNum);
            ProductVersion = buildName;
        }

        public IProtocolImageGenerator iProtocolGenerator { get; set; }
        public IScriptImageGenerator iScriptGenerator { get; set; }

        /// <summary>
        /// Maps "KPN1", "KPN2" and so on to the first item of each kit tuple; CreateDataSet fills
        /// it, and each report receives it as its KitLookup. Keys are overwritten, never cleared,
        /// between CreateDataSet calls.
        /// </summary>
        public Hashtable ReportLookupHash = new Hashtable();

        public string QRCFilename { get; set; }

        /// <summary>
        /// Exposes the data set from the most recent CreateDataSet call, or null before any.
        /// </summary>
        public QRCReportDS DS
        {
            get { return ds; }
        }

        #region Data Creation

        /// <summary>
        /// Returns null when CreateDataSet has not run; otherwise builds the worksheet report over
        /// the current data set and lookup table and renders its pages before returning it.
        /// </summary>
        public QRCReport GenerateQRCReport()
        {
            if (ds == null)
            {
                return null;
            }

            var report = new QRCReport();
            report.KitLookup = ReportLookupHash;
            // This report name uses the plain version number prefixed with "v", unlike the app
            // store report, which uses the version-or-revision string.
            report.Name = string.Format("Protocol Worksheet {0} v{1}", protocolVersion.Name, protocolVersion.VersionNumber);
            report.DataSource = ds;

            // CreateDocument builds the report's pages from the bound data, so the returned report
            // is already rendered and later changes to the data set do not reach it.
            report.CreateDocument();
            return report;
        }

        /// <summary>
        /// Same flow as GenerateQRCReport, but builds the app store worksheet layout; returns null
        /// when no data set exists.
        /// </summary>
        public ProtocolWorksheetAppStore GenerateProtocolWorksheetAppStore()
        {
            if (ds == null)
            {
                return null;
            }

            var report = new ProtocolWorksheetAppStore();
            report.KitLookup = ReportLookupHash;
            report.Name = string.Format("Protocol Worksheet {0} {1}", protocolVersion.Name, protocolVersion.VersionOrRevisionString);
            report.DataSource = ds;

            report.CreateDocument();
            return report;
        }

        /// <summary>
        /// Renders the worksheet and writes it to outputFolder under QRCFilename. Nothing happens
        /// when no data set exists, and an existing file of that name is left untouched rather than
        /// overwritten.
        /// </summary>
        public void GenerateQRCPDF(string outputFolder)
        {
            if (ds == null)
            {
                return;
            }

            var report = new QRCReport();
            report.KitLookup = ReportLookupHash;
            report.DataSource = ds;
            report.CreateDocument();

            // QRCFilename already has invalid file-name characters replaced, so only outputFolder
            // decides whether this path is usable.
            var outputFile = Path.Combine(outputFolder, QRCFilename);

            // If the file already exists the export is skipped silently, so callers get no sign of
            // whether a new PDF was written.
            if (!File.Exists(outputFile))
            {
                report.ExportToPdf(outputFile);
            }
        }

        /// <summary>
        /// Appends one barcode row for a script; needs CreateDataSet to have run first because ds
        /// is used without a null check.
        /// </summary>
        public void AddScriptBarcodeEstimate(string scriptName, string barcode, TimeSpan est)
        {
            QRCReportDS.BarcodeRow row = ds.Barcode.NewBarcodeRow();

            row.ScriptName = scriptName;
            row.BarcodeString = barcode;
            // Whole days are folded into the hours figure: a span of 1 day, 2 hours and 30 minutes
            // has TotalHours 26.5, which floors to 26, giving "26 hours, 30 minutes".
            row.EstimatedRunTime = string.Format("{0} hours, {1} minutes", Math.Floor(est.TotalHours), est.Minutes);

            ds.Barcode.AddBarcodeRow(row);
        }

        /// <summary>
        /// Appends one profile row per slice of every segment in the template, plus an extra ramp
        /// row after any slice that has an end slice for its temperature increment. Requires
        /// CreateDataSet to have run first.
        /// </summary>
        public void AddScriptThermalProtocol(string scriptname, ProtocolModelTemplate template)
        {
            foreach (ProtocolSegmentTemplate segment in template.Segments)
            {
                // Both trackers are reset for each segment, so the segment name and group name
                // print on the first slice row of every segment and are blanked on that segment's
                // later slices.
                string curSeg = string.Empty;
                string curSegGroup = string.Empty;
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    QRCReportDS.ProtocolProfileRow row;

                    row = ds.ProtocolProfile.NewProtocolProfileRow();

                    row.ScriptName = scriptname;
                    row.Duration = slice.Duration.ToString();
                    row.SegmentGroup = segment.SegmentGroupName;

                    // A segment repeated three times named "Denature" shows as "Denature x3"; a
                    // repeat of 1 or less shows just the name.
                    if (segment.Repeat > 1)
                    {
                        row.Segment = string.Format("{0} x{1}", segment.Name, segment.Repeat);
                    }
                    else
                    {
                        row.Segment = string.Format("{0}", segment.Name);
                    }

                    // The custom format "#.##" rounds to two places and drops trailing zeros, e.g.
                    // 72.456 becomes "72.46" and 95 becomes "95"; a temperature of exactly 0 gives
                    // an empty string.
                    row.Temperature = string.Format("{0}", slice.Temperature.ToString("#.##"));
                    row.Slice = slice.Name;

                    // Blanking repeats makes the group and segment columns read like merged cells:
                    // only the first row of a run carries the text.
                    if (curSegGroup == row.SegmentGroup)
                    {
                        row.SegmentGroup = string.Empty;
                    }
                    else
                    {
                        curSegGroup = row.SegmentGroup;
                    }

                    // Compares against the decorated name, so the repeat suffix is part of the
                    // match; the first slice of "Anneal x2" shows it and the second slice shows
                    // empty.
                    if (curSeg == row.Segment)
                    {
                        row.Segment = string.Empty;
                    }
                    else
                    {
                        curSeg = row.Segment;
                    }

                    ds.ProtocolProfile.AddProtocolProfileRow(row);

                    //// This is the ramp set up
                    if (slice.TempIncrementEndSlice != null)
                    {
                        // Now add the temperature ramp setup that will go under the last step
                        QRCReportDS.ProtocolProfileRow drow = ds.ProtocolProfile.NewProtocolProfileRow();
                        drow.ScriptName = scriptname;
                        drow.Segment = string.Empty;
                        drow.SegmentGroup = string.Empty;
                        drow.Slice = slice.Name;
                        // The ramp row reuses the slice name and puts the step size and end-slice
                        // duration in the duration column, e.g. increment 0.5 and end duration 10
                        // give "0.5C / 10s", with temperature shown as start and end such as "60 -
                        // 70".
                        drow.Duration = string.Format("{0}C / {1}s", slice.TemperatureIncrement, slice.TempIncrementEndSlice.Duration);
                        drow.Temperature = string.Format("{0} - {1}", slice.Temperature.ToString("#.##"), slice.TempIncrementEndSlice.Temperature.ToString("#.##"));
                        ds.ProtocolProfile.AddProtocolProfileRow(drow);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the data set and fills it in a fixed order: one version row, kit usage rows,
        /// shopping list rows, then per script its reagent, aspiration, reagent-mix, component and
        /// step rows. The filled data set is returned and also kept for the Generate and Add
        /// methods.
        /// </summary>
        public QRCReportDS CreateDataSet(string note, bool useSubmissionData)
        {
            ds = new QRCReportDS();

            QRCReportDS.VersionRow protocolInfoRow = ds.Version.NewVersionRow();

            protocolInfoRow.VersionName = protocolVersion.Name;
            protocolInfoRow.VersionNumber = protocolVersion.VersionOrRevisionNumber;
            protocolInfoRow.Description = protocolVersion.Description;

            // The generation time is local machine time at the moment of this call.
            protocolInfoRow.DateGenerated = System.DateTime.Now;
            protocolInfoRow.GenerateNote = note;

            // Chooses whether author, lab and institution come from the app store submission data
            // or from the version's own fields; the other fields are the same either way.
            if (useSubmissionData)
            {
                protocolInfoRow.Author = protocolVersion.AppStoreSubmissionData.Authors;
                protocolInfoRow.Lab = protocolVersion.AppStoreSubmissionData.Lab;
                protocolInfoRow.Institution = protocolVersion.AppStoreSubmissionData.Institution;
            }
            else
            {
                protocolInfoRow.Author = protocolVersion.Author;
                protocolInfoRow.Lab = protocolVersion.Lab;
                protocolInfoRow.Institution = protocolVersion.Institution;
            }

            protocolInfoRow.Instructions = protocolVersion.SpecialInstructions;

            // The protocol image is only created when an image generator has been assigned, at a
            // fixed 640 by 150 size; otherwise the version row has no image.
            if (iProtocolGenerator != null)
            {
                var b = iProtocolGenerator.GetBitmap(protocolVersion, new System.Drawing.Size(640, 150));
                generatedBitmaps.Add(b);
                protocolInfoRow.ProtocolImage = b;
            }

            protocolInfoRow.SoftwareVersion = ProductVersion;
            protocolInfoRow.FullVersionName = string.Format("{0} {1}", protocolInfoRow.VersionName, protocolVersion.VersionOrRevisionString);

            ds.Version.AddVersionRow(protocolInfoRow);

            // The analyzer supplies both the usage table and the kit list; the table's column
            // positions must line up with the kit order used below.
            ReagentKitAnalyzer kitAnalyzer = new ReagentKitAnalyzer(controllerProject, protocolVersion);
            System.Data.DataTable allKits = kitAnalyzer.GetPelmemexKitUsageDataTable();

            Tuple<string, string>[] kitInfo = kitAnalyzer.FLDMKits;

            // Each kit gets a one-based key, so three kits produce "KPN1", "KPN2" and "KPN3"
            // mapped to their first tuple items. Keys are added for any number of kits, though
            // only five kit columns exist below.
            for (int i = 0; i < kitInfo.Length; i++)
            {
                string stringName = "KPN" + (i + 1).ToString();
                ReportLookupHash[stringName] = kitInfo[i].Item1;
            }

            // Columns are read by position: 0 to 2 are name, part number and stock concentration
            // (null when not a string), and columns 3 onward are flags for kits in order.
            foreach (DataRow row in allKits.Rows)
            {
                QRCReportDS.FLDMUtilizationRow dataRow = ds.FLDMUtilization.NewFLDMUtilizationRow();

                dataRow.VersionName = protocolInfoRow.VersionName;
                dataRow.ReagentName = row[0] as string;
                dataRow.PartNumber = row[1] as string;
                dataRow.StockConcentration = row[2] as string;

                // Each kit flag is set only when that many kits exist, and must then hold a bool
                // or the cast throws. With three kits, InKit11 to InKit13 come from columns 3 to 5
                // and InKit14 and InKit15 stay unset.
                if (kitInfo.Length > 0)
                {
                    dataRow.InKit11 = (bool)row[3];
                }

                if (kitInfo.Length > 1)
                {
                    dataRow.InKit12 = (bool)row[4];
                }

                if (kitInfo.Length > 2)
                {
                    dataRow.InKit13 = (bool)row[5];
                }

                if (kitInfo.Length > 3)
                {
                    dataRow.InKit14 = (bool)row[6];
                }

                if (kitInfo.Length > 4)
                {
                    dataRow.InKit15 = (bool)row[7];
                }

                ds.FLDMUtilization.AddFLDMUtilizationRow(dataRow);
            }

            // A fresh analyzer over the same project and version supplies the reagents not covered
            // by the kits, each becoming one shopping list row.
            kitAnalyzer = new ReagentKitAnalyzer(controllerProject, protocolVersion);
            foreach (var requiredReagent in kitAnalyzer.GetNonPelmemexReagents())
            {
                QRCReportDS.ReagentShoppingListRow row = ds.ReagentShoppingList.NewReagentShoppingListRow();

                row.VersionName = protocolInfoRow.VersionName;
                row.Name = requiredReagent.Name;
                row.PartNumber = requiredReagent.PartNumber;
                row.StockConcentration = requiredReagent.StockConcentration;
                row.Vendor = requiredReagent.Vendor;
                row.KitPartNumber = requiredReagent.VendorKitNumber;
                row.KitName = requiredReagent.VendorKitName;

                ds.ReagentShoppingList.AddReagentShoppingListRow(row);
            }

            // One inlet map serves all scripts; it answers whether each chip inlet needs
            // aspiration and whether an aspiration message should appear for it.
            ChipInletMapping chipInletMap = new ChipInletMapping(protocolVersion);

            Size imgSize = new Size(1000, 350);

            // filterPage2 carries a result from the previous script into the next pass, while
            // reagentMixCnt numbers mix rows across all scripts so mix IDs stay unique in the
            // whole data set.
            bool filterPage2 = false;
            int reagentMixCnt = 0;
            int scriptCount = 0;

            // Scripts are handled in the version's order, and script IDs follow that order from 0,
            // so the second script has ID 1.
            foreach (var script in protocolVersion.Scripts)
            {
                // All rows for a script are built from its exploded form, so reagents, steps and
                // names below refer to that expanded script.
                C1ProtocolScript explodedScript = ControllerScript.GetExplodedScript(script);
                QRCReportDS.ScriptRow scriptRow = ds.Script.NewScriptRow();
                // The ID links reagent mix rows back to this script through their ScriptID.
                scriptRow.ID = scriptCount++;
                scriptRow.Instructions = explodedScript.SpecialInstructions;
                scriptRow.ScriptName = explodedScript.Name;
                scriptRow.VersionName = protocolVersion.Name;
                scriptRow.Description = explodedScript.Description;
                if (iScriptGenerator != null)
                {
                    var b = iScriptGenerator.GetBitmap(explodedScript, imgSize);
                    generatedBitmaps.Add(b);
                    scriptRow.ChipInletImage = b;
                }

                ds.Script.AddScriptRow(scriptRow);

                // Build volume calculator for explode script
                VolumeCalculator volumeCalculator = new VolumeCalculator(protocolVersion.ChipDefinition, explodedScript, true);

                // reagentMixes holds mix footprints already written for this script only; it is
                // recreated per script, so a mix used by two scripts appears under each of them
                // once.
                List<string> scriptInlets = new List<string>();
                List<string> reagentMixes = new List<string>();

                // Process load reagents
                foreach (var reagent in explodedScript.Reagents.Where(x => x.ChipInletAssigments.Count() > 0 && x.StepType == C1ProtocolStepType.Load))
                {
                    foreach (var chipInlet in reagent.ChipInletAssigments)
                    {
                        QRCReportDS.ReagentRow reagentRow = ds.Reagent.NewReagentRow();

                        reagentRow.ScriptName = explodedScript.Name;
                        reagentRow.StepName = explodedScript.Name;
                        reagentRow.ReagentName = reagent.Name;
                        var v = volumeCalculator.TotalReagentRequiredVolume(reagent);
                        // When the calculator gives no figure the reagent's own volume text is
                        // used unchanged; otherwise the calculated value is written as a string.
                        reagentRow.DispenseVolume = v == null ? reagent.Volume : "{0}".F(v.Value.ToString());
                        
                        //// Adding these steps for 1142 since the volume is per chamber.
                        if (reagent.StepType == C1ProtocolStepType.Heat ||
                            reagent.StepType == C1ProtocolStepType.InletWash)
                        {
                            reagentRow.DispenseVolume += " each";
                        }

                        reagentRow.ChipInlets = protocolVersion.ChipDefinition.GetChipInletDisplayName(chipInlet);
                        // Each load reagent adds one reagent row per assigned inlet, so a reagent
                        // on three inlets gives three rows differing only in inlet name and
                        // aspiration flag.
                        reagentRow.Aspirate = chipInletMap.ChipInletAspirationRequiredNonUniqueWithVolumeCalculation(chipInlet);

                        scriptInlets.Add(chipInlet);
                        reagentRow.Color = reagent.DisplayColor.ToArgb();

                        ds.Reagent.AddReagentRow(reagentRow);

                        // Load reagents get an aspiration row only when the inlet needs
                        // aspiration, a message is required for it, and the calculated volume is
                        // missing or above .01; a calculated .005 adds no row.
                        if (reagentRow.Aspirate && chipInletMap.ChipInletAspirationMessageRequired(explodedScript, chipInlet))
                        {
                            // Only add aspiration if volume > 10ul
                            var requiredReagentVolume = volumeCalculator.TotalReagentRequiredVolume(reagent);
                            if (requiredReagentVolume == null || requiredReagentVolume > .01f)
                            {
                                QRCReportDS.AspirationsRow aspiration = ds.Aspirations.NewAspirationsRow();

                                aspiration.ScriptName = explodedScript.Name;
                                aspiration.ReagentName = reagent.Name;
                                aspiration.Color = reagent.DisplayColor.ToArgb();
                                aspiration.ChipInlets = protocolVersion.ChipDefinition.GetChipInletDisplayName(chipInlet);
                                aspiration.Instructions = MessageStrings.QRC_ASPIRATE_MESSAGE;

                                ds.Aspirations.AddAspirationsRow(aspiration);
                            }
                        }
                    }

                    // Each reagent can yield several mix views; the footprint check below keeps
                    // only the first view of each distinct mix within this script.
                    List<ReagentMixViewModel> reagentViews = ReagentMixViewModel.GetReagentViewsByReagent(reagent);

                    // Filter reagent mixes
                    foreach (var reagentView in reagentViews)
                    {
                        // The footprint is the key for deduplication: two views whose mixes give
                        // the same footprint produce a single mix row.
                        string reagentMixFootprint = reagentView.ReagentMix.GetFootprint();

                        if (!reagentMixes.Contains(reagentMixFootprint))
                        {
                            ReagentReactionConcentrationCalculation reagentReactionConcentration = new ReagentReactionConcentrationCalculation(reagentView.Step, reagentView.ReagentMix);

                            QRCReportDS.ReagentMixRow reagentMixRow = ds.ReagentMix.NewReagentMixRow();
                            // The mix ID is taken before incrementing, so the first mix in the
                            // whole data set gets 0; component rows point back to it through
                            // ReagentMixID.
                            reagentMixRow.ID = reagentMixCnt++;
                            reagentMixRow.Color = reagentView.DisplayColor.ToArgb();
                            reagentMixRow.ScriptID = scriptRow.ID;

                            QRCReportDS.ReagentMixComponentsRow componentRow;

                            // The total prep volume line appears only if at least one component
                            // has a mix volume; components without one count through
                            // MixVolumeOrDefault. Volumes 10 and 5.5 give "15.5 Total Prep
                            // Volume".
                            if (reagentView.ReagentComponents.Any(x => x.MixVolume.HasValue))
                            {
                                reagentMixRow.TotalPrepVolume = string.Format("{0} Total Prep Volume", reagentView.ReagentComponents.Sum(x => x.MixVolumeOrDefault).ToString("0.####"));
                            }
                            else
                            {
                                reagentMixRow.TotalPrepVolume = null;
                            }

                            // The plain reagent name stays when the view has no single component;
                            // with one whose stock concentration is null it gains "(Secondary)",
                            // and with a stock concentration it gains "(Secondary: " plus that
                            // concentration text.
                            reagentMixRow.ReagentMixName = reagentView.ReagentName;


                            // Reagent mix is a control and has secondary constituent
                            if (reagentView.ReagentComponent != null && reagentView.ReagentComponent.StockConcentration == null)
                            {
                                reagentMixRow.ReagentMixName = string.Format("{0} (Secondary)", reagentView.ReagentName);
                            }

                            if (reagentView.ReagentComponent != null && reagentView.ReagentComponent.StockConcentration != null)
                            {
                                reagentMixRow.ReagentMixName = string.Format("{0} (Secondary: {1})", reagentView.ReagentName, reagentView.ReagentComponent.StockConcStringWithUnits);
                            }

                            ds.ReagentMix.AddReagentMixRow(reagentMixRow);
                            reagentMixes.Add(reagentMixFootprint);

                            // add components
                            List<string> comments = new List<string>();
                            // Each component becomes one row; its name carries the stock
                            // concentration in brackets when that text is not blank, and non-blank
                            // comments are collected for the mix instructions.
                            foreach (var reagentComponent in reagentView.ReagentMix.ReagentComponents)
                            {
                                componentRow = ds.ReagentMixComponents.NewReagentMixComponentsRow();

                                componentRow.Comments = reagentComponent.Comments;

                                if (string.IsNullOrWhiteSpace(reagentComponent.StockConcStringWithUnits))
                                {
                                    componentRow.ComponentName = string.Format("{0}", reagentComponent.Name);
                                }
                                else
                                {
                                    componentRow.ComponentName = string.Format("{0} ({1})", reagentComponent.Name, reagentComponent.StockConcStringWithUnits);
                                }

                                componentRow.ReagentMixID = reagentMixRow.ID;
                                componentRow.Units = reagentComponent.ConcentrationUnits;
                                componentRow.PartNumber = reagentComponent.PartNumber;

                                if (!string.IsNullOrWhiteSpace(reagentComponent.Comments))
                                {
                                    comments.Add(string.Format("{0}: {1}", reagentComponent.Name, reagentComponent.Comments));
                                }


                                // Set final chamber conc
                                var reagentFinalConc = reagentReactionConcentration.GetFinalReactionConc(reagentComponent);
                                // The chamber concentration stays unset when the calculation
                                // returns null. Values use up to four decimals, so 0.123456
                                // becomes "0.1235".
                                if (reagentFinalConc != null)
                                {
                                    componentRow.ChamberConcentration = reagentFinalConc.Value.ToString("0.####");

                                    if (reagentComponent.DesiredChamberConcentration != null)
                                    {
                                        // A leading "|" flags components that have a desired
                                        // chamber concentration set, so 0.5 is stored as "|0.5"
                                        // for the report to handle.
                                        componentRow.ChamberConcentration = "|" + componentRow.ChamberConcentration;
                                    }
                                }


                                // Set final prep conc
                                var reagentTubeConc = reagentReactionConcentration.GetTubeConcentration(reagentComponent);
                                if (reagentTubeConc != null)
                                {
                                    componentRow.PrepConcentration = reagentTubeConc.Value.ToString("0.####");

                                    if (reagentComponent.DesiredTubeConcentration != null)
                                    {
                                        componentRow.PrepConcentration = "|" + componentRow.PrepConcentration;
                                    }
                                }

                                // set stock
                                componentRow.StockSolutionConcentration = reagentComponent.StockConcStringWithUnits;
                                // Tube volume is empty text when the component has no mix volume,
                                // otherwise the value's default string form.
                                componentRow.TubeVolume = (reagentComponent.MixVolume == null) ? string.Empty : reagentComponent.MixVolume.Value.ToString();

                                ds.ReagentMixComponents.AddReagentMixComponentsRow(componentRow);
                            }

                            // Instructions are built as a special instructions block, then a
                            // comments block listing "name: comment" per component, with a blank
                            // line between them only when both exist.
                            StringBuilder comment = new StringBuilder();
                            if (!string.IsNullOrWhiteSpace(reagentView.SpecialInstructions))
                            {
                                comment.AppendLine("Special Instructions:");
                                comment.AppendLine("--------------------");
                                comment.AppendLine(reagentView.SpecialInstructions);
                            }

                            if (comments.Count > 0)
                            {
                                if (!string.IsNullOrWhiteSpace(comment.ToString()))
                                {
                                    comment.AppendLine(string.Empty);
                                }
                                comment.AppendLine("Comments:");
                                comment.AppendLine("--------------------");
                                foreach (var comm in comments)
                                {
                                    comment.AppendLine(comm);
                                }
                            }
                                

                            // When neither special instructions nor comments exist the field is
                            // set to null rather than an empty string.
                            reagentMixRow.Instructions = string.IsNullOrWhiteSpace(comment.ToString()) ? null : comment.ToString();

                            // Empty row for completion
                            if (reagentView.ReagentMix.ReagentComponents.Count == 0)
                            {
                                // A mix with no components still gets one "Not Defined" component
                                // row, so every mix row has at least one component row linked to
                                // it.
                                componentRow = ds.ReagentMixComponents.NewReagentMixComponentsRow();
                                componentRow.ComponentName = "Not Defined";
                                componentRow.ReagentMixID = reagentMixRow.ID;
                                ds.ReagentMixComponents.AddReagentMixComponentsRow(componentRow);
                            }
                        }
                    }
                }

                // Process the remaining reagents through their steps
                foreach (var reagentWithInlets in explodedScript.Reagents.Where(x => x.ChipInletAssigments.Count() > 0 && x.StepType != C1ProtocolStepType.Load))
                {
                    // Steps are matched by reagent GUID; when no step uses the reagent, no reagent
                    // or aspiration rows are added for it, though its mix views are still gathered
                    // below.
                    var steps = explodedScript.Steps.Where(x => x.Reagent.GUID == reagentWithInlets.GUID);
                    if (steps.Count() > 0)
                    {
                        foreach (var chipInlet in reagentWithInlets.ChipInletAssigments)
                        {
                            QRCReportDS.ReagentRow reagentRow = ds.Reagent.NewReagentRow();

                            reagentRow.ScriptName = explodedScript.Name;
                            // All steps using the reagent are listed together, so steps "Wash1"
                            // and "Wash2" give "Wash1,Wash2".
                            reagentRow.StepName = string.Join(",", steps.Select(x => x.Name));
                            reagentRow.ReagentName = reagentWithInlets.Name;
                            reagentRow.Color = reagentWithInlets.DisplayColor.ToArgb();
                            scriptInlets.Add(chipInlet);

                            //// Volume
                            var v = volumeCalculator.TotalReagentRequiredVolume(reagentWithInlets);
                            // Volume text follows the same rule as for load reagents, and heat or
                            // inlet wash reagents get " each" appended, e.g. "20" becomes "20
                            // each".
                            reagentRow.DispenseVolume = v == null ? reagentWithInlets.Volume : "{0}".F(v.Value.ToString());

                            if (reagentWithInlets.StepType == C1ProtocolStepType.Heat || reagentWithInlets.StepType == C1ProtocolStepType.InletWash)
                            {
                                reagentRow.DispenseVolume += " each";
                            }

                            // Chip Inlets
                            reagentRow.ChipInlets = protocolVersion.ChipDefinition.GetChipInletDisplayName(chipInlet);
                            reagentRow.Aspirate = chipInletMap.ChipInletAspirationRequiredNonUniqueWithVolumeCalculation(chipInlet);

                            ds.Reagent.AddReagentRow(reagentRow);

                            // This aspiration message is always created, regardless of volume
                            if (reagentRow.Aspirate && chipInletMap.ChipInletAspirationMessageRequired(explodedScript, chipInlet))
                            {
                                QRCReportDS.AspirationsRow aspiration = ds.Aspirations.NewAspirationsRow();

                                aspiration.ScriptName = explodedScript.Name;
                                aspiration.ReagentName = reagentWithInlets.Name;
                                aspiration.Color = reagentWithInlets.DisplayColor.ToArgb();
                                aspiration.ChipInlets = protocolVersion.ChipDefinition.GetChipInletDisplayName(chipInlet);
                                aspiration.Instructions = MessageStrings.QRC_ASPIRATE_MESSAGE;

                                ds.Aspirations.AddAspirationsRow(aspiration);
                            }
                        }
                    }

                    // Mix views for non-load reagents are looked up by their matching steps; the
                    // footprint list is shared with the load pass, so a mix already written there
                    // is not repeated.
                    List<ReagentMixViewModel> reagentViews = ReagentMixViewModel.GetReagentViewsByReagent(steps.ToArray(), reagentWithInlets);

                    // Filter reagent mixes
                    foreach (var reagentView in reagentViews)
                    {
                        string reagentMixFootprint = reagentView.ReagentMix.GetFootprint();

                        if (!reagentMixes.Contains(reagentMixFootprint))
                        {
                            ReagentReactionConcentrationCalculation reagentReactionConcentration = new ReagentReactionConcentrationCalculation(reagentView.Step, reagentView.ReagentMix);

                            QRCReportDS.ReagentMixRow reagentMixRow = ds.ReagentMix.NewReagentMixRow();
                            // Mix numbering continues from the load pass and earlier scripts,
                            // keeping IDs unique across the data set.
                            reagentMixRow.ID = reagentMixCnt++;
                            reagentMixRow.Color = reagentView.DisplayColor.ToArgb();
                            reagentMixRow.ScriptID = scriptRow.ID;

                            if (reagentView.ReagentComponents.Any(x => x.MixVolume.HasValue))
                            {
                                reagentMixRow.TotalPrepVolume = string.Format("{0} Total Prep Volume", reagentView.ReagentComponents.Sum(x => x.MixVolumeOrDefault).ToString("0.####"));
                            }
                            else
                            {
                                reagentMixRow.TotalPrepVolume = null;
                            }

                            reagentMixRow.ReagentMixName = reagentView.ReagentName;


                            // Reagent mix is a control and has secondary constituent
                            if (reagentView.ReagentComponent != null && reagentView.ReagentComponent.StockConcentration == null)
                            {
                                reagentMixRow.ReagentMixName = string.Format("{0} (Secondary)", reagentView.ReagentName);
                            }

                            if (reagentView.ReagentComponent != null && reagentView.ReagentComponent.StockConcentration != null)
                            {
                                reagentMixRow.ReagentMixName = string.Format("{0} (Secondary: {1})", reagentView.ReagentName, reagentView.ReagentComponent.StockConcStringWithUnits);
                            }

                            ds.ReagentMix.AddReagentMixRow(reagentMixRow);
                            reagentMixes.Add(reagentMixFootprint);

                            // add components
                            List<string> comments = new List<string>();
                            foreach (var reagentComponent in reagentView.ReagentMix.ReagentComponents)
                            {
                                QRCReportDS.ReagentMixComponentsRow componentRow = ds.ReagentMixComponents.NewReagentMixComponentsRow();

                                componentRow.Comments = reagentComponent.Comments;

                                if (string.IsNullOrWhiteSpace(reagentComponent.StockConcStringWithUnits))
                                {
                                    componentRow.ComponentName = string.Format("{0}", reagentComponent.Name);
                                }
                                else
                                {
                                    componentRow.ComponentName = string.Format("{0} ({1})", reagentComponent.Name, reagentComponent.StockConcStringWithUnits);
                                }

                                componentRow.ReagentMixID = reagentMixRow.ID;
                                componentRow.Units = reagentComponent.ConcentrationUnits;
                                componentRow.PartNumber = reagentComponent.PartNumber;

                                if (!string.IsNullOrWhiteSpace(reagentComponent.Comments))
                                {
                                    comments.Add(string.Format("{0}: {1}", reagentComponent.Name, reagentComponent.Comments));
                                }

                                // Set final chamber conc
                                var reagentFinalConc = reagentReactionConcentration.GetFinalReactionConc(reagentComponent);
                                if (reagentFinalConc != null)
                                {
                                    componentRow.ChamberConcentration = reagentFinalConc.Value.ToString("0.####");

                                    if (reagentComponent.DesiredChamberConcentration != null)
                                    {
                                        componentRow.ChamberConcentration = "|" + componentRow.ChamberConcentration;
                                    }
                                }

                                // Set final prep conc
                                var reagentTubeConc = reagentReactionConcentration.GetTubeConcentration(reagentComponent);
                                if (reagentTubeConc != null)
                                {
                                    componentRow.PrepConcentration = reagentTubeConc.Value.ToString("0.####");

                                    if (reagentComponent.DesiredTubeConcentration != null)
                                    {
                                        componentRow.PrepConcentration = "|" + componentRow.PrepConcentration;
                                    }
                                }

                                // set stock
                                componentRow.StockSolutionConcentration = reagentComponent.StockConcStringWithUnits;
                                componentRow.TubeVolume = (reagentComponent.MixVolume == null) ? string.Empty : reagentComponent.MixVolume.Value.ToString();

                                ds.ReagentMixComponents.AddReagentMixComponentsRow(componentRow);
                            }

                            StringBuilder comment = new StringBuilder();
                            if (!string.IsNullOrWhiteSpace(reagentView.SpecialInstructions))
                            {
                                comment.AppendLine("Special Instructions:");
                                comment.AppendLine("--------------------");
                                comment.AppendLine(reagentView.SpecialInstructions);
                            }

                            if (comments.Count > 0)
                            {
                                if (!string.IsNullOrWhiteSpace(comment.ToString()))
                                {
                                    comment.AppendLine(string.Empty);
                                }
                                comment.AppendLine("Comments:");
                                comment.AppendLine("--------------------");
                                foreach (var comm in comments)
                                {
                                    comment.AppendLine(comm);
                                }
                            }


                            // Built exactly as for load reagents: null when there are no
                            // instructions and no comments.
                            reagentMixRow.Instructions = string.IsNullOrWhiteSpace(comment.ToString()) ? null : comment.ToString();

                            // Empty row for completion
                            if (reagentView.ReagentMix.ReagentComponents.Count == 0)
                            {
                                QRCReportDS.ReagentMixComponentsRow componentRow = ds.ReagentMixComponents.NewReagentMixComponentsRow();
                                componentRow.ComponentName = "Not Defined";
                                componentRow.ReagentMixID = reagentMixRow.ID;
                                ds.ReagentMixComponents.AddReagentMixComponentsRow(componentRow);
                            }
                        }
                    }
                }

                // Every step of the exploded script gets one row naming its reagent, in the
                // script's step order.
                foreach (var index in explodedScript.Steps)
                {
                    QRCReportDS.StepRow stepRow = ds.Step.NewStepRow();

                    stepRow.ScriptName = explodedScript.Name;
                    stepRow.StepName = index.Name;
                    stepRow.ReagentName = index.Reagent.Name;
                    ds.Step.AddStepRow(stepRow);
                }

                // The flag was set by the previous script, so the flowthrough outlet aspiration
                // row lands on the script after one that unloads or is a global stage; the first
                // script never gets it.
                if (filterPage2)
                {
                    QRCReportDS.AspirationsRow aspiration = ds.Aspirations.NewAspirationsRow();

                    aspiration.ScriptName = explodedScript.Name;
                    aspiration.ReagentName = "Flowthrough Outlet";
                    aspiration.Color = Color.Black.ToArgb();
                    aspiration.ChipInlets = "C2";
                    aspiration.Instructions = MessageStrings.QRC_ASPIRATEC2;

                    ds.Aspirations.AddAspirationsRow(aspiration);
                }

                // Set after the check above so it affects only the next script; with scripts A
                // (with an unload step) and B, B receives the extra aspiration row and A does not.
                filterPage2 = explodedScript.Steps.Any(x => x.StepType == C1ProtocolStepType.Unload) || explodedScript.Type == ScriptType.Globalstage;
            }

            // The same data set is stored in ds, so the Generate and Add methods work on what this
            // call built.
            return ds;
        }

        #endregion
    }
}
