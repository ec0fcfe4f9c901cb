/*
 * Checks a protocol template against structural rules and reports the first broken rule in a
 * message box. ValidateProtocol runs the base checks and the segment-order check, and for
 * constrained models also the end-point and PCR steps. A failing check throws ProtocolException,
 * which ValidateProtocol catches to show the message and return false.
 */
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using System;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    public class ProtocolValidator
    {
        private ProtocolModelTemplate modelTemplate;

        public ProtocolValidator(ProtocolModelTemplate template)
        {
            this.modelTemplate = template;
        }

        /// <summary>
        /// Returns true only when no step throws. Exceptions other than ProtocolException are not
        /// caught and pass to the caller.
        /// </summary>
        public bool ValidateProtocol()
        {
            try
            {
                if (this.modelTemplate == null)
                {
                    throw new ProtocolException("Protocol Model is not defined");
                }
                this.ValidateBase();
                this.ValidatePCRMCA();
                if (this.modelTemplate.ConstrainedModel)
                {
                    this.ValidateEndPoint();
                    this.ValidatePCR();
                }
            }
            catch (ProtocolException ex)
            {
                MessageBox.Show(ex.Message, "Validation error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks run in order: at least one segment, at least one slice in every segment, then the
        /// template's own image-capture queries.
        /// </summary>
        private void ValidateBase()
        {
            if (this.modelTemplate.Segments.Count == 0)
            {
                throw new ProtocolException("Protocols must contain at least 1 segment");
            }
            foreach (ProtocolSegmentTemplate segmentTemplate in this.modelTemplate.Segments)
            {
                if (segmentTemplate.Slices.Count == 0)
                    throw new ProtocolException("All protocol segments must contain at least 1 phase");
            }
            if (this.modelTemplate.ContainImageCaptureInThermalMix())
            {
                throw new ProtocolException("Thermal Mix can't contain image capture");
            }
            if (this.modelTemplate.ContainMultipleImageCaptureInOneSegment())
            {
                throw new ProtocolException("Only one slice in a segment can contain image capture");
            }
        }

        private void ValidateEndPoint()
        {
        }

        /// <summary>
        /// The flag turns on at the first MCA segment, and any PCR segment after that throws. PCR,
        /// PCR, MCA passes, but PCR, MCA, PCR fails at the third. Other segment types neither set
        /// the flag nor fail.
        /// </summary>
        private void ValidatePCRMCA()
        {
            bool flag = false;
            foreach (ProtocolSegmentTemplate segmentTemplate in this.modelTemplate.Segments)
            {
                if (segmentTemplate.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.MCA)
                    flag = true;
                else if (segmentTemplate.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.PCR && flag)
                    throw new ProtocolException("MCA protocol segments must be after PCR protocol segments");
            }
        }

        private void ValidatePCR()
        {
            ProtocolSegmentTemplate lastPcrSegment = null;
            foreach (ProtocolSegmentTemplate segmentTemplate in this.modelTemplate.Segments)
            {
                if (segmentTemplate.SegmentType == ProtocolSegmentTemplate.SegmentTypeEnum.PCR)
                    lastPcrSegment = segmentTemplate;
            }
        }
    }

    /// <summary>
    /// Carries the text that ValidateProtocol shows to the user.
    /// </summary>
    public class ProtocolException : Exception
    {
        public ProtocolException(string msg)
            : base(msg)
        {
        }
    }
}
