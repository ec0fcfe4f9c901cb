/*
 * Draws a protocol version as a horizontal row of script groups: each group is a rounded box of
 * coloured step tiles with labels and icons, and the user can hot-track, select and drag steps and
 * scripts to insert or reorder them. Painting is the hub of the control. FlowChart_Paint lays out
 * the scripts returned by DisplayScripts, and DrawGroup and DrawStep refill three hit-rectangle
 * lists as they draw, so the mouse, drag, scroll and preferred-size code always query the layout
 * of the last paint. Selection and hot-track fields are read by the draw methods, and changing
 * them invalidates only the old and new hit areas. DragOver stores preview and insertion-marker
 * fields for the next paint, while DragDrop changes the version's scripts and then refreshes.
 * ConfigureForBitmap followed by GetBitmap renders a fixed, non-interactive image.
 */
using DevExpress.LookAndFeel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Pelmemex.C1.ProtocolGen.UI.Controls
{
    public partial class ProtocolFlowChartControl : DevExpress.XtraEditors.XtraUserControl, Pelmemex.C1.ProtocolGen.ScriptGenerator.IProtocolImageGenerator
    {
        // Constructor
        public ProtocolFlowChartControl()
        {
            // InitializeComponent builds the step-state image collection and wires the paint,
            // mouse and drag handlers that the rest of the class depends on.
            this.InitializeComponent();
            // All drawing happens in the Paint handler into an off-screen buffer, which keeps the
            // many synchronous Refresh calls made during drag-over from flickering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // Only the three presets are filled here; drawSize keeps the RenderSizes field
            // defaults until DisplaySize is assigned, because InitRenderSize is called only from
            // that setter.
            this.CreateRenderSizes();
        }

        /// <summary>
        /// Font sizes here are in pixels, because the draw methods create their fonts with
        /// GraphicsUnit.Pixel.
        /// </summary>
        protected void CreateRenderSizes()
        {
            this.small.boxSize = new System.Drawing.Size(32, 32);
            this.small.boxMargin = new System.Drawing.Size(6, 6);
            this.small.fontSize = 11.0f;
            this.small.imageSize = 16;
            this.small.labelHeight = 14;
            this.small.scriptLabelHeight = 14;
            this.small.hotTrackPen = 2.0f;
            this.small.scriptFontSize = 13.0f;

            this.medium.boxSize = new System.Drawing.Size(48, 48);
            this.medium.boxMargin = new System.Drawing.Size(10, 10);
            this.medium.fontSize = 11.0f;
            this.medium.scriptFontSize = 14.0f;
            this.medium.imageSize = 32;
            this.medium.labelHeight = 20;
            this.medium.scriptLabelHeight = 28;
            this.medium.hotTrackPen = 2.0f;

            this.large.boxSize = new System.Drawing.Size(50, 50);
            this.large.boxMargin = new System.Drawing.Size(8, 8);
            this.large.fontSize = 11.0f;
            this.large.scriptFontSize = 14.0f;
            this.large.imageSize = 32;
            this.large.scriptLabelHeight = 32;
            this.large.labelHeight = 18;
            this.large.hotTrackPen = 3.0f;
        }

        protected void InitRenderSize()
        {
            // drawSize receives a reference to the preset object, not a copy, and any value other
            // than medium or large falls back to small.
            this.drawSize = this.small;
            if (this.renderSize == RenderSize.medium)
            {
                this.drawSize = this.medium;
            }
            else if (this.renderSize == RenderSize.large)
            {
                this.drawSize = this.large;
            }
        }

        /// <summary>
        /// The preferred size is the bottom-right extent of the script hit rectangles from the last
        /// paint, in unscrolled content coordinates; before any paint, or with no scripts drawn,
        /// the base size is used.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (this.hitRectsScript.Count == 0)
            {
                return base.GetPreferredSize(proposedSize);
            }
            int width = this.hitRectsScript.Max<Tuple<C1ProtocolScript, Rectangle>>(x => x.Item2.Right);
            int height = this.hitRectsScript.Max<Tuple<C1ProtocolScript, Rectangle>>(x => x.Item2.Bottom);
            return new Size(width, height);
        }

        #region Config

        /// <summary>
        /// Hidden from the designer so a version object is never written into form code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1ProtocolVersion Version
        {
            get { return this.version; }
            set
            {
                this.version = value;
                this.RefreshVersion();
            }
        }

        /// <summary>
        /// Order matters: ClearData empties the hit lists, Refresh paints synchronously and refills
        /// them, and only then can CalculateScrollSize measure them. Passing false keeps the
        /// selected step and script across the refresh.
        /// </summary>
        public void RefreshVersion(bool clearSelections = true)
        {
            this.ClearData(clearSelections);
            this.Refresh();
            this.CalculateScrollSize();
        }

        public C1ProtocolScript[] DisplayScripts(C1ProtocolVersion version)
        {
            // A null version yields an empty array so callers can enumerate without checks; each
            // call builds a new array.
            if (version == null)
            {
                return new C1ProtocolScript[] { };
            }
            if (this.DisplayHiddenScripts)
            {
                return version.Scripts.ToArray();
            }
            else
            {
                return version.VisibleScripts.ToArray();
            }
        }

        /// <summary>
        /// The hit lists are replaced with empty ones, so mouse and drag hit tests find nothing
        /// until the next paint. Hot state is always reset, selection only on request.
        /// </summary>
        public void ClearData(bool clearSelection)
        {
            if (clearSelection)
            {
                this.selectedStep = null;
                this.selectedScript = null;
            }
            this.hotStep = null;
            this.hotScript = null;
            this.hitRectsScript = new List<Tuple<C1ProtocolScript, Rectangle>>();
            this.hitRectsScriptEdit = new List<Tuple<C1ProtocolScript, Rectangle>>();
            this.hitRectsStep = new List<Tuple<C1ProtocolScriptStep, Rectangle>>();
        }

        /// <summary>
        /// Medium shares medium's value, so InitRenderSize treats both names alike.
        /// </summary>
        public enum RenderSize
        {
            small,
            medium,
            large,
            Medium = medium,
        }

        public RenderSize DisplaySize
        {
            get { return this.renderSize; }
            // Assigning a size switches drawSize at once but does not repaint.
            set
            {
                this.renderSize = value;
                this.InitRenderSize();
            }
        }

        /// <summary>
        /// Read by DisplayScripts, so this decides which scripts are measured, drawn, hit-tested
        /// and searched during drag-drop.
        /// </summary>
        public bool DisplayHiddenScripts
        {
            get;
            set;
        }

        /// <summary>
        /// When false, MouseMove returns immediately and the hot step and script are left as they
        /// are.
        /// </summary>
        public bool HotTrackEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gates selection by mouse click only; SelectFirstStep and the other public selectors
        /// still select.
        /// </summary>
        public bool AllowStepSelection
        {
            get { return this.allowStepSelection; }
            set
            {
                this.allowStepSelection = value;
            }
        }

        /// <summary>
        /// Gates selection by mouse click only; SelectDefaultScript and SelectFirstScript ignore
        /// it.
        /// </summary>
        public bool AllowScriptSelection
        {
            get { return this.allowScriptSelection; }
            set
            {
                this.allowScriptSelection = value;
            }
        }

        public Color ColorHotTrack
        {
            get { return this.hotTrackColor; }
            set
            {
                this.hotTrackColor = value;
            }
        }

        /// <summary>
        /// When true, each group is drawn starting at the previous group's bottom while X still
        /// advances, so the groups form a descending staircase.
        /// </summary>
        public bool StepYPerScript
        {
            get { return this.stepYPerScript; }
            set
            {
                this.stepYPerScript = value;
            }
        }

        /// <summary>
        /// When true, paint shifts the start X so that the width from CalculateRenderSize is
        /// centred in the client area.
        /// </summary>
        public bool CenterX
        {
            get { return this.centerX; }
            set
            {
                this.centerX = value;
            }
        }

        /// <summary>
        /// Controls whether a completed step gets the check-mark overlay in its corner.
        /// </summary>
        public bool ShowCompleteness
        {
            get { return this.showCompleteness; }
            set
            {
                this.showCompleteness = value;
            }
        }

        /// <summary>
        /// When true, each group gets a half-width edit tile before its steps and grows by half a
        /// box plus a margin.
        /// </summary>
        public bool ShowScriptEdit
        {
            get { return this.showScriptEdit; }
            set
            {
                this.showScriptEdit = value;
            }
        }

        private RenderSizes small = new RenderSizes();
        private RenderSizes medium = new RenderSizes();
        private RenderSizes large = new RenderSizes();

        /// <summary>
        /// A mutable set of pixel metrics. The field initializers are only defaults, and
        /// CreateRenderSizes overwrites them for the three presets.
        /// </summary>
        public class RenderSizes
        {
            public Size boxSize = new Size(20, 20);
            public Size boxMargin = new Size(10, 10);
            public float fontSize = 5f;
            public int imageSize = 16;
            public int labelHeight = 24;
            public int scriptLabelHeight = 24;
            public float hotTrackPen = 2.0f;
            public float scriptFontSize = 7f;
        }
        protected RenderSizes drawSize = new RenderSizes(); // how everything is actually rendered

        /// <summary>
        /// A null version shows an empty chart. GetBitmap assigns this field directly, so it skips
        /// the clearing and refresh done by the Version setter.
        /// </summary>
        C1ProtocolVersion version = null;

        private RenderSize renderSize = RenderSize.medium;
        private Color hotTrackColor = Color.Yellow;
        private bool stepYPerScript = false;
        private bool centerX = false;
        private bool showCompleteness = true;
        /// <summary>
        /// The hot and selected fields are compared by reference in DrawGroup, DrawStep and
        /// DrawScriptEdit to choose enlarged or outlined drawing.
        /// </summary>
        private C1ProtocolScriptStep hotStep = null;
        private C1ProtocolScriptStep selectedStep = null;
        private C1ProtocolScript hotScript = null;
        private C1ProtocolScript selectedScript = null;
        private bool showScriptEdit = false;
        private bool allowStepSelection = true;
        private bool allowScriptSelection = true;
        /// <summary>
        /// DrawDebugRect draws nothing unless this is true.
        /// </summary>
        private bool drawDebugRects;
        /// <summary>
        /// This colour is overwritten with a skin-translated colour at the start of every paint.
        /// </summary>
        private Color groupLabelTextColor = SystemColors.ControlText;
        private Color stepLabelTextColor = SystemColors.ControlText;

        // raised when a step is clicked on
        #region StepClicked event

        public event Action<C1ProtocolScriptStep> StepClicked;

        /// <summary>
        /// Fires only for a non-null step, so clearing the selection with SelectStep(null) raises
        /// nothing.
        /// </summary>
        private void OnStepClicked(C1ProtocolScriptStep step)
        {
            if (this.StepClicked != null && step != null)
            {
                this.StepClicked(step);
            }
        }

        public event Action<C1ProtocolScript> ScriptClicked;

        /// <summary>
        /// Fires only for a non-null script, so SelectGroup(null) raises no event.
        /// </summary>
        private void OnScriptClicked(C1ProtocolScript step)
        {
            if (this.ScriptClicked != null && step != null)
            {
                this.ScriptClicked(step);
            }
        }

        #endregion StepClicked event

        #endregion Config

        #region Rendering

        /// <summary>
        /// The bounds shrink on every side by the pen width rounded up, so the stroke stays inside
        /// the given rectangle. Four quarter arcs are joined into one closed path. CornerRadius is
        /// used as the size of each arc's bounding box, so the visible radius is half of it.
        /// </summary>
        private static void DrawRoundedRectangle(Graphics gfx, Rectangle Bounds, int CornerRadius, Pen DrawPen, Brush FillBrush)
        {
            int strokeOffset = 0;
            if (DrawPen != null)
            {
                // Example: a pen of width 2.5 gives an offset of 3, so a 48x48 rectangle becomes
                // 42x42.
                strokeOffset = Convert.ToInt32(Math.Ceiling(DrawPen.Width));
            }
            Bounds = Rectangle.Inflate(Bounds, -strokeOffset, -strokeOffset);

            if (DrawPen != null)
            {
                // This changes the caps on the caller's pen object itself, not on a copy.
                DrawPen.EndCap = DrawPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            }

            System.Drawing.Drawing2D.GraphicsPath gfxPath = new System.Drawing.Drawing2D.GraphicsPath();
            // The arcs run clockwise from the top-left corner. AddArc joins each arc to the
            // previous one with a straight edge, which draws the box sides.
            gfxPath.AddArc(Bounds.X, Bounds.Y, CornerRadius, CornerRadius, 180, 90);
            gfxPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y, CornerRadius, CornerRadius, 270, 90);
            gfxPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 0, 90);
            gfxPath.AddArc(Bounds.X, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 90, 90);
            gfxPath.CloseAllFigures();
            // Either the brush or the pen may be null, giving a fill-only or stroke-only shape.
            if (FillBrush != null)
            {
                gfx.FillPath(FillBrush, gfxPath);
            }
            if (DrawPen != null)
            {
                gfx.DrawPath(DrawPen, gfxPath);
            }
        }

        /// <summary>
        /// Uses the same width formula as DrawGroup, plus one margin per group to match the gap
        /// that Paint leaves. Example with the medium preset and one group of 3 steps: 48*3 + 10*4
        /// = 184, plus 10, gives a width of 194. The single-row height is 48 + 20 + 28 + 20 = 116.
        /// </summary>
        private Size CalculateRenderSize()
        {
            int width = 0;
            int height = 0;

            if (this.version != null)
            {
                foreach (var group in this.DisplayScripts(this.version))
                {
                    width += (this.drawSize.boxSize.Width * group.Steps.Count()) + (this.drawSize.boxMargin.Width * (group.Steps.Count() + 1));
                    width += this.drawSize.boxMargin.Width;
                }

                if (!this.stepYPerScript)
                {
                    height = this.drawSize.boxSize.Height + this.drawSize.labelHeight + this.drawSize.scriptLabelHeight + (this.drawSize.boxMargin.Height * 2);
                }
                else
                {
                    height = (this.drawSize.boxSize.Height + this.drawSize.labelHeight + this.drawSize.scriptLabelHeight + (this.drawSize.boxMargin.Height * 2)) * (this.DisplayScripts(this.version).Length - 1);
                }

                if (this.showScriptEdit)
                {
                    width += (this.drawSize.boxSize.Width + this.drawSize.boxMargin.Width) / 2;
                }
            }
            return new Size(width, height);
        }
        /// <summary>
        /// Resolves the skin colours, applies the scroll offset and computes the origin. It then
        /// clears and rebuilds the hit lists while drawing the groups left to right, and draws any
        /// drag preview last so it lies on top.
        /// </summary>
        private void FlowChart_Paint(object sender, PaintEventArgs e)
        {
            // The colours are read on every paint so that a change of skin takes effect on the
            // next repaint.
            this.groupLabelTextColor = DevExpress.Skins.CommonSkins.GetSkin(this.LookAndFeel).TranslateColor(SystemColors.ControlText);
            this.stepLabelTextColor = DevExpress.Skins.CommonSkins.GetSkin(this.LookAndFeel).TranslateColor(SystemColors.ControlText);

            // simple rect around the whole control (designer stuff)
            if (this.DesignMode)
            {
                var clientRect = this.ClientRectangle;
                Rectangle rc = new Rectangle(clientRect.X, this.ClientRectangle.Y, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
                e.Graphics.DrawRectangle(Pens.Black, rc);
            }

            Graphics gfx = e.Graphics;

            gfx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // AutoScrollPosition is zero or negative when scrolled, so this shift makes everything
            // draw in content coordinates. Hit rectangles are stored in those coordinates, and the
            // mouse handlers subtract AutoScrollPosition to match.
            gfx.TranslateTransform(this.AutoScrollPosition.X, this.AutoScrollPosition.Y);

            var padding = this.Padding;
            int stepX = padding.Left + 2;
            int stepY = this.Padding.Top;

            var renderSize = this.CalculateRenderSize();
            // Vertical centering replaces Padding.Top. Content taller than the client area starts
            // above it. Example: client height 95 and render height 116 give (95 - 116) / 2 = -10.
            stepY = (this.ClientRectangle.Height - renderSize.Height) / 2;

            if (this.centerX)
            {
                // Example: a client width of 282 and a render width of 194 give a start X of 44.
                stepX = (this.ClientRectangle.Width - renderSize.Width) / 2;
            }

            // The lists are cleared before drawing so they describe only this layout; DrawGroup
            // adds to them as it goes.
            this.hitRectsScript.Clear();
            this.hitRectsScriptEdit.Clear();
            this.hitRectsStep.Clear();

            if (this.version != null)
            {
                foreach (var group in this.DisplayScripts(this.version))
                {
                    var x1 = stepX;
                    var y1 = stepY;
                    // DrawGroup returns the group box without its label. The next group starts one
                    // margin to the right of it, so with the medium preset a box ending at 228
                    // puts the next group at 238.
                    var rc = this.DrawGroup(group, gfx, new Point(x1, y1), this.drawSize);
                    if (this.stepYPerScript)
                    {
                        stepY = rc.Bottom;
                    }
                    stepX = rc.Right + this.drawSize.boxMargin.Width;
                }
            }

            // draw the dragged item last
            if (this.dragStep != null)
            {
                // The dragged step's preview tile is centred on dragPoint.
                Rectangle rc = new Rectangle(this.dragPoint.X - this.drawSize.boxSize.Width / 2, this.dragPoint.Y - this.drawSize.boxSize.Height / 2, this.drawSize.boxSize.Width, this.drawSize.boxSize.Height);
                this.DrawStep(this.dragStep, e.Graphics, rc, this.drawSize);
            }
            if (this.dragScript != null)
            {
                // The script preview is placed so its label strip starts one labelHeight above the
                // cursor. DrawGroup leaves the dragged script out of hitRectsScript.
                this.DrawGroup(this.dragScript, e.Graphics, new Point(this.dragPoint.X, this.dragPoint.Y - this.drawSize.labelHeight), this.drawSize);
            }
            // DragOver sets dragVersion only while no version is shown. Its scripts are laid out
            // in a row starting at the cursor.
            if (this.dragVersion != null)
            {
                int sx = this.dragPoint.X;
                foreach (var group in this.DisplayScripts(this.dragVersion))
                {
                    var x1 = sx;
                    var y1 = this.dragPoint.Y - this.drawSize.labelHeight;
                    var rc = this.DrawGroup(group, gfx, new Point(x1, y1), this.drawSize);
                    sx = rc.Right + this.drawSize.boxMargin.Width;
                }
            }
        }

        protected void DrawDebugRect(Graphics gc, Rectangle rc, Color color)
        {
            if (!this.drawDebugRects)
            {
                return;
            }
            using (var debugPen = new Pen(color))
            {
                gc.DrawRectangle(debugPen, rc);
            }
        }

        /// <summary>
        /// Draws a label strip of scriptLabelHeight, then the group box below it containing the
        /// optional edit tile and the steps. Along the way it records hit rectangles for the edit
        /// tile, for each step and for the label plus box. It returns the box rectangle, not
        /// including the label.
        /// </summary>
        protected Rectangle DrawGroup(C1ProtocolScript group, Graphics gc, Point pt, RenderSizes drawSize)
        {
            // Example with the medium preset and 3 steps: 48*3 + 10*4 = 184, or 184 + 29 = 213
            // when the edit tile is shown.
            int width = (drawSize.boxSize.Width * group.Steps.Count()) + (drawSize.boxMargin.Width * (group.Steps.Count() + 1));
            if (this.showScriptEdit)
            {
                width += (drawSize.boxSize.Width + drawSize.boxMargin.Width) / 2;
            }
            // A group with no steps would be only 10 wide, so it is widened to at least one box
            // width (48 with the medium preset).
            width = Math.Max(width, drawSize.boxSize.Width);

            var rcLabel = new System.Drawing.Rectangle(pt.X, pt.Y, width, drawSize.scriptLabelHeight);
            this.DrawDebugRect(gc, rcLabel, Color.Green);

            // draw edit image and rectangle around the group of steps
            int height = drawSize.boxSize.Height + drawSize.labelHeight + (drawSize.boxMargin.Height * 2);
            var rcGroup = new Rectangle(rcLabel.X, rcLabel.Bottom, width, height);
            int stepX = rcGroup.X + drawSize.boxMargin.Width;
            int stepY = rcGroup.Y + drawSize.boxMargin.Height;
            using (Pen myPen = new Pen(Color.FromArgb(162, 162, 162), 2))
            using (Brush myBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, rcGroup.Top), new Point(0, rcGroup.Bottom), Color.FromArgb(255, 240, 240, 240), Color.White))
            {
                DrawRoundedRectangle(gc, rcGroup, 5, myPen, myBrush);
            }

            // highlight the entire group
            if (this.selectedScript == group)
            {
                // A wide translucent white stroke goes under a narrower translucent red one, so
                // the outline stays visible on any background.
                using (Pen myPen = new Pen(Color.FromArgb(128, Color.White), 4))
                {
                    DrawRoundedRectangle(gc, rcGroup, 5, myPen, null);
                }
                using (Pen myPen = new Pen(Color.FromArgb(128, Color.Red), 3))
                {
                    DrawRoundedRectangle(gc, rcGroup, 5, myPen, null);
                }
            }

            // draw the group edit box
            if (this.showScriptEdit)
            {
                // The edit tile is half a box wide, but the rectangle recorded for it in
                // hitRectsScriptEdit is the whole group box.
                DrawScriptEdit(gc, group, new Rectangle(stepX, stepY, drawSize.boxSize.Width / 2, drawSize.boxSize.Height), rcGroup, drawSize);
                this.hitRectsScriptEdit.Add(new Tuple<C1ProtocolScript, Rectangle>(group, rcGroup));
                // Example with the medium preset: (48 + 10) / 2 = 29 pixels before the first step.
                stepX += (drawSize.boxSize.Width + drawSize.boxMargin.Width) / 2;
            }

            foreach (var step in group.Steps)
            {
                // The step being dragged is not drawn in place, but X still advances, so its slot
                // stays empty and the other steps keep their positions.
                if (step != this.dragStep)
                {
                    Rectangle rc = new Rectangle(stepX, stepY, drawSize.boxSize.Width, drawSize.boxSize.Height);
                    var rcStepHit = this.DrawStep(step, gc, rc, drawSize);
                    if (this.dragStep != step)
                    {
                        // The recorded rectangle is the one DrawStep returns, which reaches
                        // labelHeight above and below the tile and therefore covers the label.
                        this.hitRectsStep.Add(new Tuple<C1ProtocolScriptStep, Rectangle>(step, rcStepHit));
                    }
                }
                stepX += drawSize.boxSize.Width + drawSize.boxMargin.Width;
            }

            // The name is centred both ways and trimmed with an ellipsis when it is wider than the
            // strip.
            StringFormat sfnt = new StringFormat();
            sfnt.Alignment = StringAlignment.Center;
            sfnt.Trimming = StringTrimming.EllipsisCharacter;
            sfnt.LineAlignment = StringAlignment.Center;
            using (Font myFont = new Font(SystemFonts.DefaultFont.FontFamily, drawSize.scriptFontSize, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                // The name label is drawn only when the script belongs to a version.
                if (group.Version != null)
                {
                    string label = string.Format("{0}", group.Name);
                    using (var brush = new SolidBrush(this.groupLabelTextColor))
                    {
                        gc.DrawString(label, myFont, brush, rcLabel, sfnt);
                    }
                }

                // The script's hit rectangle spans both the label strip and the box. It is also
                // drawn as a debug rectangle.
                var rcDebug = new Rectangle(rcLabel.X, rcLabel.Y, rcLabel.Width, rcGroup.Bottom - rcLabel.Y);
                this.DrawDebugRect(gc, rcDebug, Color.YellowGreen);

                if (group != this.dragScript)
                {
                    this.hitRectsScript.Add(new Tuple<C1ProtocolScript, Rectangle>(group, rcDebug));
                }

                // This draws a red insertion bar at the left or right edge of the target group, as
                // chosen by GetHitGroup during DragOver.
                if (this.insertScript != this.dragScript && this.insertScript == group)
                {
                    if (this.dragInsertBefore)
                    {
                        gc.DrawLine(Pens.Red, new Point(rcGroup.Left - 1, rcGroup.Top), new Point(rcGroup.Left - 1, rcGroup.Bottom));
                    }
                    else
                    {
                        gc.DrawLine(Pens.Red, new Point(rcGroup.Right + 1, rcGroup.Top), new Point(rcGroup.Right + 1, rcGroup.Bottom));
                    }
                }

                return rcGroup;
            }
        }

        /// <summary>
        /// Fills a rounded tile in the reagent's colour, adding the name label, the type icon, the
        /// completion mark and any insertion bar. It returns the hit bounds: the tile extended by
        /// labelHeight above and below. With the medium preset a 48x48 tile gives 48x88 bounds;
        /// when hot, the fill grows to 56x56 and the bounds to 56x104.
        /// </summary>
        protected Rectangle DrawStep(C1ProtocolScriptStep step, Graphics gc, Rectangle rc, RenderSizes sizes)
        {
            var rcBounds = rc;
            rcBounds.Inflate(0, sizes.labelHeight);

            var rcfill = rc;
            if (this.hotStep == step)
            {
                rcfill.Inflate(rcfill.Width / 10, rcfill.Height / 10);
                rcBounds.Inflate(rcBounds.Width / 10, rcBounds.Height / 10);
            }
            // Requires step.Reagent to be non-null. The brush is disposed by hand after the tile
            // is filled.
            var brush = new SolidBrush(step.Reagent.DisplayColor);

            if (this.selectedStep == step)
            {
                using (Pen myPen = new Pen(Color.FromArgb(128, Color.White), 4))
                {
                    // The corner arc box is a quarter of the tile width, so a 48-wide tile uses
                    // 12.
                    DrawRoundedRectangle(gc, rcfill, rcfill.Width / 4, myPen, brush);
                }
                using (Pen myPen = new Pen(Color.FromArgb(128, Color.Red), 3))
                {
                    DrawRoundedRectangle(gc, rcfill, rcfill.Width / 4, myPen, null);
                }
            }
            else
            {
                DrawRoundedRectangle(gc, rcfill, rcfill.Width / 4, null, brush);
            }

            brush.Dispose();

            StringFormat sfnt = new StringFormat();
            sfnt.Alignment = StringAlignment.Center;
            sfnt.Trimming = StringTrimming.EllipsisCharacter;
            sfnt.LineAlignment = StringAlignment.Center;

            // The label strip sits below the tile and is widened by half a margin on each side,
            // using part of the gaps. With the medium preset it is 58x20.
            var rcLabel = new Rectangle(rc.Left - sizes.boxMargin.Width / 2, rc.Bottom, rc.Width + sizes.boxMargin.Width, sizes.labelHeight);
            DrawDebugRect(gc, rcLabel, Color.HotPink);
            // label
            using (Font myFont = new Font(SystemFonts.DefaultFont.FontFamily, sizes.fontSize, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                gc.DrawString(step.Name, myFont, Brushes.Black, rcLabel, sfnt);
            }

            // the image
            {
                Rectangle imgdraw = rcfill;
                // The icon is centred in the fill rectangle; with the medium preset the offset is
                // (48 - 32) / 2 = 16 on each axis.
                imgdraw.Offset((rcfill.Width - sizes.imageSize) / 2, (rcfill.Height - sizes.imageSize) / 2);
                // The resource is looked up by step type and icon size. When there is no such
                // resource, GetObject returns null and no icon is drawn.
                string resourceName = string.Format("{0}_{1}", step.StepType, sizes.imageSize);
                using (Image img = (Image)Pelmemex.C1.ProtocolGen.UI.Controls.Properties.Resources.ResourceManager.GetObject(resourceName))
                {
                    if (img != null)
                    {
                        gc.DrawImageUnscaled(img, imgdraw);
                    }
                }

                if (this.showCompleteness)
                {
                    if (step.StepState == ScriptStepState.Complete)
                    {
                        // The completion mark is the first image in the collection, drawn flush
                        // with the bottom-right corner of the fill.
                        Image img = imageCollectionStepStates.Images[0];
                        gc.DrawImage(img, new Point(rcfill.Right - img.Width, rcfill.Bottom - img.Height));
                    }
                }

                // The red bar marks where a dragged step would go, but it is not drawn when the
                // target is the dragged step itself.
                if (this.insertStep == step && this.insertStep != this.dragStep)
                {
                    if (dragInsertBefore)
                    {
                        gc.DrawLine(Pens.Red, new Point(rc.Left - 1, rc.Top), new Point(rc.Left - 1, rc.Bottom));
                    }
                    else
                    {
                        gc.DrawLine(Pens.Red, new Point(rc.Right + 1, rc.Top), new Point(rc.Right + 1, rc.Bottom));
                    }
                }

                return rcBounds;
            }
        }

        /// <summary>
        /// Draws the edit tile as three small stacked gradient bars and returns bounds extended by
        /// labelHeight above and below. With the medium preset the tile is 24x48, giving w =
        /// ceil(14.4) = 15, ox = 4, h = 16 and h3 = ceil(3.2) = 4, so the bars start 16, 24 and 32
        /// pixels below the top.
        /// </summary>
        protected Rectangle DrawScriptEdit(Graphics gc, C1ProtocolScript script, Rectangle rc, Rectangle rcgroup, RenderSizes sizes)
        {
            var rcBounds = rc;
            rcBounds.Inflate(0, sizes.labelHeight);

            // A hot script's edit tile grows by a tenth per side, like a hot step.
            if (this.hotScript == script)
            {
                rc.Inflate(rc.Width / 10, rc.Height / 10);
                rcBounds.Inflate(rcBounds.Width / 10, rcBounds.Height / 10);
            }
            using (Pen myPen = new Pen(Color.Gray, 1))
            {
                var w = (int)Math.Ceiling(rc.Width * 0.6f);
                var ox = (rc.Width - w) / 2;
                var h = (int)Math.Ceiling(rc.Height / 3f);
                var h3 = (int)Math.Ceiling((rc.Height / 3f) / 5f);
                Rectangle rcStep = new Rectangle(rc.Left + ox, rc.Top + h, w, h3);
                using (Brush myBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rcStep, Color.Red, Color.Yellow, 180))
                {
                    DrawRoundedRectangle(gc, rcStep, 2, myPen, myBrush);
                    rcStep = new Rectangle(rc.Left + ox, rc.Top + h + (h3 * 2), w, h3);
                    DrawRoundedRectangle(gc, rcStep, 2, myPen, myBrush);
                    rcStep = new Rectangle(rc.Left + ox, rc.Top + h + (h3 * 4), w, h3);
                    DrawRoundedRectangle(gc, rcStep, 2, myPen, myBrush);
                }
            }

            // the image
            var rcImage = rc;
            rcImage.Offset((sizes.boxSize.Width - sizes.imageSize) / 2, (sizes.boxSize.Height - sizes.imageSize) / 2);
            string resourceName = string.Format("edit_{0}", sizes.imageSize);
            using (Image img = (System.Drawing.Image)Pelmemex.C1.ProtocolGen.UI.Controls.Properties.Resources.ResourceManager.GetObject(resourceName))
            {
            }

            if (this.showCompleteness)
            {
                var state = ScriptStepState.New;
                if (state == ScriptStepState.Complete)
                {
                    Image img = imageCollectionStepStates.Images[0];
                    gc.DrawImage(img, new Point(rc.Right - img.Width, rc.Bottom - img.Height));
                }
            }

            return rcBounds;
        }

        #endregion Rendering

        #region Mouse

        /// <summary>
        /// These lists are rebuilt on every paint, in content coordinates and in draw order.
        /// FirstOrDefault therefore returns the earliest-drawn rectangle that contains a point.
        /// </summary>
        protected List<Tuple<C1ProtocolScript, Rectangle>> hitRectsScript = new List<Tuple<C1ProtocolScript, Rectangle>>();
        protected List<Tuple<C1ProtocolScript, Rectangle>> hitRectsScriptEdit = new List<Tuple<C1ProtocolScript, Rectangle>>();
        protected List<Tuple<C1ProtocolScriptStep, Rectangle>> hitRectsStep = new List<Tuple<C1ProtocolScriptStep, Rectangle>>();

        /// <summary>
        /// Step hits are checked before script hits because step rectangles lie inside group
        /// rectangles. When step selection is off, a click on a step falls through to selecting its
        /// group.
        /// </summary>
        private void ProtocolFlowChartControl_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.version == null)
            {
                return;
            }

            // Example: scrolled 100 pixels right, AutoScrollPosition.X is -100, so a click at X 20
            // tests content X 120.
            var hitLocation = new Point(e.X - this.AutoScrollPosition.X, e.Y - this.AutoScrollPosition.Y);

            var rs = this.hitRectsStep.FirstOrDefault(x => x.Item2.Contains(hitLocation));
            if (rs != null && this.allowStepSelection)
            {
                // Clearing the group first raises no ScriptClicked, because null is skipped, and
                // then StepClicked fires for the new step.
                this.SelectGroup(null);
                this.SelectStep(rs.Item1);
                return;
            }

            var rgroup = this.hitRectsScript.FirstOrDefault(x => x.Item2.Contains(hitLocation));
            if (rgroup != null && this.allowScriptSelection)
            {
                this.SelectStep(null);
                this.SelectGroup(rgroup.Item1);
                return;
            }
        }

        /// <summary>
        /// Uses the same step-before-script priority as a click. Being over a step clears the hot
        /// script; being over only a group clears the hot step; being over nothing clears both.
        /// </summary>
        private void ProtocolFlowChartControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this.HotTrackEnabled)
            {
                return;
            }

            var hitLocation = new Point(e.X - this.AutoScrollPosition.X, e.Y - this.AutoScrollPosition.Y);

            var rs = this.hitRectsStep.FirstOrDefault(x => x.Item2.Contains(hitLocation));
            if (rs != null)
            {
                this.HotTrackStep(rs.Item1);
                this.HotTrackGroup(null);
                return;
            }

            this.HotTrackStep(null);
            var rgroup = this.hitRectsScript.FirstOrDefault(x => x.Item2.Contains(hitLocation));
            if (rgroup != null)
            {
                this.HotTrackGroup(rgroup.Item1);
                return;
            }
            this.HotTrackGroup(null);
        }

        #endregion Mouse

        #region Invals

        /// <summary>
        /// Converts a content rectangle to client coordinates and grows it by a tenth per side, so
        /// the enlarged drawing of a hot item is also repainted. Example: 56x104 grows by 5 and 10
        /// per side.
        /// </summary>
        private void InvalidateStepRect(Rectangle rc)
        {
            rc.Offset(this.AutoScrollPosition);
            rc.Inflate(rc.Width / 10, rc.Height / 10);
            this.Invalidate(rc);
        }

        #endregion Invals

        /// <summary>
        /// Sets the scrollable area to the extent of the last paint's script rectangles. When the
        /// lists are empty, AutoScrollMinSize is left unchanged.
        /// </summary>
        private void CalculateScrollSize()
        {
            if (this.hitRectsScript.Count == 0)
            {
                return;
            }
            int width = this.hitRectsScript.Max<Tuple<C1ProtocolScript, Rectangle>>(x => x.Item2.Right);
            int height = this.hitRectsScript.Max<Tuple<C1ProtocolScript, Rectangle>>(x => x.Item2.Bottom);

            this.AutoScrollMinSize = new Size(0, 0);
            this.AutoScrollMinSize = new Size(width, height);
        }

        // scrolling adjustments on size change
        private void ProtocolFlowChartControl_SizeChanged(object sender, EventArgs e)
        {
            // The extent comes from the last paint, whose layout depends on the client size
            // through centering.
            this.CalculateScrollSize();
        }

        /// <summary>
        /// ScriptClicked is raised even when the same script is selected again, and it runs after
        /// selectedScript has changed. Then the previous and new script areas are invalidated for
        /// repaint.
        /// </summary>
        protected void SelectGroup(C1ProtocolScript script)
        {
            {
                var curSelScrip = this.selectedScript;
                this.selectedScript = script;
                this.OnScriptClicked(script);

                if (curSelScrip != null)
                {
                    var rCurr = this.hitRectsScript.FirstOrDefault(x => x.Item1 == curSelScrip);
                    if (rCurr != null)
                    {
                        this.InvalidateStepRect(rCurr.Item2);
                    }
                }
            }

            if (this.selectedScript != null)
            {
                var rCurr = this.hitRectsScript.FirstOrDefault(x => x.Item1 == this.selectedScript);
                if (rCurr != null)
                {
                    this.InvalidateStepRect(rCurr.Item2);
                }
            }
        }

        protected void HotTrackGroup(C1ProtocolScript script)
        {
            {
                // Only DrawScriptEdit reads hotScript, so hot-tracking a group visibly enlarges
                // only its edit tile.
                var curSelScript = this.hotScript;
                this.hotScript = script;
                if (curSelScript != null)
                {
                    var rCurr = this.hitRectsScript.FirstOrDefault(x => x.Item1 == curSelScript);
                    if (rCurr != null)
                    {
                        this.InvalidateStepRect(rCurr.Item2);
                    }
                }
            }

            if (this.hotScript != null)
            {
                var rCurr = this.hitRectsScript.FirstOrDefault(x => x.Item1 == this.hotScript);
                if (rCurr != null)
                {
                    this.InvalidateStepRect(rCurr.Item2);
                }
            }
        }

        /// <summary>
        /// Invalidates the rectangles of both the previously hot and the newly hot step, so both
        /// are redrawn at their new size.
        /// </summary>
        protected void HotTrackStep(C1ProtocolScriptStep step)
        {
            {
                var curSelStep = this.hotStep;
                this.hotStep = step;
                if (curSelStep != null)
                {
                    var rCurr = this.hitRectsStep.FirstOrDefault(x => x.Item1 == curSelStep);
                    if (rCurr != null)
                    {
                        this.InvalidateStepRect(rCurr.Item2);
                    }
                }
            }

            if (this.hotStep != null)
            {
                var rCurr = this.hitRectsStep.FirstOrDefault(x => x.Item1 == this.hotStep);
                if (rCurr != null)
                {
                    this.InvalidateStepRect(rCurr.Item2);
                }
            }
        }

        protected void SelectStep(C1ProtocolScriptStep step)
        {
            {
                // StepClicked fires before invalidation, and a handler sees selectedStep already
                // updated. A null step clears the selection without raising the event.
                var curSelStep = this.selectedStep;
                this.selectedStep = step;
                this.OnStepClicked(this.selectedStep);

                if (curSelStep != null)
                {
                    var rCurr = this.hitRectsStep.FirstOrDefault(x => x.Item1 == curSelStep);
                    if (rCurr != null)
                    {
                        this.InvalidateStepRect(rCurr.Item2);
                    }
                }
            }

            if (this.selectedStep != null)
            {
                var rCurr = this.hitRectsStep.FirstOrDefault(x => x.Item1 == this.selectedStep);
                if (rCurr != null)
                {
                    this.InvalidateStepRect(rCurr.Item2);
                }
            }
        }

        /// <summary>
        /// Selects the first displayed script only when no script is selected yet; the loop with
        /// break simply takes the first element, if there is one.
        /// </summary>
        public void SelectDefaultScript()
        {
            if (this.version == null)
            {
                return;
            }
            if (this.selectedScript == null)
            {
                foreach (var group in this.DisplayScripts(this.version))
                {
                    this.SelectGroup(group);
                    break;
                }
            }
        }

        /// <summary>
        /// Always reselects the first displayed script, so ScriptClicked fires even when it was
        /// already selected.
        /// </summary>
        public void SelectFirstScript()
        {
            if (this.version == null)
            {
                return;
            }
            foreach (var group in this.DisplayScripts(this.version))
            {
                this.SelectGroup(group);
                break;
            }
        }

        public void SelectFirstStep()
        {
            if (this.version == null)
            {
                return;
            }
            // The first step of the first script that has steps is selected, because empty scripts
            // leave the inner loop without running it.
            foreach (var group in this.DisplayScripts(this.version))
            {
                foreach (var step in group.Steps)
                {
                    this.SelectStep(step);
                    return;
                }
            }
        }

        #region Drag and drop

        /// <summary>
        /// Drag state is set by DragOver, read by the next paint and cleared by DragDrop and
        /// DragLeave.
        /// </summary>
        private Point dragPoint = Point.Empty;
        private C1ProtocolScriptStep dragStep = null;
        private C1ProtocolScript dragScript = null;
        private C1ProtocolVersion dragVersion = null;
        private bool dragInsertBefore = true;
        C1ProtocolScriptStep insertStep = null;
        C1ProtocolScript insertScript = null;

        /// <summary>
        /// A miss is retried half a box to the right, so a point in the gap just left of a group
        /// still finds that group. insertBefore compares the unshifted X with the rectangle's
        /// midpoint. Example: a group rectangle at Left 100 with width 213 has midpoint 206, so X
        /// 150 means before.
        /// </summary>
        public C1ProtocolScript GetHitGroup(Point pt, out bool insertBefore)
        {
            insertBefore = true;
            C1ProtocolScript hitScript = null;
            var hitLocation = new Point(pt.X - this.AutoScrollPosition.X, pt.Y - this.AutoScrollPosition.Y);
            var dragScriptHit = this.hitRectsScript.FirstOrDefault(x => x.Item2.Contains(hitLocation));
            if (dragScriptHit != null)
            {
                hitScript = dragScriptHit.Item1;
                if (pt.X - this.AutoScrollPosition.X > dragScriptHit.Item2.Left + dragScriptHit.Item2.Width / 2)
                {
                    insertBefore = false;
                }
            }
            else
            {
                hitLocation.Offset(this.drawSize.boxSize.Width / 2, 0);
                dragScriptHit = this.hitRectsScript.FirstOrDefault(x => x.Item2.Contains(hitLocation));
                if (dragScriptHit != null)
                {
                    hitScript = dragScriptHit.Item1;
                    if (pt.X - this.AutoScrollPosition.X > dragScriptHit.Item2.Left + dragScriptHit.Item2.Width / 2)
                    {
                        insertBefore = false;
                    }
                }
            }

            return hitScript;
        }

        /// <summary>
        /// A miss is retried a quarter box to the right to cover the gaps between tiles. Example
        /// with the medium preset: a point 2 pixels past a 48-wide tile, shifted by 12, lands on
        /// the next tile, and since it is left of that tile's midpoint, the step is inserted before
        /// it.
        /// </summary>
        public C1ProtocolScriptStep GetHitStep(Point pt, out bool insertBefore)
        {
            insertBefore = true;
            C1ProtocolScriptStep hitStep = null;
            var hitLocation = new Point(pt.X - this.AutoScrollPosition.X, pt.Y - this.AutoScrollPosition.Y);
            var dragHit = this.hitRectsStep.FirstOrDefault(x => x.Item2.Contains(hitLocation));
            if (dragHit != null)
            {
                hitStep = dragHit.Item1;
                if (pt.X - this.AutoScrollPosition.X > dragHit.Item2.Left + dragHit.Item2.Width / 2)
                {
                    insertBefore = false;
                }
            }
            else
            {
                hitLocation.Offset(this.drawSize.boxSize.Width / 4, 0);
                dragHit = this.hitRectsStep.FirstOrDefault(x => x.Item2.Contains(hitLocation));
                if (dragHit != null)
                {
                    hitStep = dragHit.Item1;
                    if (pt.X - this.AutoScrollPosition.X > dragHit.Item2.Left + dragHit.Item2.Width / 2)
                    {
                        insertBefore = false;
                    }
                }
            }

            return hitStep;
        }

        private void ProtocolFlowChartControl_DragDrop(object sender, DragEventArgs e)
        {
            // The preview state is cleared first so the next paint shows no ghost. The three
            // payload checks that follow are independent ifs, not else-ifs.
            this.dragStep = null;
            this.dragScript = null;
            this.dragVersion = null;
            this.insertScript = null;
            this.insertStep = null;

            // DragEventArgs gives screen coordinates; the hit-test helpers expect client
            // coordinates.
            var pt = this.PointToClient(new Point(e.X, e.Y));

            if (e.Data.GetDataPresent(typeof(C1ProtocolScriptStep)) && this.Version != null)
            {
                var dataStep = e.Data.GetData(typeof(C1ProtocolScriptStep)) as C1ProtocolScriptStep;
                var found = false;
                // Reference equality with a displayed step decides between an internal move and a
                // copy from outside the chart.
                foreach (var script in this.DisplayScripts(this.Version))
                {
                    found = script.Steps.Any(x => x == dataStep);
                    if (found)
                        break;
                }

                if (found)
                {
                    // dragging from within our UI

                    var dragInsertBefore = false;

                    // When the drop is not over a group, the handler returns before anything has
                    // been removed.
                    var group = this.GetHitGroup(pt, out dragInsertBefore);
                    if (group == null)
                    {
                        return;
                    }

                    // The step is removed from every displayed script before being reinserted, so
                    // it ends up in exactly one place.
                    foreach (var script in this.DisplayScripts(this.Version))
                    {
                        script.RemoveStep(dataStep);
                    }

                    dataStep.ClearExperimentChambers();

                    // This overwrites the side from GetHitGroup with the step-level side. step is
                    // null when the drop lands on a group but not over a step.
                    var step = this.GetHitStep(pt, out dragInsertBefore);
                    if (dragInsertBefore)
                    {
                        group.InsertStepBefore(dataStep, step);
                    }
                    else
                    {
                        group.InsertStepAfter(dataStep, step);
                    }
                }
                else
                {
                    // dragging from the palette

                    var dataStepDrop = new C1ProtocolScriptStep(dataStep);
                    // The dropped copy gets fresh GUIDs so it does not share identity with the
                    // dragged source.
                    dataStepDrop.NewGUIDs();

                    var dragInsertBefore = false;

                    var group = this.GetHitGroup(pt, out dragInsertBefore);
                    if (group == null)
                    {
                        return;
                    }

                    var step = this.GetHitStep(pt, out dragInsertBefore);
                    if (dragInsertBefore)
                    {
                        group.InsertStepBefore(dataStepDrop, step);
                    }
                    else
                    {
                        group.InsertStepAfter(dataStepDrop, step);
                    }
                }

                // RefreshVersion clears the selection, repaints to rebuild the hit lists and
                // recomputes the scroll size.
                this.RefreshVersion();
                this.Refresh();
            }

            if (e.Data.GetDataPresent(typeof(C1ProtocolVersion)))
            {
                // The dropped version is copied, and the Version setter refreshes the chart.
                // DragOver offers Copy for a version only while no version is shown.
                this.Version = new C1ProtocolVersion(e.Data.GetData(typeof(C1ProtocolVersion)) as C1ProtocolVersion);
                this.Refresh();
            }

            if (e.Data.GetDataPresent(typeof(C1ProtocolScript)))
            {
                if (this.Version == null)
                {
                    // Dropping a script onto an empty chart first creates a new version to hold
                    // it.
                    this.Version = new C1ProtocolVersion();
                }
                var dataStep = e.Data.GetData(typeof(C1ProtocolScript)) as C1ProtocolScript;
                var dataStepDrop = new C1ProtocolScript(dataStep);
                dataStepDrop.NewGUIDs();

                var dragInsertBefore = false;

                // group is null, with insertBefore true, when the drop is not over any group, and
                // that null is passed on.
                var group = this.GetHitGroup(pt, out dragInsertBefore);

                if (dragInsertBefore)
                {
                    this.Version.InsertScriptBefore(dataStepDrop, group);
                }
                else
                {
                    this.Version.InsertScriptAfter(dataStepDrop, group);
                }

                this.RefreshVersion();
                this.Refresh();
            }
        }

        /// <summary>
        /// Every event resets all preview state and then rebuilds it for the payload type under the
        /// cursor. Refresh repaints synchronously on each move so the preview follows the mouse.
        /// </summary>
        private void ProtocolFlowChartControl_DragOver(object sender, DragEventArgs e)
        {
            this.dragPoint = Point.Empty;
            this.dragStep = null;
            this.dragScript = null;
            this.dragVersion = null;
            this.insertScript = null;
            this.insertStep = null;

            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(C1ProtocolVersion)))
            {
                if (this.version == null)
                {
                    e.Effect = DragDropEffects.Copy;
                    this.dragPoint = this.PointToClient(new Point(e.X, e.Y));
                    this.dragVersion = e.Data.GetData(typeof(C1ProtocolVersion)) as C1ProtocolVersion;
                    this.Refresh();
                }
            }
            else if (e.Data.GetDataPresent(typeof(C1ProtocolScript)))
            {
                // The out argument writes straight into the field that DrawGroup reads for the
                // insertion bar.
                this.insertScript = this.GetHitGroup(this.PointToClient(new Point(e.X, e.Y)), out this.dragInsertBefore);
                e.Effect = DragDropEffects.Copy;
                this.dragPoint = this.PointToClient(new Point(e.X, e.Y));
                this.dragScript = e.Data.GetData(typeof(C1ProtocolScript)) as C1ProtocolScript;
                this.Refresh();
            }
            else if (e.Data.GetDataPresent(typeof(C1ProtocolScriptStep)))
            {
                var dragInsertBefore = false;

                // The side found here is discarded; the group check only requires the cursor to be
                // over a group.
                var group = this.GetHitGroup(this.PointToClient(new Point(e.X, e.Y)), out dragInsertBefore);
                if (group == null)
                {
                    return;
                }

                this.insertStep = this.GetHitStep(this.PointToClient(new Point(e.X, e.Y)), out this.dragInsertBefore);
                if (this.insertStep != null)
                {
                    // A drop before a Sonication step, or after a step with a non-empty
                    // NeutralizerStepGUID, is refused. dragStep stays null, so no preview tile is
                    // drawn.
                    if (this.dragInsertBefore && this.insertStep.StepType == C1ProtocolStepType.Sonication)
                    {
                        this.dragStep = null;
                        e.Effect = DragDropEffects.None;
                    }
                    else if (!this.dragInsertBefore && this.insertStep.NeutralizerStepGUID != Guid.Empty)
                    {
                        this.dragStep = null;
                        e.Effect = DragDropEffects.None;
                    }
                    else
                    {
                        this.dragStep = e.Data.GetData(typeof(C1ProtocolScriptStep)) as C1ProtocolScriptStep;
                        e.Effect = DragDropEffects.Copy;
                    }
                }
                else
                {
                    // Over a group but not over a step, the drop is allowed and the preview is
                    // shown.
                    this.dragStep = e.Data.GetData(typeof(C1ProtocolScriptStep)) as C1ProtocolScriptStep;
                    e.Effect = DragDropEffects.Copy;
                }

                this.dragPoint = this.PointToClient(new Point(e.X, e.Y));
                this.Refresh();
            }
        }

        /// <summary>
        /// Leaving the control clears only the hot step; the hot script stays as it is.
        /// </summary>
        private void ProtocolFlowChartControl_MouseLeave(object sender, EventArgs e)
        {
            this.HotTrackStep(null);
        }

        #endregion Drag and drop

        private void ProtocolFlowChartControl_DragEnter(object sender, DragEventArgs e)
        {
        }

        private void ProtocolFlowChartControl_DragLeave(object sender, EventArgs e)
        {
            // Clears the preview and insertion markers and repaints, so no ghost remains when the
            // drag leaves the control.
            this.dragPoint = Point.Empty;
            this.dragStep = null;
            this.dragScript = null;
            this.dragVersion = null;
            this.insertStep = null;
            this.insertScript = null;
            this.Refresh();
        }

        /// <summary>
        /// Turns off dropping, selection, hot-tracking, hidden scripts and overlays, and centres a
        /// single row. Setting DisplaySize here also switches drawSize to the medium preset.
        /// </summary>
        public void ConfigureForBitmap()
        {
            this.AllowDrop = false;
            this.AllowScriptSelection = false;
            this.AllowStepSelection = false;
            this.CenterX = true;
            this.DisplayHiddenScripts = false;
            this.DisplaySize = ProtocolFlowChartControl.RenderSize.medium;
            this.HotTrackEnabled = false;
            this.ShowCompleteness = false;
            this.ShowScriptEdit = false;
            this.StepYPerScript = false;
        }

        public Bitmap GetBitmap(C1ProtocolVersion version, Size bitmapSize)
        {
            // Resizing first makes the vertical and centerX centering use the bitmap's size. The
            // bitmap is returned to the caller, who then owns it.
            this.Size = bitmapSize;
            this.version = version;
            this.BackColor = Color.White;
            var bmp = new Bitmap(bitmapSize.Width, bitmapSize.Height);
            this.DrawToBitmap(bmp, new Rectangle(new Point(0, 0), bitmapSize));
            return bmp;
        }
    }
}
