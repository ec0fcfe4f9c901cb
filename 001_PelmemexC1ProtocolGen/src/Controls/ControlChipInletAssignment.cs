/*
 * Shows a chip image with one clickable overlay per inlet shape, and colours the overlays by the
 * reagents a protocol script assigns to them. Setting ProtocolStep or ProtocolScript rebuilds the
 * overlays from the script version's chip definition (ConfigureChip) and then repaints them
 * (RefreshView). A repaint first greys every overlay. In Step mode it then whitens and enables the
 * inlets the current step may still take, and finally paints each assigned inlet with its
 * reagent's colour and name. Clicking an overlay stores it in clickedWell and, in Step mode, opens
 * a popup whose Assign and Clear items pass that overlay's name to ControllerChipInlet. GetBitmap
 * reuses the same path in None mode to render the view into an image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Pelmemex.C1.ProtocolGen.UI.Controls;
using DevExpress.XtraBars;
using Pelmemex.C1.ProtocolGen.ScriptGenerator;
using System.Xml;

namespace Pelmemex.C1.ProtocolGen.Controls
{
    public partial class ControlChipInletAssignment : XtraUserControl, IScriptImageGenerator
    {
        /// <summary>
        /// Read only by RefreshView and the overlay click handler. None and Script hide the volume
        /// label and paint assignments; only Step also opens inlets for assignment, shows the label
        /// and lets a click open the popup.
        /// </summary>
        public enum ReagentAssignmentMode
        {
            Script,
            Step,
            None
        }

        #region Fields
        /// <summary>
        /// Replaced in RefreshView by a map built from the current script's version, so lookups
        /// made before the first refresh use this default-constructed instance.
        /// </summary>
        private ChipInletMapping chipInletMap = new ChipInletMapping();
        private bool showUsedOutlets;
        protected C1ProtocolScriptStep protocolStep;
        protected C1ProtocolScript protocolScript;
        /// <summary>
        /// The overlay most recently clicked, whose Name every popup handler passes on; it is not
        /// cleared after use and stays set until another overlay is clicked.
        /// </summary>
        private ImageOverlay clickedWell;
        #endregion

        public ControlChipInletAssignment()
        {
            InitializeComponent();
            Initialize();
        }

        #region Properties
        /// <summary>
        /// An auto-property, so changing it does not repaint by itself; set it before ProtocolStep
        /// or ProtocolScript so the rebuild uses the intended mode.
        /// </summary>
        public ReagentAssignmentMode AssignmentMode { get; set; }

        /// <summary>
        /// We have definitive information on whether the flowthroughs should be shown
        /// when getting a script bitmap in report form.
        /// </summary>
        public bool ShowUsedOutlets
        {
            get { return showUsedOutlets; }
            set { showUsedOutlets = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1ProtocolScriptStep ProtocolStep
        {
            get
            {
                return protocolStep;
            }
            // A non-null step first sets ProtocolScript to the step's script, which rebuilds the
            // overlays for that script's chip before the refresh below repaints them. A null step
            // leaves the current script and overlays in place.
            set
            {
                protocolStep = value;
                if (protocolStep != null)
                    ProtocolScript = protocolStep.Script;
                RefreshView();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1ProtocolScript ProtocolScript
        {
            get
            {
                return protocolScript;
            }
            // Every assignment, even of the same script, rebuilds and repaints. With a null script
            // ConfigureChip falls back to the step's script version, and with neither it keeps the
            // old overlays, which RefreshView then greys.
            set
            {
                protocolScript = value;
                ConfigureChip();
                RefreshView();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Takes the chip version from the script, else from the step's script, and returns without
        /// touching the display when neither gives one. Each inlet group of the chip definition is
        /// then added as overlays, and the chip picture is reloaded from its file.
        /// </summary>
        protected void ConfigureChip()
        {
            C1ProtocolVersion version = null;
            if (protocolScript != null)
            {
                version = protocolScript.Version;
            }
            else if (protocolStep != null)
            {
                version = protocolStep.Script.Version;
            }
            if (version == null)
            {

                return;
            }

            // Cleared before refilling so a chip change does not keep the previous chip's shapes
            // alongside the new ones.
            imageOverlayControl1.Overlays.Clear();
           try
           {
               foreach (C1ProtocolChipDefinition.ChipInlet inlet in version.ChipDefinition.HarvestInputs)
               {
                   AddImageOverlay(inlet);
               }

                foreach (C1ProtocolChipDefinition.ChipInlet inlet in version.ChipDefinition.HarvestOutlets)
                {
                    AddImageOverlay(inlet);
                }

                foreach (C1ProtocolChipDefinition.ChipInlet inlet in version.ChipDefinition.CaptureInlets)
                {
                    AddImageOverlay(inlet);
                }

                foreach (C1ProtocolChipDefinition.ChipInlet inlet in version.ChipDefinition.ReagentInlets)
                {
                    AddImageOverlay(inlet);
                }

                foreach (C1ProtocolChipDefinition.ChipInlet inlet in version.ChipDefinition.PrimeInputs)
                {
                    AddImageOverlay(inlet);
                }

                foreach (C1ProtocolChipDefinition.ChipInlet inlet in version.ChipDefinition.Accumulators)
                {
                    AddImageOverlay(inlet);
                }

                // The old bitmap is disposed before it is replaced; when the new definition has no
                // image file name, the control is left with no image at all.
                if (imageOverlayControl1.ChipImage != null)
                {
                    imageOverlayControl1.ChipImage.Dispose();
                    imageOverlayControl1.ChipImage = null;
                }

                if (!string.IsNullOrWhiteSpace(version.ChipDefinition.ChipImageFilename))
                {
                    imageOverlayControl1.ChipImage = new Bitmap(version.ChipDefinition.ChipImageFilename);
                }
            }
           catch (Exception ex)
           {
               // Any failure in the loops or in loading the image file is only shown to the user;
               // overlays added before it stay in the list and the method returns normally.
               XtraMessageBox.Show(ex.Message);
           } 
        }

        /// <summary>
        /// Base state for every repaint: each overlay becomes grey, unlabelled, visible and not
        /// selectable, and the volume label is emptied. The mode-specific steps in RefreshView then
        /// paint over this.
        /// </summary>
        protected void ClearDisplay()
        {
            labelControlSelectedInletVolume.Text = string.Empty;
            foreach (ImageOverlay imageOverlay in imageOverlayControl1.Overlays)
            {
                imageOverlay.AllowSelect = false;
                imageOverlay.Visible = true;
                imageOverlay.FillColor = Color.Gray;
                imageOverlay.Label = string.Empty;
                imageOverlay.OutlineColor = Color.DimGray;
            }
        }

        /// <summary>
        /// Matches overlay names to assigned inlet names case-insensitively, so "c2" and "C2" hit
        /// the same overlay, and paints every shape of that inlet. A reagent whose ChipInlets.Value
        /// is null is skipped. When two reagents name the same inlet, the later one in
        /// script.Reagents wins.
        /// </summary>
        protected void DisplayScriptReagents(C1ProtocolScript script)
        {
            if (script == null)
                return;

            // Set when any reagent already claims C2, so the fallback below does not overwrite
            // that reagent's colour and name.
            bool foundFlowthroughs = false;
            foreach (C1ProtocolReagent reagent in script.Reagents)
            {
                if (reagent.ChipInlets.Value != null)
                {
                    foreach (string inlet in reagent.ChipInletAssigments)
                    {
                        if (inlet.ToUpper() == "C2")
                        {
                            foundFlowthroughs = true;
                        }

                        IEnumerable<ImageOverlay> overlays = imageOverlayControl1.Overlays.Where(x => x.Name.ToUpper() == inlet.ToUpper());
                        foreach (ImageOverlay imageOverlay in overlays)
                        {
                            imageOverlay.FillColor = reagent.DisplayColor;
                            imageOverlay.Label = reagent.Name;
                            if (chipInletMap.ChipInletAspirationRequired(inlet))
                                imageOverlay.OutlineColor = Color.IndianRed; // different outline so certain inlets are noted to be for aspiration
                        }
                    }
                }
            }

            // flowthroughs are an awkward use case
            // in many cases, they would not be included in the report (edit protocol script view, for example).
            // they may be included downstream in a run, however (execute script).
            // in such cases, the reporting code will explicitly check for the outlets and indicate it has found them when it does a bitmap report.

            if (!foundFlowthroughs && showUsedOutlets)
            {
                // Worked case: GetBitmap turns showUsedOutlets on, so a report image of a script
                // where no reagent holds C2 shows C2 black with the label "Flowthrough Outlet".
                IEnumerable<ImageOverlay> overlays = imageOverlayControl1.Overlays.Where(x => x.Name.ToUpper() == "C2");
                foreach (ImageOverlay imageOverlay in overlays)
                {
                    imageOverlay.FillColor = Color.Black;
                    imageOverlay.Label = "Flowthrough Outlet";
                }
            }
        }

        /// <summary>
        /// Only acts for a non-template step whose reagent's inlet list is not read-only. It runs
        /// after ClearDisplay and before DisplayScriptReagents, so an inlet this step already holds
        /// stays selectable but is repainted in its reagent colour.
        /// </summary>
        protected void EnableStepViewEdit()
        {
            if (protocolStep == null || protocolStep.IsTemplate())
                return;

            VolumeCalculator volumeCalculator = new VolumeCalculator(protocolStep.Script.Version.ChipDefinition, protocolStep.Script, true);

            // only allow loading a bunch of reagents if they haven't been assigned to them specifically
            if (!protocolStep.Reagent.ChipInlets.ReadOnly)
            {
                int requiredInlets = volumeCalculator.ReagentRequiredInlets(protocolStep.Reagent);
                string label = string.Format("Assign to {0}", protocolStep.Reagent.Name);
                if (requiredInlets > 0)
                {
                    // For example, with 3 inlets required and 1 already assigned, the caption
                    // reads "Assign to X (2 of 3)". Math.Min holds it at "3 of 3" once 3 or more
                    // are assigned, and a required count of 0 or less leaves the count out.
                    label = string.Format("Assign to {0} ({1} of {2})",
                                                protocolStep.Reagent.Name,
                                                Math.Min(requiredInlets, protocolStep.Reagent.ChipInletAssigments.Length + 1),
                                                requiredInlets);
                }
                barButtonItemAssignInlet.Caption = label;

                // Only inlets that ControllerChipInlet reports as valid for this step are
                // considered; the rest stay grey and unselectable from ClearDisplay.
                List<string> ovi = ControllerChipInlet.GetValidInletChambers(protocolStep.Script.Version.ChipDefinition, protocolStep);
                foreach (string inlet in ovi)
                {
                    // if already assigned to another step in the script (not this one)
                    // then we won't show it as available
                    if (!chipInletMap.IsChipInletAssignedPreviousStep(protocolScript, inlet, protocolStep, false))
                    {
                        IEnumerable<ImageOverlay> overlays = imageOverlayControl1.Overlays.Where(x => x.Name.ToUpper() == inlet.ToUpper());
                        foreach (ImageOverlay imageOverlay in overlays)
                        {
                            imageOverlay.AllowSelect = !protocolStep.Reagent.ChipInlets.ReadOnly;
                            imageOverlay.FillColor = Color.White;
                        }
                    }
                }
            }
        }

        protected void EnableConfigureScriptEdit()
        {
            if (protocolStep == null || protocolScript.IsTemplate())
                return;

            foreach (C1ProtocolReagent reagent in protocolScript.Reagents.Where(x => x.StepType == C1ProtocolStepType.Harvest))
            {
                if (reagent.ChipInlets.Value != null)
                {
                    foreach (string inlet in reagent.ChipInletAssigments)
                    {
                        IEnumerable<ImageOverlay> overlays = imageOverlayControl1.Overlays.Where(x => x.Name.ToUpper() == inlet.ToUpper());
                        foreach (ImageOverlay imageOverlay in overlays)
                        {
                        }
                    }
                }
            }
        }
        #endregion

        #region ControlEvents
        /// <summary>
        /// Rebuilds the inlet map from the current script's version (null when there is no script)
        /// on every call, then applies the mode. An AssignmentMode value outside the three names
        /// leaves only the greyed display before the repaint.
        /// </summary>
        public void RefreshView()
        {
            ClearDisplay();
            chipInletMap = new ChipInletMapping(protocolScript != null ? protocolScript.Version : null);
            if (AssignmentMode == ReagentAssignmentMode.None)
            {
                labelControlSelectedInletVolume.Visible = false;
                DisplayScriptReagents(protocolScript);
            }
            else if (AssignmentMode == ReagentAssignmentMode.Script)
            {
                labelControlSelectedInletVolume.Visible = false;
                EnableConfigureScriptEdit();
                DisplayScriptReagents(protocolScript);
            }
            else if (AssignmentMode == ReagentAssignmentMode.Step)
            {
                labelControlSelectedInletVolume.Visible = true;
                EnableStepViewEdit();
                DisplayScriptReagents(protocolScript);
            }
            Refresh();
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Builds overlays from XML, reading the Type, Color, Name, Point/X, Point/Y, Size/Width,
        /// Size/Height and OverlayType children of each selected node. A missing child or a
        /// non-numeric coordinate throws inside the try, and that node is then skipped without a
        /// message.
        /// </summary>
        private void AddImageOverlays(string xml)
        {
            XmlDocument xd = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as DTDs referenced
            // by the XML.
            xd.XmlResolver = null;
            xd.LoadXml(xml);
            XmlNodeList nodeList = xd.SelectNodes("Overlay");
            foreach (XmlNode xn in nodeList)
            {
                try
                {
                    ImageOverlay io;
                    io = new ImageOverlay();
                    io.Type = xn.SelectSingleNode("Type").InnerText;
                    io.FillColor = Color.FromName(xn.SelectSingleNode("Color").InnerText);
                    io.Name = xn.SelectSingleNode("Name").InnerText;
                    int x = Convert.ToInt32(xn.SelectSingleNode("Point/X").InnerText);
                    int y = Convert.ToInt32(xn.SelectSingleNode("Point/Y").InnerText);
                    int width = Convert.ToInt32(xn.SelectSingleNode("Size/Width").InnerText);
                    int height = Convert.ToInt32(xn.SelectSingleNode("Size/Height").InnerText);

                    io.Origin = new Point(x, y);
                    io.Size = new Size(width, height);
                    // Enum.TryParse sets ioType to the enum's zero value when the text does not
                    // parse, so an unknown OverlayType yields that zero value instead of an error.
                    ImageOverlay.ImageOverlayType ioType = 0;
                    Enum.TryParse(xn.SelectSingleNode("OverlayType").InnerText, out ioType);

                    io.OverlayType = ioType;

                    imageOverlayControl1.Overlays.Add(io);

                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Adds a single ellipse overlay with the given position, size, colour and name.
        /// </summary>
        private void AddImageOverlay(Point pt, Size sz, Color clr, string name)
        {
            ImageOverlay io;
            io = new ImageOverlay();
            io.Name = name;
            io.Origin = pt;
            io.Size = sz;
            io.OverlayType = ImageOverlay.ImageOverlayType.Ellipse;
            io.FillColor = clr;
            imageOverlayControl1.Overlays.Add(io);
        }

        /// <summary>
        /// Adds one overlay per shape of the inlet. All the shapes share the inlet's name, so the
        /// name lookups elsewhere colour and enable them together, and only the first shape shows
        /// its label. Shape strings are matched by prefix, ignoring case: "ELL..." gives an ellipse
        /// and "REC..." a rectangle. Any other prefix leaves OverlayType unset here.
        /// </summary>
        private void AddImageOverlay(C1ProtocolChipDefinition.ChipInlet inlet)
        {
            bool labelVisible = true;
            foreach (C1ProtocolChipDefinition.ChipInletOverlay overlay in inlet.Overlays)
            {
                ImageOverlay io = new ImageOverlay();
                io.Name = inlet.Name;
                io.Type = inlet.Type.ToString();
                io.Origin = overlay.OverlayPoint;
                io.Size = overlay.OverlaySize;
                io.LabelPoint = overlay.LabelPoint;
                if (overlay.Shape.ToUpper().StartsWith("ELL"))
                    io.OverlayType = ImageOverlay.ImageOverlayType.Ellipse;
                if (overlay.Shape.ToUpper().StartsWith("REC"))
                    io.OverlayType = ImageOverlay.ImageOverlayType.Rectangle;
                io.FillColor = overlay.OverlayColor;
                io.LabelVisible = labelVisible;
                labelVisible = false;
                imageOverlayControl1.Overlays.Add(io);
            }
        }
        #endregion

        #region Overlay Stuff
        /// <summary>
        /// Runs in every mode, so the "used in another script" notice is recomputed on each click,
        /// but the popup only opens in Step mode. The notice shows only when a script is loaded and
        /// the map reports the clicked name assigned elsewhere.
        /// </summary>
        private void imageOverlayControl1_OverlayClicked(object sender, ImageOverlayControl.ImageOverlayClickedEventArgs e)
        {
            clickedWell = e.Overlay;
            bool enable = false;
            if (protocolScript != null && chipInletMap.ChipInletAssignedInOtherScript(clickedWell.Name, protocolScript))
                enable = true;

            barStaticItemInletReused.Visibility = (enable)
                                                  ? BarItemVisibility.Always
                                                  : BarItemVisibility.Never;

            if (AssignmentMode == ReagentAssignmentMode.Step)
            {
                popupMenuMulti.ShowPopup(Cursor.Position);
            }
        }

        private void barListItemReagents_ListItemClick(object sender, ListItemClickEventArgs e)
        {
            if (protocolStep == null)
                return;
            if (clickedWell != null)
            {
                try{
                    ControllerChipInlet.AssignChipInlet(protocolStep, clickedWell.Name);
                }
                catch (ControllerChipInlet.NeutralizeException argEx)
                {
                    XtraMessageBox.Show(argEx.Message);
                }
            }
        }
        /// <summary>
        /// Same action as the Assign item: it needs a step and a clicked overlay. Only
        /// NeutralizeException is caught and shown, so any other exception from the controller
        /// propagates.
        /// </summary>
        private void barButtonItem2_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (protocolStep == null)
                return;
            if (clickedWell != null)
            {
                try{
                    ControllerChipInlet.AssignChipInlet(protocolStep, clickedWell.Name);
                }
                catch (ControllerChipInlet.NeutralizeException argEx)
                {
                    XtraMessageBox.Show(argEx.Message);
                }
            }
        }

        private void barButtonItem3_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (protocolStep == null)
                return;
            if (clickedWell != null)
            {
                try{
                    ControllerChipInlet.AssignChipInlet(protocolStep, clickedWell.Name);
                }
                catch (ControllerChipInlet.NeutralizeException argEx)
                {
                    XtraMessageBox.Show(argEx.Message);
                }
            }
        }

        /// <summary>
        /// Removes the clicked inlet from the step, with the same guards and error handling as the
        /// assign handlers.
        /// </summary>
        private void barButtonItem4_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (protocolStep == null)
                return;
            if (clickedWell != null)
            {
                try{
                    ControllerChipInlet.RemoveChipInlet(protocolStep, clickedWell.Name);
                }
                catch (ControllerChipInlet.NeutralizeException argEx)
                {
                    XtraMessageBox.Show(argEx.Message);
                }
            }
        }
        #endregion

        #region IScriptImageGenerator Stuff
        /// <summary>
        /// Turns the control into a report renderer. It resizes to the requested size, switches to
        /// None mode and turns on showUsedOutlets before assigning the script, so the rebuild marks
        /// C2 when needed; then it draws the whole control into a new bitmap. These settings stay
        /// on the control after the call, and the caller owns the returned bitmap.
        /// </summary>
        public Bitmap GetBitmap(C1ProtocolScript script, Size bitmapSize)
        {
            showUsedOutlets = true;
            this.Size = bitmapSize;
            AssignmentMode = ReagentAssignmentMode.None;
            ProtocolScript = script;
            this.BackColor = Color.White;
            ProtocolScript = script;

            Bitmap bitmap = new Bitmap(bitmapSize.Width, bitmapSize.Height);
            this.DrawToBitmap(bitmap, new Rectangle(new Point(0, 0), bitmapSize));
            return bitmap;
        }
        #endregion

        #region ControllerChipInlet Callers
        /// <summary>
        /// Nothing here repaints the overlays. The change shows once ProtocolStep or ProtocolScript
        /// is set again or RefreshView is called.
        /// </summary>
        private void barButtonItemAssignInlet_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (protocolStep == null)
                return;
            if (clickedWell != null)
            {
                try{
                    ControllerChipInlet.AssignChipInlet(protocolStep, clickedWell.Name);
                }
                catch (ControllerChipInlet.NeutralizeException argEx)
                {
                    XtraMessageBox.Show(argEx.Message);
                }
            }
        }
        #endregion
    }
}
