using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    /// <summary>
    /// A protocol model to be loaded at run time. Converted from ProtocolModelTemplate for use with
    /// a real chip and a real instrument.
    /// </summary>
    /// 
    [Serializable]
    public class ProtocolModelTemplate
    {
        /// <summary>
        /// Types of protocols
        /// </summary>
        public enum ProtocolTypeEnum
        {
            PCR,
            MeltingCurve
        }

        // Member variables
        // 1.0 members
        private string strName; 
        private ProtocolTypeEnum protocolType;
        private string strDescription;
        private bool bConstrainedModel; 
        private bool bNeedCompensation; 
        private List<ProtocolSegmentTemplate> arSegments = new List<ProtocolSegmentTemplate>();
        private ProtocolModelRampRate[] arRampRates;
        private string strFilePath = "";

        private bool techSupportOnly;

        // 3.0 members
        private List<string> tags = new List<string>();
        private List<string> subTags = new List<string>();
        private bool holdTemperature;
        private double holdingTemperature;


        // Exposed members
        public string FilePath
        {
            get { return strFilePath; }
            set { strFilePath = value; }
        }

        public override string ToString()
        {
            return strName;
        }

        #region File Section members
        // Name of the protocol model
        public string Name { get { return strName; } set { strName = value; } }
        public ProtocolTypeEnum ProtocolType
        {
            get { return protocolType; }
            set { protocolType = value; }
        }
        public string Description { get { return strDescription; } set { strDescription = value; } }
        public bool ConstrainedModel { get { return bConstrainedModel; } set { bConstrainedModel = value; } }
        public bool ModelNeedsCompensation { get { return bNeedCompensation; } set { bNeedCompensation =value; } }
        [XmlArrayItem(typeof(ProtocolSegmentTemplate))]
        public List<ProtocolSegmentTemplate> Segments { get { return arSegments; } }
        // Ramp rates
        [XmlArrayItem(typeof(ProtocolModelRampRate))]
        public ProtocolModelRampRate[] RampRates{get{return arRampRates;} set { arRampRates = value; }}
        public bool TechSupportOnly { get { return techSupportOnly; } set { techSupportOnly = value; } }
        public List<string> Tags { get { return tags; } set { tags = value; } }
        public List<string> SubTags { get { return subTags; } set { subTags = value; } }
        public bool HoldTemperature { get { return holdTemperature; } set { holdTemperature = value; } }
        public double HoldingTemperature { get { return holdingTemperature; } set { holdingTemperature = value; } }
        // End 3.0 members

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ProtocolModelTemplate()
        {
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="source">source model</param>
        public ProtocolModelTemplate(ProtocolModelTemplate source)
        {
            // Description, TechSupportOnly, Tags, SubTags, the hold-temperature settings and
            // FilePath are not copied. A copy starts with them at their defaults.
            this.Name = source.Name;
            this.ModelNeedsCompensation = source.ModelNeedsCompensation;
            this.ConstrainedModel = source.ConstrainedModel;
            this.ProtocolType  = source.ProtocolType;

            if (source.RampRates != null)
            {
                // Ramp rates are copied element by element, so changing the copy does not change
                // the source's rates.
                this.arRampRates = new ProtocolModelRampRate[source.RampRates.Length];
                for (int i = 0; i<source.RampRates.Length; i++)
                {
                    this.arRampRates[i] = new ProtocolModelRampRate();
                    this.arRampRates[i].Name = source.arRampRates[i].Name;
                    this.arRampRates[i].Rate = source.arRampRates[i].Rate;
                    this.arRampRates[i].Slope = source.arRampRates[i].Slope;
                }
            }
            

            if (source.Segments != null)
            {
                for (int i = 0; i < source.Segments.Count;i++)
                {
                    ProtocolSegmentTemplate segment = source.Segments[i];
                    // Each segment is cloned through its copy constructor rather than shared with
                    // the source.
                    this.Segments.Add(new ProtocolSegmentTemplate(segment));
                }
            }
        }

        /// <summary>
        /// Check if the protocol has any smart time capture
        /// </summary>
        /// <returns>true if found</returns>
        public bool IsSmartTimeModel()
        {
            if (arSegments == null)
                return false;
            for(int i=0; i<arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];
                for(int j=0; j<segment.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                    if(slice.ImageCaptureMode == eCaptureMode.SMART_TIME)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if the protocol is a qpcr instrument support assay 
        /// </summary>
        /// <returns>true if found image capture slice within repeated segment</returns>
        public bool IsForRealTimeQPCR()
        {
            if (arSegments == null)
                return false;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];
                // A capture only counts as real-time qPCR when it sits inside a PCR-cycle segment
                // that repeats more than once and captures every step.
                if (segment.PCRCycle && segment.Repeat > 1) 
                {
                    for (int j = 0; j < segment.Slices.Count; j++)
                    {
                        ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                        if ((slice.ImageCaptureMode == eCaptureMode.SMART_TIME ||
                             slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME) &&
                            slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EveryStep)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //check if any slice has image capture
        public bool ContainImageCapture()
        {
            if (arSegments == null)
                return false;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];

                for (int j = 0; j < segment.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                    if ( slice.ImageCaptureMode == eCaptureMode.SMART_TIME ||
                         slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool ContainsMultipleImageCaptures()
        {
            if (arSegments == null)
                return false;

            int nCaptures = 0;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];

                for (int j = 0; j < segment.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                    if(slice.CaptureImage)
                    {
                        if(slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
                            nCaptures++;
                        else
                            nCaptures += segment.Repeat;
                    }
                    // A temperature-increment slice returns true even when it has no capture set.
                    if (slice.TempIncrementEndSlice != null)
                    {
                        // Multiple captures optional, already expecting multiple
                        return true;
                    }
                    // Checked after each slice, so the method returns as soon as a second capture
                    // is counted.
                    if (nCaptures > 1)
                    {
                        // Multiple captures manditory
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when a segment of the "Thermal Mix" step (by segment or group name) has a slice
        /// that captures an image.
        /// </summary>
        public bool ContainImageCaptureInThermalMix()
        {
            foreach (ProtocolSegmentTemplate segment in arSegments)
            {
                if (string.Compare(segment.Name, "Thermal Mix", true) != 0 &&
                    string.Compare(segment.SegmentGroupName, "Thermal Mix", true) != 0)
                    continue;
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    if (slice.CaptureImage)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any one segment has more than one slice that captures an image.
        /// </summary>
        public bool ContainMultipleImageCaptureInOneSegment()
        {
            foreach (ProtocolSegmentTemplate segment in arSegments)
            {
                int nCaptures = 0;
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    if (slice.CaptureImage)
                        nCaptures++;
                }
                if (nCaptures > 1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Image sets a run of this protocol captures: one per end-of-segment capture, one per
        /// repeat for the other captures.
        /// </summary>
        public int GetNumberOfImageSets()
        {
            int nImageSets = 0;
            foreach (ProtocolSegmentTemplate segment in arSegments)
            {
                foreach (ProtocolSliceTemplate slice in segment.Slices)
                {
                    if (!slice.CaptureImage)
                        continue;
                    if (slice.CaptureImageType == ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment)
                        nImageSets++;
                    else
                        nImageSets += segment.Repeat;
                }
            }
            return nImageSets;
        }

        /// <summary>
        /// If any slice with temperature increment end slice set. The
        /// assumption is only one slice within the protocol
        /// </summary>
        /// <returns>the progress flag</returns>
        public bool IsMeltingProtocol()
        {
            if (arSegments == null)
                return false;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];
                for (int j = 0; j < segment.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                    if (slice.TempIncrementEndSlice != null)
                        return true;
                }
            }
            return false;
        }

        public bool GetMeltingTemperatureRange(ref double dMax, ref double dMin, ref double dInc)
        {
            // All three outputs are reset first, so on a false return they hold 0 and not the
            // caller's earlier values.
            dMin = 0; // not found
            dInc = 0; // not found
            dMax = 0;

            if (arSegments == null)
                return false;

            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];
                for (int j = 0; j < segment.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                    // Only the first slice with an increment end slice is used. Its own
                    // temperature is the minimum and the end slice's temperature is the maximum.
                    if (slice.TempIncrementEndSlice != null)
                    {
                        dMin = slice.Temperature;
                        dInc = slice.TemperatureIncrement;
                        dMax = slice.TempIncrementEndSlice.Temperature;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// the api should be call and applied only to non constrained models
        /// It determines the PCR cycle flag for all the protocol segments.
        /// If one of the internal slices is eCaptureMode.SMART_TIME
        /// or eCaptureMode.EXPERT_TIME then this is a PCR cycle.
        /// The thinking behind that is that high speed image acquisition
        /// can be only performed if PCR imaging mode is enabled. In the
        /// future this might be changed, however this is the current 
        /// implementation at the time of writing this section of code.
        /// </summary>
        public void UpdateNonConstrainProtocolPCRCycle()
        {
            // Constrained models keep the PCRCycle flags they were given. For other models, each
            // segment's flag is recomputed from its slices' capture modes and overwrites any flag
            // that was set before.
            if (bConstrainedModel || arSegments == null)
                return;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];
                bool bPCRCycle = false;
                for (int j = 0; j < segment.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                    if (slice.ImageCaptureMode == eCaptureMode.SMART_TIME
                        || slice.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                    {
                        bPCRCycle = true;
                    }
                }
                segment.PCRCycle = bPCRCycle;
            }
        }
        public ProtocolModelTemplate GetExpertTimeModel(double captureTime)
        {
            if (!IsSmartTimeModel())
            {
                return this;
            }
            // The conversion works on a deep copy, so this model keeps its smart-time slices. When
            // there are no smart-time slices, the same instance is returned and no copy is made.
            ProtocolModelTemplate expertModel = new ProtocolModelTemplate(this);

            for (int i = 0; i < arSegments.Count; i++)
            {
                // Indexes the copy by the source count. This relies on the copy constructor
                // keeping one segment for each source segment, in the same order.
                ProtocolSegmentTemplate segment = expertModel.Segments[i];
                for (int j = 0; j < segment.Slices.Count; j++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[j];
                    if (eCaptureMode.SMART_TIME == slice.ImageCaptureMode)
                    {
                        // Takes the capture time out of the hold time and rounds to nearest: 30 s
                        // less 4.6 gives (int)25.9 = 25. The result is kept at 1 s or more.
                        slice.Duration = (int)(slice.Duration - captureTime + 0.5);
                        if (slice.Duration < 1)
                        {
                            slice.Duration = 1;
                        }
                        slice.ImageCaptureMode = eCaptureMode.EXPERT_TIME;
                    }
                }
            }
            return expertModel;
        } 

        public double GetEstimatedProtocolTime()
        {
            double time = 0;
            ProtocolSliceTemplate previousSlice = null;

            // arSegments is not checked for null here, unlike the query methods above.
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];
                for (int j = 0; j < segment.Repeat; j++)
                {
                    for (int k = 0; k < segment.Slices.Count; k++)
                    {
                        ProtocolSliceTemplate sliceTemplate = (ProtocolSliceTemplate)segment.Slices[k];
                        time += sliceTemplate.Duration;
                        if (sliceTemplate.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                        {
                            // Each expert-time capture adds a fixed 10 s. Smart-time captures add
                            // nothing here.
                            time += 10;
                        }
                        // The first slice of the whole run has no ramp cost. previousSlice carries
                        // over across repeats and segments, so the ramp from the last slice back
                        // to the first is charged on every repeat.
                        if (previousSlice != null)
                        { 
                            double tempDiff = sliceTemplate.Temperature - previousSlice.Temperature;

                            if (tempDiff > 0)
                            {
                                // Heating is estimated at 2.5 degrees per second. Going from 60 to
                                // 95 adds 35 / 2.5 = 14 s.
                                time += tempDiff / 2.5;
                            }
                            else
                            {
                                // Cooling is estimated at 1.5 degrees per second. tempDiff is zero
                                // or negative here, so subtracting it adds time: going from 95 to
                                // 60 adds 35 / 1.5, about 23.3 s.
                                time -= tempDiff / 1.5;
                            }
                        }
                        previousSlice = sliceTemplate;
                    }
                }
            }
            return time;
        }

        public double GetEstimatedProtocolTime(int startSegmentIndex, int startRepeatIndex, int startSliceIndex)
        {
            double time = 0;
            ProtocolSliceTemplate previousSlice = null;

            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];
                for (int j = 0; j < segment.Repeat; j++)
                {
                    for (int k = 0; k < segment.Slices.Count; k++)
                    {
                        // Counts from the start position on: later segments count whole, and in
                        // the start segment later repeats count whole.
                        if( (i > startSegmentIndex) || (i == startSegmentIndex && (j > startRepeatIndex || (j == startRepeatIndex && k >= startSliceIndex))))
                        {
                            ProtocolSliceTemplate sliceTemplate = (ProtocolSliceTemplate)segment.Slices[k];
                            time += sliceTemplate.Duration;
                            if (sliceTemplate.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                            {
                                time += 10;
                            }
                            if (previousSlice != null)
                            {
                                double tempDiff = sliceTemplate.Temperature - previousSlice.Temperature;

                                if (tempDiff > 0)
                                {
                                    time += tempDiff / 2.5;
                                }
                                else
                                {
                                    time -= tempDiff / 1.5;
                                }
                            }
                            previousSlice = sliceTemplate;
                        }
                    }
                }
            }
            return time;
        }

        public double GetEstimatedProtocolRemainingTime(int startingPCRIndex, TimeSpan timeOneCycle)
        {
            double time = 0;
            ProtocolSliceTemplate previousSlice = null;
            bool bFoundPCR = false;
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];
                // Once the first PCR segment has been passed, every later segment is timed in
                // full, including its repeats and ramps.
                if (bFoundPCR)
                {
                    for (int j = 0; j < segment.Repeat; j++)
                    {
                        for (int k = 0; k < segment.Slices.Count; k++)
                        {
                            ProtocolSliceTemplate sliceTemplate = (ProtocolSliceTemplate)segment.Slices[k];
                            time += sliceTemplate.Duration;
                            if (sliceTemplate.ImageCaptureMode == eCaptureMode.EXPERT_TIME)
                            {
                                time += 10;
                            }
                            if (previousSlice != null)
                            {
                                double tempDiff = sliceTemplate.Temperature - previousSlice.Temperature;

                                if (tempDiff > 0)
                                {
                                    time += tempDiff / 2.5;
                                }
                                else
                                {
                                    time -= tempDiff / 1.5;
                                }
                            }
                            previousSlice = sliceTemplate;
                        }
                    }
                }
                else
                {
                    if (segment.PCRCycle)
                    {
                        // Skips the PCR cycles already run: with Repeat 40, startingPCRIndex 10
                        // and a 30 s cycle this adds 30 * 30 = 900 s. Only the first PCRCycle
                        // segment is counted this way, and every segment before it adds nothing.
                        time += (segment.Repeat - startingPCRIndex) * timeOneCycle.TotalSeconds;
                        bFoundPCR = true;
                        // Seeds the ramp estimate for the next segment from the last slice of the
                        // PCR segment. This throws if that segment has no slices.
                        previousSlice = (ProtocolSliceTemplate)segment.Slices[segment.Slices.Count-1];
                    }
                }
            }
            return time;
        }
        #region RampRate
        /// <summary>
        /// Exposing this function so other classes can update ramp rates directly from protocol model
        /// NOTE: replacement for CRampRates::CalculateRampRate( eRampRate ramp, float *changeRate) in legacy
        /// Even though for legacy implementation this routine returns a value from an enumerated set of values
        /// the returned value can be any value. The fact that for lagacy implementation it returned one of a 
        /// (6,9,12,14,16) value points out to the fact that it is expected to work with this specific list (enumeration). The model
        /// is more generic and should work with any incrementa set of ramp rates, which in itself is determined by the model
        /// drafter.
        /// </summary>
        /// <param name="slice">slice template</param>
        /// <param name="rampRate">ramp rate</param>
        /// <returns>true if successful, false otherwise</returns>
        public bool CalculateRampRate(ProtocolSliceTemplate slice, ref float rampRate)
        {
            if (slice == null)
            {
                return false;
            }

            double time = 0;
            if (GetRampTimeApproximation(slice.RampRate, ref time))
            {
                // The interpolated value is narrowed to float on the way out.
                rampRate = (float)time;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get time approximation for a given ramp rate
        /// </summary>
        /// <param name="RampRate"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public bool GetRampTimeApproximation(int RampRate, ref double time)
        {
            if (arRampRates == null)
            {
                return false;
            }
            if (arRampRates.Length < 1)
            {
                return false;
            }

            // Needs at least one ramp-rate entry; with none, the method returns false and time is
            // left unchanged.
            double[] dSrc = new double[arRampRates.Length];
            double[] nDst = new double[arRampRates.Length];

            for (int i = 0; i < arRampRates.Length; i++)
            {
                dSrc[i] = arRampRates[i].Rate;
                nDst[i] = arRampRates[i].Slope;
            }

            // Interpolates linearly over the (Rate, Slope) pairs, in the order the table holds
            // them, at the requested rate.
            return Utilities.GetApproximationAtX(dSrc, nDst, arRampRates.Length,
                                Pelmemex.VelnoRia.Common.eApproximationMethod.Linear,
                                Pelmemex.VelnoRia.Common.eApproximationMethod.Linear,
                                RampRate,
                                ref time);
        }
        /// <summary>
        /// This is the API used by caller app to get a valid copy of the ramp rates
        /// This API is necessary because models (ProtocolModelTemplate objects) hold a reference to ramp rates
        /// and it would be more natural for caller app to use a protocol model (.xdx) as hosting model and
        /// ramp rates as hosted objects (almost like a containership ) however XmlSerializer mechanism is kind
        /// of one directional.
        /// </summary>
        /// <param name="arCopyRates">ramp rates</param>
        public void CopyRampRates(ProtocolModelRampRate[] arCopyRates)
        {
            // Throws if arCopyRates is null; the templates reader copies no rates when the file
            // has no DefaultRampRates element.
            arRampRates = new ProtocolModelRampRate[arCopyRates.Length];

            for (int i = 0; i < arCopyRates.Length; i++)
            {
                // A null entry throws here; the templates reader leaves out the ones that are
                // missing from the file.
                arRampRates[i] = new ProtocolModelRampRate();
                arRampRates[i].Name = arCopyRates[i].Name;
                arRampRates[i].Rate = arCopyRates[i].Rate;
                arRampRates[i].Slope = arCopyRates[i].Slope;
            }

        }
        #endregion


        public bool DeleteSegment(ProtocolSegmentTemplate segment)
        {
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate temp = arSegments[i];
                // Matches by reference, so an equal but separate segment object is not removed.
                if (temp == segment)
                {
                    arSegments.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// This is the preliminary logic for saving the protocol template model 
        /// to file. It is the logical opposite of ReadFromFile() function with
        /// steping continued from where last child node is found. 
        /// XmlSerializer implementation is replacing the custom made read/write 
        /// functions. The functions are defined as static in order to make the
        /// function callable from caller application without previously obtaining 
        /// CProtocolModelTemplate pointer
        /// </summary>
        /// <param name="strXMLFile">xml file</param>
        /// <returns>true if successful, false otherwise</returns>
        public bool SaveToFile(string strXMLFile)
        {
            try
            {
                // The PCR-cycle flags are refreshed before serialising, so the saved file reflects
                // the current capture modes.
                UpdateNonConstrainProtocolPCRCycle();
                // Open the file with TextWriter and cache it
                strFilePath = strXMLFile;
                // StreamWriter creates the file or overwrites it.
                TextWriter writer = new StreamWriter(strXMLFile);
                // Create the serializer
                XmlSerializer serializer = new XmlSerializer(typeof(ProtocolModelTemplate));

                serializer.Serialize(writer, this);

                writer.Close();
            }
            catch (Exception e)
            {
                // Only the message is kept; the original exception type and stack are lost. The
                // writer is not closed on this path.
                throw new Exception(e.Message);
            }
            return true;
        }

        public enum XMLAtrrib
        {
            ModelName           = 0,
            NumberOfSegments    = 1,
            bConstrainedModel   = 2,
            bNeedCompensation   = 3,
            Segment             = 4,
            Description         = 5,
            ProtocolType        = 6
        }
        /// <summary>
        /// This is the preliminary logic for loading the protocol template model 
        /// from file. This function has to be call in context of only the current instance of 
        /// this class. It needs a string segment from the main .xdx file in
        /// which to navigate, and a file name which leads to a new xml file 
        /// which governs the current instance.This function has no new assumptions 
        /// regarding xml stream navigation. 
        /// UPDATE XmlSerializer is taking over the process of reading/writing. to / from xml files.
        /// </summary>
        /// <param name="strXMLFile">xml source file</param>
        /// <returns>model</returns>
        public static ProtocolModelTemplate ReadFromFile(string strXMLFile)
        {
            ProtocolModelTemplate model=null;
            try
            {
                // Open the file
                FileStream fileStream = new FileStream(strXMLFile,
                    FileMode.Open, FileAccess.Read);

                // Create the serializer
                XmlSerializer serializer = new XmlSerializer(typeof(ProtocolModelTemplate));

                // Deserialize
                model = (ProtocolModelTemplate)serializer.Deserialize(fileStream);
                model.FilePath = strXMLFile;

                fileStream.Close();
            }
            catch (Exception)
            {
                // Any failure to open or deserialise gives null rather than an exception, so
                // callers must check for null.
                model = null;
            }
            return model;
        }

        public enum AddSegmentType
        {
            Before, 
            After,
            First,
            Append,
            NewName
        }
        public bool AddSegment(
            ProtocolSegmentTemplate anchorSeg, 
            ProtocolModelTemplate.AddSegmentType add,
            ProtocolSegmentTemplate seg)
        {
            bool bOk = false;
            // A null anchor always appends, whatever add is set to. First is never handled on its
            // own: with an anchor it inserts after the anchor.
            if (anchorSeg == null)
            {
                // Add at the end
                this.arSegments.Add(seg);
                bOk = true;
            }
            else
            {
                // Find where to insert the segment
                for (int i = 0; i < this.arSegments.Count; i++)
                {
                    ProtocolSegmentTemplate tempSegment = this.arSegments[i];
                    if (tempSegment == anchorSeg)
                    {
                        if (add == AddSegmentType.Before)
                        {
                            this.arSegments.Insert(i, seg);
                        }
                        else
                        {
                            this.arSegments.Insert(i + 1, seg);
                        }
                        bOk = true;
                        break;
                    }
                }
            }
            // Returns false and leaves the list unchanged when the anchor is not in this model.
            return bOk;
        }

        public bool AddSegment(
            ProtocolSegmentTemplate anchorSeg,
            ProtocolModelTemplate.AddSegmentType add,
            string strName)
        {
            ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate();
            segment.Name = strName;
            ProtocolSliceTemplate tempSlice = new ProtocolSliceTemplate();
            // The first slice is named after the segment plus "1", for example "Denature1".
            tempSlice.Name = strName + "1";
            segment.Slices.Add(tempSlice);
            return AddSegment(anchorSeg, add, segment);
        }

        public bool DeleteSlice(ProtocolSliceTemplate slice)
        {
            for (int i = 0; i < arSegments.Count; i++)
            {
                ProtocolSegmentTemplate segment = arSegments[i];
                if (segment.DeleteSlice(slice))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// This is the preliminary logic for loading the protocol template model 
        /// from file. This function has to be call in context of only the current instance of 
        /// this class. It needs a string segment from the main .xdx file in
        /// which to navigate, and a file name which leads to a new xml file 
        /// which governs the current instance.This function has no new assumptions 
        /// regarding xml stream navigation. This function is DEPRECATED and should be called only 
        /// from ProtocolModelTemplatesa::ReadProtocolModelFile() function.
        /// </summary>
        /// <param name="XmlParser">xml parser</param>
        /// <param name="name">list of children</param>
        /// <returns>status to parsing children</returns>
        public bool ParseModel(CXMLParser XmlParser, string name)
        {
            // Now read the Models within this one as children
            bool bOk = true;

            if (!XmlParser.StepIntoChild(name))
                return false;


            // Only the name and the two flags make parsing fail. The other attributes are optional
            // and keep their current values when they are absent.
            if (!XmlParser.GetAttributeValue(Convert.ToString(ProtocolModelTemplate.XMLAtrrib.ModelName), ref strName))
                bOk = false;

            if (!XmlParser.GetAttributeValue(Convert.ToString(ProtocolModelTemplate.XMLAtrrib.bConstrainedModel), ref bConstrainedModel))
                bOk = false;

            if (!XmlParser.GetAttributeValue(Convert.ToString(ProtocolModelTemplate.XMLAtrrib.bNeedCompensation), ref bNeedCompensation))
                bOk = false;

            int numOfSegments = 0;
            XmlParser.GetAttributeValue(Convert.ToString(ProtocolModelTemplate.XMLAtrrib.NumberOfSegments), ref numOfSegments);

            XmlParser.GetAttributeValue(Convert.ToString(ProtocolModelTemplate.XMLAtrrib.Description), ref strDescription);

            string strProtocolType = "";
            XmlParser.GetAttributeValue(Convert.ToString(ProtocolModelTemplate.XMLAtrrib.ProtocolType), ref strProtocolType);
            try
            {
                // Matches without regard to case; a missing or unknown type falls back to PCR.
                protocolType = (ProtocolModelTemplate.ProtocolTypeEnum)Enum.Parse(typeof(ProtocolModelTemplate.ProtocolTypeEnum), strProtocolType, true);
            }
            catch
            {
                protocolType = ProtocolModelTemplate.ProtocolTypeEnum.PCR;
            }

            for (int i = 0; i < numOfSegments; i++)
            {
                // Segments are read as Segment1 to SegmentN. A segment that fails to parse is
                // skipped, so later segments move up in the list.
                string strSegmentName = Convert.ToString(ProtocolModelTemplate.XMLAtrrib.Segment) + (i + 1).ToString();
                ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate();
                if (segment.ParseSegment(XmlParser, strSegmentName))
                {
                    arSegments.Add(segment);
                }
            }
            // Steps back out of the model element so the next sibling model can be reached.
            XmlParser.StepOut();
            return bOk;
        }

    }

    [Serializable]
    public class ProtocolModelRampRate
    {
        private string strName;
        private int nRampRate;
        private double dSlope;

        public enum XMLAtrrib
        {
            RampRate=0,
            Slope=1
        }
        /// <summary>
        /// NOTE: DEPRECATED ! Will be removed once the Load_Protocol_From_File has been 
        /// code upgraded for new xml
        /// </summary>
        /// <param name="XmlParser"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ParseRampRate(CXMLParser XmlParser, string name)
        {
            if (!XmlParser.StepIntoChild(name))
                return false;

            strName = name;
            XmlParser.GetAttributeValue(Convert.ToString(ProtocolModelRampRate.XMLAtrrib.RampRate), ref nRampRate);
            XmlParser.GetAttributeValue(Convert.ToString(ProtocolModelRampRate.XMLAtrrib.Slope), ref dSlope);
            XmlParser.StepOut();

            return true;
        }


          public string Name { get { return strName; } set { strName = value; } }
          public int Rate { get { return nRampRate; } set { nRampRate = value; } }
          public double Slope { get { return dSlope; } set { dSlope = value; } }
    }

    //----------------------------------------------------------------------------
    /// <summary>
    /// The Templates manager
    /// This class will read an Instrument defined set of XML available Model templates
    /// and wait for the GUI / App to request a protocl template model to be applied for the 
    /// script of experimentations.
    /// </summary>
    public class ProtocolModelTemplates
    {

        // Local runtime assists mainly
        // Min and Max temperature - default, applicable be/Direct Thermal Cycler Driver
        public struct TempRange
        {
            public double dMinTemperature;
            public double dMaxTemperature;
        }
        // Thermo Protocol.XML file section types
        /// <summary>
        /// Elements and attributes of the thermo protocol xml file
        /// </summary>
        public enum XMLAtrrib
        {
            nNumberOfRampRates  = 0,
            NumOfModels         = 1
            ,dMinTemperature
            ,dMaxTemperature
        }
        
        public enum XMLElements
        {
            ThermoProtocolModel_XML             = 0,
            Models                              = 1,
            DefaultRampRates                    = 2,
            RampRate                            = 3,
            Model                               = 4
            ,DefaultTemperatureRange
        }
        
        private PelmemexXmlHeaderInfo m_XmlHeaderInfo;
             
        public PelmemexXmlHeaderInfo ProtocolHeaderInfo { get { return m_XmlHeaderInfo; } }
        // Container of all Models loaded from thermo protocol XML file
        public ArrayList arModels = new ArrayList();

        // Container for the list of default ramp rates
        public ProtocolModelRampRate[] arDefaultRampRates;
        public TempRange             rangeTemps;

        private void ReportXMLParseError(string element, string attribute, string file)
        {  
        }
        /// <summary>
        /// Reads the list of protocol models from the Thermo Protocol XML file
        /// </summary>
        /// <returns>true on success; false on failure</returns>
        public bool ReadProtocolModelFile()
        {
            // Reads the templates file from its fixed path; no path can be passed in.
            string strFileName = XML_FILE_PATH.ThermoProtocolModelTemplatesXmlFile;
            // Setup the monkey :-)
            CXMLParser XmlParser = new CXMLParser();

            // First load the file
            try
            {
                if (!XmlParser.ParseXMLFile(strFileName, Convert.ToString(XMLElements.ThermoProtocolModel_XML)))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            if (XmlParser.HasChildNode("Info"))
            {
                m_XmlHeaderInfo = XmlParser.ReadHeaderInfo();
            }            

            // Now read the Models within this one as children
            CXMLElement ModelsNode = XmlParser.FindChildNode(Convert.ToString(XMLElements.Models));
            if (ModelsNode == null)
            {
                return false;
            }
            // Everything after this is read relative to the Models element.
            XmlParser.CurrentRootNode = ModelsNode;

            // Find the default ramp rates and temp ranges
            if (XmlParser.StepIntoChild(Convert.ToString(XMLElements.DefaultRampRates)))
            {
                int nNumOfRates = 0; // how many ramp rates are there
                if (!XmlParser.GetAttributeValue(Convert.ToString(XMLAtrrib.nNumberOfRampRates), ref nNumOfRates))
                {
                    ReportXMLParseError(Convert.ToString(XMLElements.DefaultRampRates), 
                                        Convert.ToString(XMLAtrrib.nNumberOfRampRates), 
                                        XML_FILE_PATH.ThermoProtocolModelTemplatesXmlFile);
                    return false;
                }
                // Sized from the count attribute; a RampRate element that is missing is left out
                // after the loop.
                arDefaultRampRates = new ProtocolModelRampRate[nNumOfRates];
                for (int i = 0; i < nNumOfRates; i++)
                {
                    string strRampRateName = Convert.ToString(XMLElements.RampRate) + (i+1).ToString();
                    if (arDefaultRampRates[i] == null)
                    {
                        ProtocolModelRampRate rr = new ProtocolModelRampRate();
                        if (rr.ParseRampRate(XmlParser, strRampRateName))
                        {
                            arDefaultRampRates[i] = rr;
                        }
                    }
                }
                arDefaultRampRates = Array.FindAll(arDefaultRampRates, rate => rate != null);
                XmlParser.StepOut();
            }

            if (XmlParser.StepIntoChild(Convert.ToString(XMLElements.DefaultTemperatureRange)))
            {
                XmlParser.GetAttributeValue(Convert.ToString(XMLAtrrib.dMaxTemperature), ref rangeTemps.dMaxTemperature);
                XmlParser.GetAttributeValue(Convert.ToString(XMLAtrrib.dMinTemperature), ref rangeTemps.dMinTemperature);
                XmlParser.StepOut();
            }
            else
            {
                // A missing range element resets both limits to 0.
                rangeTemps.dMaxTemperature = 0;
                rangeTemps.dMinTemperature = 0;
            }

            int nNumOfModels = 0;
            // NumOfModels is read from the Models element itself, after the default sections have
            // been stepped out of.
            if (!XmlParser.GetAttributeValue(Convert.ToString(XMLAtrrib.NumOfModels), ref nNumOfModels))
            {
                ReportXMLParseError(Convert.ToString(XMLElements.Models), 
                                    Convert.ToString(XMLAtrrib.NumOfModels), 
                                    XML_FILE_PATH.ThermoProtocolModelTemplatesXmlFile);
                return false;
            }

            // Models are numbered from 1, as Model1 to ModelN. Models that fail to parse are left
            // out, so arModels can hold fewer than NumOfModels.
            for (int i = 1; i <= nNumOfModels; i++)
            {
                string strModelName = Convert.ToString(XMLElements.Model) + i.ToString();
                ProtocolModelTemplate model = new ProtocolModelTemplate();

                // Every model gets its own copy of the default ramp rates before parsing, so a
                // later change to one model's rates does not reach the others. Without the
                // optional default section a model has no ramp rates.
                if (arDefaultRampRates != null)
                {
                    model.CopyRampRates(arDefaultRampRates);
                }
                if (model.ParseModel(XmlParser, strModelName))
                {
                    arModels.Add(model);
                }            
            }
            return true;
        }
    }
    #region ProtocolModelTranslator
    //----------------------------------------------------------------------------
    //
    // This static class provides a method of converting any ProtocolModel to 
    // a ProtocolParser. Unfortunately, they use different data schemes. ProtocolModels
    // are based off an XML definition so they use the same organization as XML.
    // ProtocolParsers don't follow any particular XML scheme, but instead follow the
    // physical makeup of how the thermal cycler handles it.
    // 
    public class ProtocolModelTranslator
    {
        public static ProtocolModelTemplate CompensateModel(ProtocolModelTemplate protocolModel)
        {
            // The copy constructor never returns null, so this check never takes its early return.
            ProtocolModelTemplate compensatedProtocolModel = new ProtocolModelTemplate(protocolModel);
            if (compensatedProtocolModel == null)
                return null;
                
            // Clear out the default copies, we want to populate them with our expanded protocol
            compensatedProtocolModel.Segments.Clear();

            int pcrCycle = 0;
            bool pcrCycleStart = false;

            // Iterate over all segments in the model
            for (int iSegment = 0; iSegment < protocolModel.Segments.Count; iSegment++)
            {
                ProtocolSegmentTemplate sourceSegment = protocolModel.Segments[iSegment];
                ProtocolSegmentTemplate compensatedSegment = new ProtocolSegmentTemplate(sourceSegment);

                // Clear out the defaults making sure to retain the Name & Flags of the original
                compensatedSegment.Slices.Clear();
                // After expansion each segment runs once, because its repeats are already written
                // out as slices.
                compensatedSegment.Repeat = 1;

                // Duplicate this segment to account for the number of repetitions
                for(int iRepeatNumber = 0; iRepeatNumber < sourceSegment.Repeat; iRepeatNumber++)
                {
                    if (sourceSegment.PCRCycle)
                    {
                        // PCR cycle numbers run across every PCR segment in the model. The first
                        // PCR repeat anywhere is cycle 0, and later repeats keep counting even
                        // when they fall in a different segment.
                        if (!pcrCycleStart)
                        {
                            pcrCycleStart = true;
                            pcrCycle = 0;
                        }
                        else
                        {
                            pcrCycle++;
                        }
                    }

                    // Iterate over all the slices in this segment
                    for (int iSliceNum = 0; iSliceNum < sourceSegment.Slices.Count; iSliceNum++)
                    {
                        ProtocolSliceTemplate sourceSlice = (ProtocolSliceTemplate)(sourceSegment.Slices[iSliceNum]);

                        // Add a new SliceTemplate that is just a copy for now
                        ProtocolSliceTemplate compensatedSlice = new ProtocolSliceTemplate(sourceSlice);

                        // The expanded list drops the temperature-increment link, so the
                        // compensated model never counts as a melting protocol.
                        compensatedSlice.TempIncrementEndSlice = null;

                        // Update PCR cycle
                        if (compensatedSegment.PCRCycle)
                        {
                            compensatedSlice.PCRCycleIndex = pcrCycle;
                        }
                        else
                        {
                            compensatedSlice.PCRCycleIndex = -1;
                        }

                        // Should the image be captured?  Just set a flag to capture
                        // after all the slices have been added
                        if (compensatedSlice.CaptureImage && compensatedSlice.CaptureImageType == 
                            ProtocolSliceTemplate.CaptureImageInterval.EndOfSegment && 
                            iRepeatNumber != sourceSegment.Repeat - 1)
                        {
                            // An end-of-segment capture is kept only on the last repeat. With
                            // Repeat 3, repeats 0 and 1 do not capture.
                            compensatedSlice.CaptureImage = false;
                        }

                        // Update the trace links
                        compensatedSlice.ProtocolLocation.OriginalProtocolSegmentIndex = iSegment;
                        compensatedSlice.ProtocolLocation.OriginalProtocolSliceIndex = iSliceNum;
                        compensatedSlice.ProtocolLocation.OriginalProtocolRepeat = iRepeatNumber;

                        // NOTE: legacy code would apply the image capture duration at this time,
                        // the expert time capture does not alter the protocol since the 
                        // image capture time is separate from protocol time and is
                        // handled by the instrument at run time, therefore removing it as of
                        // revision B of the instrument

                        // Add the slice
                        if (compensatedSlice.Duration > 0)
                        {
                            compensatedSegment.Slices.Add(compensatedSlice);
                        }
                        else if (compensatedSlice.CaptureImage)
                        {
                            // if it captures an image then hold for at least one second
                            compensatedSlice.Duration = 1;
                            compensatedSegment.Slices.Add(compensatedSlice);
                        }

                    } // end for each slice

                } // end for each repeat

                // Move on to the next segment
                compensatedProtocolModel.Segments.Add(compensatedSegment);

            } // end for each segment

            // we are done with the translation, setup the trace back in the template file
            for (int iSegment = 0; iSegment < compensatedProtocolModel.Segments.Count; iSegment++)
            {
                ProtocolSegmentTemplate cSegment = compensatedProtocolModel.Segments[iSegment];
                for (int iSlice = 0; iSlice < cSegment.Slices.Count; iSlice++)
                {
                    ProtocolSliceTemplate cSlice = cSegment.Slices[iSlice] as ProtocolSliceTemplate;
                    cSlice.ProtocolLocation.CompensatedProtocolSegmentIndex = iSegment;
                    cSlice.ProtocolLocation.CompensatedProtocolSliceIndex = iSlice;
                }
            }

            return compensatedProtocolModel;
        }

        //----------------------------------------------------------------------------
        //
        // The target is ProtocolParser, so open it for writing
        //
        public static bool TranslateModelToParser(ProtocolModelTemplate protocolModel, ProtocolParser protocolParser = null)
        {
            if (protocolModel == null) return false;

            // Get the original source control representation of the protocol (the shared one
            // unless a parser is given)
            if (protocolParser == null) protocolParser = ProtocolParser.GetSingleton();
            if (protocolParser == null) return false;

            // Setup our control data
            protocolParser.ProtocolName = protocolModel.Name;

            // Segment and Slice are indexed in place, and the values are filled in directly in the
            // new arrays.
            Segment[] protocol = new Segment[protocolModel.Segments.Count];

            for (int iSegment = 0; iSegment < protocolModel.Segments.Count; iSegment++)
            {
                ProtocolSegmentTemplate segment = protocolModel.Segments[iSegment];

                // Copy over the simple stuff
                protocol[iSegment].Name = segment.Name;
                protocol[iSegment].iNumOfRepeats = segment.Repeat;
                protocol[iSegment].iNumOfSlices = segment.Slices.Count;
                protocol[iSegment].SliceArray = new Slice[segment.Slices.Count];

                for (int iSliceNum = 0; iSliceNum < segment.Slices.Count; iSliceNum++)
                {
                    ProtocolSliceTemplate slice = (ProtocolSliceTemplate)(segment.Slices[iSliceNum]);

                    // Copy data over making any format corrections
                    protocol[iSegment].SliceArray[iSliceNum].Name = slice.Name;
                    protocol[iSegment].SliceArray[iSliceNum].Ramp_Rate = slice.RampRate;
                    protocol[iSegment].SliceArray[iSliceNum].PCRCycleIndex = slice.PCRCycleIndex;
                    protocol[iSegment].SliceArray[iSliceNum].Target_Temperature = slice.Temperature;
                    protocol[iSegment].SliceArray[iSliceNum].Wait_For_Reach_Target = slice.WaitToReachTemp;
                    protocol[iSegment].SliceArray[iSliceNum].CaptureMode = slice.ImageCaptureMode;
                    protocol[iSegment].SliceArray[iSliceNum].Holding_Time = slice.Duration;

                    // Setup the type of slice
                    if (slice.CaptureImage)
                        protocol[iSegment].SliceArray[iSliceNum].SliceType = eSliceType.CAPTURE_IMAGE;
                    else
                        protocol[iSegment].SliceArray[iSliceNum].SliceType = eSliceType.HOLD_TARGET;

                }
            }

            // Replaces the parser's segments with this model's segments, exactly as given.
            // Pass a compensated model when repeats should already be expanded.
            protocolParser.Segments = protocol;
            protocolParser.NumOfSegments = protocolModel.Segments.Count;

            return true;
        }
    }
    #endregion
} // NameSpace.

namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    /// <summary>
    /// The following information is used to get an object's apply ( via IProtocol)
    /// reference. 
    /// 
    /// when the db is loaded 
    /// 1.XML.Protocol.Documentation.GetDocuments   => Protocol.Instruction.Name 
    /// ==> 2.Protocol.Get.Object.Instruction       => Protocol.Instruction.InstructionID
    /// ==> 3.Thermo.Protocol.Models.XML.[Script]   => Thermo.Protocol.Templates.Script.[Param]
    /// </summary>
    public class ProtocolScript
    {
        public ProtocolScript() {}
        // instrument - thermo instuction mapping
        public static string SetTemperature = "settemp";
        public static string SetRamp = "setramp";
        public static string HoldTemperature = "holdtemp";
        public static string CaptureImage = "capture";
        public static string UpdateChipRunStatus = "updatechiprunstatus";
    }

    public class ScriptsMapping
    {
        public int iNumberOfParameters;

        public int iScriptID;
        public string ScriptName; // ex: settemp
        public int InstructionID;
        public ArrayList ParameterList = new ArrayList();

        public ScriptsMapping()
        {
        }
    }

    public class InstructionMappingUnit
    {
        public string MappedFunctionName;
        public int InstructionID;
        public object Param1;
        public object Param2;

        public InstructionMappingUnit()
        {
        }
    }
}//NameSpace.
