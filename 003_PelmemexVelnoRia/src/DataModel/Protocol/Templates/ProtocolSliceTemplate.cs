/*
 * Describes one step of a protocol segment. It holds a target temperature with allowed bounds, a
 * hold duration with bounds, a ramp rate and image-capture settings, plus optional
 * temperature-increment settings whose end point is itself a nested slice. ParseSlice fills these
 * from a child element of the current XML node and recurses once into an EndTemperature element to
 * build the end slice. The owning segment reads TempIncrementEndSlice to decide whether it counts
 * as MCA, and the copy constructor deep-copies that nested slice so the original and the copy
 * never share it.
 */
using System;
using System.Xml.Serialization;
using Pelmemex.VelnoRia.Common; 

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    [Serializable]
    public class ProtocolSliceTemplate
    {
        #region "Enums"
        /// <summary>
        /// Each member's ToString is the XML name looked up, so renaming a member changes which
        /// attribute or element is read. The last four belong to the nested TemperatureIncrement
        /// element and its EndTemperature child.
        /// </summary>
        public enum XMLAtrrib
        {
            Name,
            CompensationID,
            bWaitToReachTargetTemperature,
            dTemperature,
            dUpperTemperature,
            dLowerTemperature,
            nDuration,
            nUpperDuration,
            nLowerDuration,
            nRampRate,
            ImageCaptureMode,
            bCaptureImage,
            CaptureImageType,

            TemperatureIncrement,
            dTemperatureIncrement,
            dUpperTemperatureIncrement,
            dLowerTemperatureIncrement,
            EndTemperature
        }

        /// <summary>
        /// Read from the CaptureImageType attribute; EndOfSlice is kept when the attribute is
        /// missing or is not a member name.
        /// </summary>
        public enum CaptureImageInterval
        {
            EndOfSlice,
            EndOfSegment
        }
        #endregion "Enums"

        #region Member Variables
        private string strName = null;
        private string strCompensationID = null;
        private bool bWaitToReachTemp = false;
        private double dTemperature = 50;
        private double dUpperTemp = 100;
        private double dLowerTemp = 20;
        private int nDuration = 50;
        private int nUpperDuration = 1000;
        private int nLowerDuration = 1;
        private int nRampRate = 10;
        /// <summary>
        /// Starts at -1; ParseSlice never sets it and the copy constructor does not copy it.
        /// </summary>
        private int nPCRCycleIndex = -1;
        private bool bCaptureImage = false;
        private eCaptureMode eImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;
        private CaptureImageInterval typeCaptureImage = CaptureImageInterval.EndOfSlice;

        private double dTemperatureIncrement = 1;
        private double dUpperTemperatureIncrement = 5;
        private double dLowerTemperatureIncrement = 0.5;
        /// <summary>
        /// Non-null only for a slice with a temperature increment, where it holds the
        /// end-temperature slice; a segment with any such slice reports itself as MCA.
        /// </summary>
        private ProtocolSliceTemplate tempIncrementEndSlice = null;
        #endregion Member Variables

        #region Public Accessors
        /// <summary>
        /// Excluded from both binary serialization and XmlSerializer output, and not copied by the
        /// copy constructor, so a copy starts with null.
        /// </summary>
        [NonSerialized, XmlIgnore]
        public ProtocolLocation ProtocolLocation = null;

        public override string ToString() { return strName; }
        #endregion Public Accessors

        #region Constructors
        public ProtocolSliceTemplate()
        {
        }
        /// <summary>
        /// Copies every setting through the properties and clones TempIncrementEndSlice
        /// recursively, so changing the copy's end slice leaves the source unchanged.
        /// </summary>
        public ProtocolSliceTemplate(ProtocolSliceTemplate slice)
        {
            Name = slice.Name;
            CompensationID = slice.CompensationID;
            Temperature = slice.Temperature;
            WaitToReachTemp = slice.WaitToReachTemp;
            UpperTemp = slice.UpperTemp;
            LowerTemp = slice.LowerTemp;
            Duration = slice.Duration;
            UpperDuration = slice.UpperDuration;
            LowerDuration = slice.LowerDuration;
            RampRate = slice.RampRate;
            CaptureImage = slice.CaptureImage;
            ImageCaptureMode = slice.ImageCaptureMode;
            CaptureImageType = slice.CaptureImageType;

            TemperatureIncrement = slice.TemperatureIncrement;
            UpperTemperatureIncrement = slice.UpperTemperatureIncrement;
            LowerTemperatureIncrement = slice.LowerTemperatureIncrement;

            if (slice.TempIncrementEndSlice != null)
            {
                TempIncrementEndSlice = new ProtocolSliceTemplate(
                    slice.TempIncrementEndSlice);
            }
        }
        #endregion Constructors

        #region Public Properties
        public string Name
        {
            get { return strName; }
            set { strName = value; }
        }
        public string CompensationID
        {
            get { return strCompensationID; }
            set { strCompensationID = value; }
        }
        public double Temperature
        {
            get { return dTemperature; }
            set { dTemperature = value; }
        }
        public bool WaitToReachTemp
        {
            get { return bWaitToReachTemp; }
            set { bWaitToReachTemp = value; }
        }
        public double UpperTemp
        {
            get { return dUpperTemp; }
            set { dUpperTemp = value; }
        }
        public double LowerTemp
        {
            get { return dLowerTemp; }
            set { dLowerTemp = value; }
        }
        public int Duration
        {
            get { return (nDuration); }
            set { nDuration = value; }
        }
        public int UpperDuration
        {
            get { return (nUpperDuration); }
            set { nUpperDuration = value; }
        }
        public int LowerDuration
        {
            get { return (nLowerDuration); }
            set { nLowerDuration = value; }
        }
        public int RampRate
        {
            get { return (nRampRate); }
            set { nRampRate = value; }
        }
        public bool CaptureImage
        {
            get { return bCaptureImage; }
            set { bCaptureImage = value; }
        }
        public int PCRCycleIndex
        {
            get { return (nPCRCycleIndex); }
            set { nPCRCycleIndex = value;  }
        }
        public CaptureImageInterval CaptureImageType
        {
            get { return typeCaptureImage; }
            set { typeCaptureImage = value; }
        }

        public eCaptureMode ImageCaptureMode
        {
            get { return (eImageCaptureMode); }
            set { eImageCaptureMode = value; }
        }

        public double TemperatureIncrement
        {
            get { return (dTemperatureIncrement); }
            set { dTemperatureIncrement = value; }
        }
        public double UpperTemperatureIncrement
        {
            get { return (dUpperTemperatureIncrement); }
            set { dUpperTemperatureIncrement = value; }
        }
        public double LowerTemperatureIncrement
        {
            get { return (dLowerTemperatureIncrement); }
            set { dLowerTemperatureIncrement = value; }
        }
        public ProtocolSliceTemplate TempIncrementEndSlice
        {
            get { return (tempIncrementEndSlice); }
            set { tempIncrementEndSlice = value; }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Returns the slice's own nDuration; the TempIncrementEndSlice check leads to the same
        /// value in both cases, so the end slice adds nothing to the total.
        /// </summary>
        public int GetTotalDuration()
        {
            if (TempIncrementEndSlice == null)
            {
                return nDuration;
            }

            return nDuration;
        }
        #endregion Public Methods

        #region Parsing
        /// <summary>
        /// Enters the child named name and returns false at once if it is missing. Each missing
        /// core attribute, from Name through nRampRate, makes the result false while parsing goes
        /// on, and ParseSegment then drops the whole slice.
        /// </summary>
        public bool ParseSlice(CXMLParser XmlParser, string name)
        {
            bool bSuccess = true;
            if (!XmlParser.StepIntoChild(name))
            {
                return (false);
            }

            if (XmlParser.GetAttributeValue(XMLAtrrib.Name.ToString(), ref strName) == false)
            {
                bSuccess = false;
            }
            if (!XmlParser.GetAttributeValue(XMLAtrrib.CompensationID.ToString(), ref strCompensationID))
            {
                bSuccess = false;
            }
            if (XmlParser.GetAttributeValue(XMLAtrrib.dTemperature.ToString(), ref dTemperature) == false)
            {
                bSuccess = false;
            }
            if (XmlParser.GetAttributeValue(XMLAtrrib.bWaitToReachTargetTemperature.ToString(), ref bWaitToReachTemp) == false)
            {
                bSuccess = false;
            }
            if (XmlParser.GetAttributeValue(XMLAtrrib.dUpperTemperature.ToString(), ref dUpperTemp) == false)
            {
                bSuccess = false;
            }
            if (XmlParser.GetAttributeValue(XMLAtrrib.dLowerTemperature.ToString(), ref dLowerTemp) == false)
            {
                bSuccess = false;
            }
            if (XmlParser.GetAttributeValue(XMLAtrrib.nDuration.ToString(), ref nDuration) == false)
            {
                bSuccess = false;
            }
            if (XmlParser.GetAttributeValue(XMLAtrrib.nUpperDuration.ToString(), ref nUpperDuration) == false)
            {
                bSuccess = false;
            }
            if (XmlParser.GetAttributeValue(XMLAtrrib.nLowerDuration.ToString(), ref nLowerDuration) == false)
            {
                bSuccess = false;
            }
            if (XmlParser.GetAttributeValue(XMLAtrrib.nRampRate.ToString(), ref nRampRate) == false)
            {
                bSuccess = false;
            }
            // Reset before reading so a reused object does not keep an earlier value; the value
            // read here is replaced below by the result derived from ImageCaptureMode.
            bCaptureImage = false;
            XmlParser.GetAttributeValue(XMLAtrrib.bCaptureImage.ToString(), ref bCaptureImage);
            string attr = "";
            // Enum.Parse is case-insensitive here. An unknown name throws, the empty catch
            // swallows it, and the EndOfSlice default set on this line stays.
            typeCaptureImage = CaptureImageInterval.EndOfSlice;
            XmlParser.GetAttributeValue(XMLAtrrib.CaptureImageType.ToString(), ref attr);
            if (attr != "")
            {
                try
                {
                    typeCaptureImage = (CaptureImageInterval)Enum.Parse(typeof(CaptureImageInterval), attr, true);
                }
                catch { }     
            }
            
            #region Image Capture Mode
            // If able to read in the ImageCaptureMode, use it otherwise
            //  default to no image.
            //  This allows backwards compatibility with the older protocol files.

            String strVal = "";
            eImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;

            XmlParser.GetAttributeValue(XMLAtrrib.ImageCaptureMode.ToString(),
                ref strVal);
            if (strVal != "")
            {
                try
                {
                    eImageCaptureMode = (eCaptureMode)Enum.Parse(typeof(eCaptureMode),
                        strVal, true);
                }
                catch { }
            }

            // CaptureImage is derived from the mode alone: any mode other than CAPTURE_MODE_NONE
            // sets it true, so a file with bCaptureImage true but no ImageCaptureMode ends up
            // false.
            if (eImageCaptureMode != eCaptureMode.CAPTURE_MODE_NONE)
            {
                bCaptureImage = true;
            }
            else
            {
                bCaptureImage = false;
            }
            #endregion Image Capture Mode

            // The TemperatureIncrement child is optional. When it is absent, the increment fields
            // and the end slice keep their current values and no failure is recorded.
            if (XmlParser.StepIntoChild(XMLAtrrib.TemperatureIncrement.ToString()))
            {
                if (XmlParser.GetAttributeValue(XMLAtrrib.dTemperatureIncrement.ToString(), ref dTemperatureIncrement) == false)
                {
                    bSuccess = false;
                }
                if (XmlParser.GetAttributeValue(XMLAtrrib.dUpperTemperatureIncrement.ToString(), ref dUpperTemperatureIncrement) == false)
                {
                    bSuccess = false;
                }
                if (XmlParser.GetAttributeValue(XMLAtrrib.dLowerTemperatureIncrement.ToString(), ref dLowerTemperatureIncrement) == false)
                {
                    bSuccess = false;
                }
                // The end point is parsed as a full slice from the EndTemperature child of
                // TemperatureIncrement, so it needs the same required attributes; the recursive
                // call steps into and out of EndTemperature itself.
                ProtocolSliceTemplate slice = new ProtocolSliceTemplate();
                if (slice.ParseSlice(XmlParser, XMLAtrrib.EndTemperature.ToString()))
                {
                    tempIncrementEndSlice = slice;
                }
                else
                {
                    // A failed end slice is not stored, and the whole slice is marked failed.
                    bSuccess = false;
                }
                // Leaves TemperatureIncrement; the StepOut below then leaves this slice's element,
                // matching the two StepIntoChild calls in reverse order.
                XmlParser.StepOut();
            }
            XmlParser.StepOut();
            return (bSuccess);
        }
        #endregion Parsing
    }
}
