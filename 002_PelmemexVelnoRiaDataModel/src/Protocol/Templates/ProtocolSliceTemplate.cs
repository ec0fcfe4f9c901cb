/*
 * Holds the settings of one protocol slice: target temperature and its allowed range, hold
 * duration and its range, ramp rate, image capture choices, and an optional temperature ramp
 * described by an increment and a nested end slice. ParseSlice fills these fields from the current
 * CXMLParser position and restores the position when it finishes. The copy constructor clones a
 * template, including its end slice. GetTemperatureRampStepCount turns the start and end
 * temperatures of a ramp into a count of steps. Instances are also binary-serializable, with
 * runtime-only state left out.
 */
using System;
using Pelmemex.VelnoRia.Common;
using System.Windows.Forms;
using Pelmemex.VelnoRia;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Xml;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
        /// <summary>
        /// Binary serialization stores every field except the NonSerialized ones, so renaming or
        /// retyping a field changes the stored format.
        /// </summary>
        [Serializable()]
    public class ProtocolSliceTemplate
    {
        /// <summary>
        /// ParseSlice calls ToString on these members to get its XML attribute and element names.
        /// Renaming a member changes which names are read from the file.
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
        /// EveryStep has the same underlying value as EndOfSlice (0), so a stored EveryStep cannot
        /// be told apart from EndOfSlice.
        /// </summary>
        public enum CaptureImageInterval
        {
            EndOfSlice,
            EndOfSegment,
            EveryStep = EndOfSlice,
        }

        public override string ToString()
        {
            return strName;
        }

        /// <summary>
        /// Each public property below reads and writes one of these backing fields directly.
        /// ParseSlice writes the fields through ref, so XML values bypass the property setters.
        /// </summary>
        string strName;
        string strCompensationID;

        double dTemperature = 50;
       
        double dUpperTemp = 100;
        double dLowerTemp = 20;

         /// <summary>
         /// Both slice-duration overrides start at -1, are not read by ParseSlice and are dropped
         /// by binary serialization. Only the setters and the copy constructor give them a value.
         /// </summary>
         [NonSerialized]
         [XmlIgnore()] 
         int nFirstSliceDuration= -1;

         [NonSerialized]
         [XmlIgnore()]
         int nLastSliceDuration = -1;
        
        int nDuration = 50;
       
        int nUpperDuration = 1000;    
        int nLowerDuration = 1;
        int nRampRate = 10;

        /// <summary>
        /// Stays -1 until a caller sets it. ParseSlice does not read it from XML.
        /// </summary>
        int nPCRCycleIndex = -1;

        bool bWaitToReachTemp;

        bool bCaptureImage;

        /// <summary>
        /// The copy constructor does not copy this field either, so a cloned template starts with
        /// it null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()] // This is for runtime determination only
        [NonSerialized]
        public ProtocolLocation ProtocolLocation;

        CaptureImageInterval typeCaptureImage;

        /// <summary>
        /// Starts as CAPTURE_MODE_NONE. ParseSlice sets it back to that value before each read, and
        /// a file without a valid mode therefore leaves capture off.
        /// </summary>
        eCaptureMode eImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;
        //Temperature Increment Parameters 
        [System.Runtime.Serialization.OptionalField]
        double dTemperatureIncrement=1;
        [System.Runtime.Serialization.OptionalField]
        double dUpperTemperatureIncrement=5;
        [System.Runtime.Serialization.OptionalField]
        double dLowerTemperatureIncrement=0.5;

        /// <summary>
        /// OptionalField lets older binary data that lack these fields still deserialize.
        /// Deserialization runs no constructor or initializer, so such fields then hold 0, null or
        /// null rather than the values written here. A null end slice means the slice has no
        /// temperature ramp.
        /// </summary>
        [OptionalField]
        ProtocolSliceTemplate tempIncrementEndSlice = null;

        [OptionalField]
        string protocolRampRateType=string.Empty;

         #region Constructor
         /// <summary>
         /// Initializes an instance of the <see cref="ProtocolSliceTemplate"/> class.
         /// </summary>
        public ProtocolSliceTemplate()
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="ProtocolSliceTemplate"/> class.
        /// </summary>
        /// <param name="slice">ProtocolSliceTemplate.</param>
           public ProtocolSliceTemplate(ProtocolSliceTemplate slice)
           {
               // Assigns through the public properties one by one. A field added to the class must
               // also be added here or clones will silently drop it.
               Name = slice.Name;
               CompensationID = slice.CompensationID;
               Temperature = slice.Temperature;
               WaitToReachTemp = slice.WaitToReachTemp;
               UpperTemp = slice.UpperTemp;
               LowerTemp = slice.LowerTemp;
               Duration = slice.Duration;
               LastSliceDuration = slice.LastSliceDuration;
               FirstSliceDuration = slice.FirstSliceDuration;
               UpperDuration = slice.UpperDuration;
               LowerDuration = slice.LowerDuration;
               RampRate = slice.RampRate;
               ProtocolRampRateType = slice.ProtocolRampRateType;
               PCRCycleIndex = slice.PCRCycleIndex;
               CaptureImage = slice.CaptureImage;
               ImageCaptureMode = slice.ImageCaptureMode;
               CaptureImageType = slice.CaptureImageType;
               TemperatureIncrement = slice.TemperatureIncrement;
               UpperTemperatureIncrement = slice.UpperTemperatureIncrement;
               LowerTemperatureIncrement = slice.LowerTemperatureIncrement;
               // Recursing builds a new end slice rather than sharing the source's instance, so
               // editing the clone's ramp end leaves the original untouched.
               if (slice.TempIncrementEndSlice != null)
                   TempIncrementEndSlice = new ProtocolSliceTemplate(slice.TempIncrementEndSlice);
           }
         #endregion

         #region Property
         /// <summary>
         /// Gets or sets the name.
         /// </summary>
         /// <value>The name of the slice.</value>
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

        public int FirstSliceDuration
        {
            get { return nFirstSliceDuration; }
            set { nFirstSliceDuration = value; }
        }

        public int LastSliceDuration
        {
            get { return nLastSliceDuration; }
            set { nLastSliceDuration = value; }
        }

        public int Duration
        {
            get { return nDuration; }
            set { nDuration = value; }
        }

        public int UpperDuration
        {
            get { return nUpperDuration; }
            set { nUpperDuration = value; }
        }

        public int LowerDuration
        {
            get { return nLowerDuration; }
            set { nLowerDuration = value; }
        }

        public int RampRate
        {
            get { return nRampRate; }
            set { nRampRate = value; }
        }

        public bool CaptureImage
        {
            get { return bCaptureImage; }
            set { bCaptureImage = value; }
        }

        public int PCRCycleIndex
        {
            get { return nPCRCycleIndex; }
            set { nPCRCycleIndex = value; }
        }

        public CaptureImageInterval CaptureImageType
        {
            get { return typeCaptureImage; }
            set { typeCaptureImage = value; }
        }

        public eCaptureMode ImageCaptureMode
        {
            get { return eImageCaptureMode; }
            set { eImageCaptureMode = value; }
        }
        //Temperature Increment Parameters

        public double TemperatureIncrement
        {
            get { return dTemperatureIncrement; }
            set { dTemperatureIncrement = value; }
        }

        public double UpperTemperatureIncrement
        {
            get { return dUpperTemperatureIncrement; }
            set { dUpperTemperatureIncrement = value; }
        }

        public double LowerTemperatureIncrement
        {
            get { return dLowerTemperatureIncrement; }
            set { dLowerTemperatureIncrement = value; }
        }
        
        public ProtocolSliceTemplate TempIncrementEndSlice
        {
            get { return tempIncrementEndSlice; }
            set { tempIncrementEndSlice = value; }
        }

        public string ProtocolRampRateType
        {
            get { return protocolRampRateType; }
            set { protocolRampRateType = value; }
        }
        #endregion

        #region Other Interface

        public int GetTotalDuration()
        {
            if(this.TempIncrementEndSlice==null) return nDuration;
            return (nDuration);
        }
        /// <summary>
        /// Returns 0 when there is no end slice. Otherwise it divides the temperature span by the
        /// increment, rounds to the nearest whole number with Math.Round's default to-even rule,
        /// and adds one so both ends count. For example, 60 to 70 with increment 1 gives 10, and
        /// the result is 11. A span of 2.5 at increment 1 rounds to 2 and gives 3.
        /// </summary>
        public int GetTemperatureRampStepCount()
        {
            if (this.TempIncrementEndSlice == null) return 0;
            double dTempDiff = this.TempIncrementEndSlice.Temperature - this.Temperature;
            int stepCount = (int)Math.Round(dTempDiff / this.TemperatureIncrement, 0);
            return stepCount + 1;
        }

        /// <summary>
        /// Expects the parser to sit on the parent of the element called name. The method returns
        /// false at once only when that element is missing. Otherwise it always steps back out, so
        /// the caller's position is restored even when some attributes fail.
        /// </summary>
        public bool ParseSlice(CXMLParser XmlParser, string name)
        {
            // Name, all temperatures, wait flag, durations and ramp rate are required: a failed
            // read clears this flag but parsing continues. CompensationID, capture flag, capture
            // type and capture mode are optional.
            bool bRetVal = true;

            // Step into slice
            if (!XmlParser.StepIntoChild(name))
                return false;

            // Read information from XML file
            if (!XmlParser.GetAttributeValue(XMLAtrrib.Name.ToString(), ref strName))
                bRetVal = false;

            // Compensation
            XmlParser.GetAttributeValue(XMLAtrrib.CompensationID.ToString(), ref strCompensationID);

            // Temperature
            if (!XmlParser.GetAttributeValue(XMLAtrrib.dTemperature.ToString(), ref dTemperature))
                bRetVal = false;
            // bWaitToReachTemp;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.bWaitToReachTargetTemperature.ToString(), ref bWaitToReachTemp))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.dUpperTemperature.ToString(), ref dUpperTemp))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.dLowerTemperature.ToString(), ref dLowerTemp))
                bRetVal = false;

            // Duration
            if (!XmlParser.GetAttributeValue(XMLAtrrib.nDuration.ToString(), ref nDuration))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.nUpperDuration.ToString(), ref nUpperDuration))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.nLowerDuration.ToString(), ref nLowerDuration))
                bRetVal = false;

            // Ramp rate
            if (!XmlParser.GetAttributeValue(XMLAtrrib.nRampRate.ToString(), ref nRampRate))
                bRetVal = false;

            // This read is later overwritten by the mode check below. In effect CaptureImage
            // follows ImageCaptureMode, not the bCaptureImage attribute.
            bCaptureImage = false;
            XmlParser.GetAttributeValue(XMLAtrrib.bCaptureImage.ToString(), ref bCaptureImage);

            string strVal = "";
            // The default is set before reading. A missing, empty or unrecognised CaptureImageType
            // leaves EndOfSlice.
            typeCaptureImage = CaptureImageInterval.EndOfSlice;
            XmlParser.GetAttributeValue(XMLAtrrib.CaptureImageType.ToString(), ref strVal);
            if (strVal != "")
            {
                try
                {
                    // Enum.Parse here is case-sensitive and also accepts numeric strings. A failed
                    // parse is swallowed, and the default set above stays.
                    typeCaptureImage = (CaptureImageInterval)Enum.Parse(typeof(CaptureImageInterval), strVal);
                }
                catch
                {
                }
            }

            string strCaptureMode = "";
            eImageCaptureMode = eCaptureMode.CAPTURE_MODE_NONE;
            XmlParser.GetAttributeValue(XMLAtrrib.ImageCaptureMode.ToString(), ref strCaptureMode);
            if (strCaptureMode != "")
            {
                try
                {
                    eImageCaptureMode = (eCaptureMode)Enum.Parse(typeof(eCaptureMode), strCaptureMode);
                }
                catch
                {
                }
            }

            // Any mode other than CAPTURE_MODE_NONE turns capture on, and NONE turns it off,
            // whatever the bCaptureImage attribute said.
            if (eImageCaptureMode != eCaptureMode.CAPTURE_MODE_NONE)
                bCaptureImage = true;
            else
                bCaptureImage = false;

            // The TemperatureIncrement child is optional. When it is absent the increment fields
            // and any existing end slice keep their current values, and the result is unaffected.
            if (XmlParser.StepIntoChild(XMLAtrrib.TemperatureIncrement.ToString()))
            {

                if (!XmlParser.GetAttributeValue(XMLAtrrib.dTemperatureIncrement.ToString(), ref dTemperatureIncrement))
                    bRetVal = false;

                if (!XmlParser.GetAttributeValue(XMLAtrrib.dUpperTemperatureIncrement.ToString(), ref dUpperTemperatureIncrement))
                    bRetVal = false;
                if (!XmlParser.GetAttributeValue(XMLAtrrib.dLowerTemperatureIncrement.ToString(), ref dLowerTemperatureIncrement))
                    bRetVal = false;

                // The nested parse steps into EndTemperature under TemperatureIncrement and steps
                // back out by itself. Its template replaces the end slice only when it reports
                // success, and a failure clears the result flag.
                ProtocolSliceTemplate tempEndSlice = new ProtocolSliceTemplate();
                if (tempEndSlice.ParseSlice(XmlParser, XMLAtrrib.EndTemperature.ToString()))
                {
                    tempIncrementEndSlice = tempEndSlice;
                }
                else
                    bRetVal = false;
                // Leaves TemperatureIncrement before the final StepOut leaves the slice. The two
                // StepOut calls must mirror the two StepIntoChild calls in reverse order.
                XmlParser.StepOut();
            }

            // Step out of slice
            XmlParser.StepOut();

            return bRetVal;
        }

        #endregion
    }
}
