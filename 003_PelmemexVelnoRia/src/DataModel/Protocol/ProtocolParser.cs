/*
 * Turns a run protocol into segments of repeated slices and then into an ordered list of
 * instrument command entries. Data comes either from an attribute-based XML file read through
 * CXMLParser, or from a protocol template that is adjusted for capture time, compensated and
 * copied in by ProtocolModelTranslator. Both paths end in TranslateToScripts_Modified, which
 * clears ScriptsMappingList and rebuilds it from SegmentArray and NumOfSegments. A protocol must
 * therefore be parsed before the time estimate or the command list is used. One shared instance is
 * handed out by GetSingleton and dropped by ReleaseSingleton.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using System.IO;


// Parsing Protocol File

namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    /// <summary>
    /// Holds one parsed run protocol and the numbered instrument command list built from it.
    /// Parsing again replaces the segments and the command list.
    /// </summary>
    public class ProtocolParser
    {
        /// <summary>
        /// Bounds the loops over SegmentArray in the command builder, so it must not exceed that
        /// array's length.
        /// </summary>
        private int m_iNumOfSegments;
        private string m_strProtocolFileName;
        private string m_strProtocolName;
        private PelmemexXmlHeaderInfo m_PelmemexXmlHeaderInfo;
        /// <summary>
        /// Created fresh by each XML file parse and kept for ProtocolHeaderInfo; null until the
        /// first file parse.
        /// </summary>
        private CXMLParser m_XmlParser;
        /// <summary>
        /// Parsed segments, null before any parse; GetEstimatedProtocolTime and the command builder
        /// read them.
        /// </summary>
        private Segment[] SegmentArray;
        /// <summary>
        /// Member names are used verbatim as XML element names and name prefixes (Run_Protocol,
        /// Segment1, Segment1_Slice1), so renaming a member changes the file format that is read.
        /// </summary>
        public enum eProtoclXmlElements
        {
            Run_Protocol,
            Segment,
            Slice
        }
        /// <summary>
        /// Member names are the XML attribute names looked up, so they must match the file exactly.
        /// </summary>
        public enum eProtocolXmlAttributes
        {
            Name,
            Number_Of_Segments,
            Number_Of_Repeats,
            Number_Of_Slices,
            Type,
            Holding_Time,
            Wait_For_Reach_Target,
            Target_Temperature,
            Slope_For_Target_Temperature,
            Image_Capture_Mode
        }

        //  For Save
        public ArrayList ScriptsMappingList = new ArrayList();
        /// <summary>
        /// Cleared on each rebuild of the command list.
        /// </summary>
        private string m_Scripts = "";

        public ProtocolParser()
        {
        }

        public int NumOfSegments
        {
            get
            {
                return m_iNumOfSegments;
            }
            set
            {
                m_iNumOfSegments = value;
            }
        }

        public string ProtocolFileName
        {
            get
            {
                return m_strProtocolFileName;
            }
            set
            {
                m_strProtocolFileName = value;
            }
        }

        public string ProtocolName
        {
            get
            {
                return m_strProtocolName;
            }
            set
            {
                m_strProtocolName = value;
            }
        }

        public string Scripts
        {
            get
            {
                return m_Scripts;
            }
            set
            {
                m_Scripts = value;
            }
        }


        /// <summary>
        /// Sums over slices the holding time times the segment's repeats, plus 10 per repeat for
        /// each slice that waits for its target. E.g. one segment repeated 40 times with slices
        /// holding 15 and 30, the second waiting, gives 40*15 + 40*30 + 40*10 = 2200. Throws if no
        /// protocol has been parsed yet, since SegmentArray is null.
        /// </summary>
        public double GetEstimatedProtocolTime()
        {
            double RunProtTime = 0;

            // Note : 10 Sec - wait_for_reach_target Delay. If Target temperture not reached, we'll wait for 10 more sec
            foreach (Segment segment in SegmentArray)
            {
                foreach (Slice slice in segment.SliceArray)
                {
                    RunProtTime += (slice.Holding_Time * segment.iNumOfRepeats);
                    if (slice.Wait_For_Reach_Target == true)
                    {
                        RunProtTime += (10 * segment.iNumOfRepeats);
                    }
                }
            }

            return RunProtTime;
        }


        /// <summary>
        /// Read from the parser of the last XML file parse, not from template parses; before any
        /// file parse m_XmlParser is null and this getter throws.
        /// </summary>
        public PelmemexXmlHeaderInfo ProtocolHeaderInfo
        {
            get { return m_XmlParser.ReadHeaderInfo(); }
        }

        /// <summary>
        /// Guards creation and release of the shared instance.
        /// </summary>
        private static object syncLock = new object();
        private static object instance = null;

        /// <summary>
        /// Assigning it changes neither NumOfSegments nor the command list.
        /// </summary>
        public Segment[] Segments
        {
            get { return SegmentArray; }
            set { SegmentArray = value; }
        }

        /// <summary>
        /// Double-checked lazy creation: the unlocked null test skips the lock once an instance
        /// exists, and the second test inside the lock stops two threads from each creating one.
        /// </summary>
        public static ProtocolParser GetSingleton()
        {
            if (instance == null)
            {
                lock (syncLock)
                {
                    if (instance == null)
                        instance = new ProtocolParser();
                }
            }

            return (ProtocolParser)instance;
        }

        /// <summary>
        /// Drops the shared instance so the next GetSingleton builds a new, empty one; references
        /// already handed out keep the old object.
        /// </summary>
        public static void ReleaseSingleton()
        {
            lock (syncLock)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Reads the Run_Protocol element, then SegmentN for each 1-based N and SegmentN_SliceM for
        /// each slice, e.g. "Segment2_Slice3". A missing required attribute returns false at once.
        /// That leaves the values set so far (file name, counts, partly filled segments) and the
        /// previous command list in place. A segment count below 1 throws InvalidOperationException
        /// instead.
        /// </summary>
        public bool ParseProtocolXMLFile(string strXMLFile)
        {
            m_XmlParser = new CXMLParser();
            if (m_XmlParser.ParseXMLFile(strXMLFile, XML_FILE_PATH.strProtocolXmlRoot) == false)
                return false;


            ProtocolFileName = strXMLFile;
            m_PelmemexXmlHeaderInfo = m_XmlParser.ReadHeaderInfo();

            if (m_XmlParser.GetAttributeValue(eProtoclXmlElements.Run_Protocol.ToString(), eProtocolXmlAttributes.Name.ToString(), ref m_strProtocolName) == false)
                return false;

            if (m_XmlParser.GetAttributeValue(eProtoclXmlElements.Run_Protocol.ToString(), eProtocolXmlAttributes.Number_Of_Segments.ToString(), ref m_iNumOfSegments) == false)
                return false;

            if (NumOfSegments < 1)
            {
                string strError = "Failed to parse Protocol number of segments. \n";
                strError += "Please check the file, " + ProtocolFileName;
                throw new System.InvalidOperationException(strError);
            }

            SegmentArray = new Segment[NumOfSegments];
            for (int i = 0; i < NumOfSegments; i++)
            {
                string strSegName = eProtoclXmlElements.Segment.ToString() + (i + 1).ToString();

                if (m_XmlParser.GetAttributeValue(strSegName, eProtocolXmlAttributes.Number_Of_Repeats.ToString(), ref SegmentArray[i].iNumOfRepeats) == false)
                    return false;

                if (m_XmlParser.GetAttributeValue(strSegName, eProtocolXmlAttributes.Number_Of_Slices.ToString(), ref SegmentArray[i].iNumOfSlices) == false)
                    return false;

                // Sized from the slice count just read; each slice is then filled from its own
                // element.
                SegmentArray[i].SliceArray = new Slice[SegmentArray[i].iNumOfSlices];
                string strSlice_Type = "";
                int iNumOfSlices = SegmentArray[i].iNumOfSlices;
                for (int k = 0; k < iNumOfSlices; k++)
                {
                    string strSliceName = strSegName + "_" + eProtoclXmlElements.Slice.ToString() + (k + 1).ToString();

                    if (m_XmlParser.GetAttributeValue(strSliceName, eProtocolXmlAttributes.Type.ToString(), ref strSlice_Type) == false)
                        return false;
                    SegmentArray[i].SliceArray[k].SliceType = ConvertSliceType(strSlice_Type);

                    if (m_XmlParser.GetAttributeValue(strSliceName, eProtocolXmlAttributes.Holding_Time.ToString(), ref SegmentArray[i].SliceArray[k].Holding_Time) == false)
                        return false;

                    if (m_XmlParser.GetAttributeValue(strSliceName, eProtocolXmlAttributes.Wait_For_Reach_Target.ToString(), ref SegmentArray[i].SliceArray[k].Wait_For_Reach_Target) == false)
                    {
                        // Wait_For_Reach_Target is the one optional attribute; when it is absent,
                        // the slice waits.
                        SegmentArray[i].SliceArray[k].Wait_For_Reach_Target = true;
                    }

                    if (m_XmlParser.GetAttributeValue(strSliceName, eProtocolXmlAttributes.Target_Temperature.ToString(), ref SegmentArray[i].SliceArray[k].Target_Temperature) == false)
                        return false;

                    if (m_XmlParser.GetAttributeValue(strSliceName, eProtocolXmlAttributes.Slope_For_Target_Temperature.ToString(), ref SegmentArray[i].SliceArray[k].Ramp_Rate) == false)
                        return false;

                    // strSlice_Type is reused here to carry the capture mode text.
                    if (m_XmlParser.GetAttributeValue(strSliceName, eProtocolXmlAttributes.Image_Capture_Mode.ToString(), ref strSlice_Type) == false)
                        return false;
                    SegmentArray[i].SliceArray[k].CaptureMode = ConvertCaptureMode(strSlice_Type);
                }
            }

            // Reached only when every required attribute was read, so the rebuilt command list
            // reflects a complete protocol.
            TranslateToScripts_Modified();

            return true;
        }

        /// <summary>
        /// Works on a copy adjusted for the image capture time and then compensated. The translator
        /// fills this parser's segments before the commands are built.
        /// </summary>
        public bool ParseNewProtocol(ProtocolModelTemplate protocolModel, double imageCaptureTime)
        {
            if (protocolModel == null)
                return false;

            ProtocolModelTemplate tmp_ExpertTimeModel = protocolModel.GetExpertTimeModel(imageCaptureTime);

            ProtocolModelTemplate CompensatedModel = ProtocolModelTranslator.CompensateModel(tmp_ExpertTimeModel);

            if (CompensatedModel == null)
                return false;

            // The command builder loops by NumOfSegments and iNumOfSlices, so the translator must
            // leave those consistent with the segments it stores.
            ProtocolModelTranslator.TranslateModelToParser(CompensatedModel, this);

            TranslateToScripts_Modified();
            return true;
        }

        // Parsing New Protocl
        public bool ParseNewProtocolFile(string strXMLFile, double imageCaptureTime)
        {
            // If the reader yields null, ParseNewProtocol returns false without touching the
            // current segments.
            ProtocolModelTemplate protocolModelTemplate = ProtocolModelTemplate.ReadFromFile(strXMLFile);
            return ParseNewProtocol(protocolModelTemplate, imageCaptureTime);
        }

        /// <summary>
        /// Zero-based indices with no bounds check; the next command rebuild overwrites the
        /// MessageIndex of every slice.
        /// </summary>
        public void SetSliceMessgeID(int seg_index, int slc_index, int msg_id)
        {
            SegmentArray[seg_index].SliceArray[slc_index].MessageIndex = msg_id;
        }

        /// <summary>
        /// Upper-cases the text and compares it with the enum names, so "hold_target" matches
        /// HOLD_TARGET. Anything else gives UNKNOWN_SLICE_TYPE, and such slices get only a status
        /// entry in the command list.
        /// </summary>
        private eSliceType ConvertSliceType(string strVal)
        {
            string strSliceType = strVal.ToUpper();

            if (strSliceType.CompareTo(eSliceType.HOLD_TARGET.ToString()) == 0)
                return eSliceType.HOLD_TARGET;
            else if (strSliceType.CompareTo(eSliceType.CAPTURE_IMAGE.ToString()) == 0)
                return eSliceType.CAPTURE_IMAGE;
            else if (strSliceType.CompareTo(eSliceType.CONTINUE_CAPTURE.ToString()) == 0)
                return eSliceType.CONTINUE_CAPTURE;
            else
                return eSliceType.UNKNOWN_SLICE_TYPE;
        }

        /// <summary>
        /// Same case-insensitive match for capture modes; unmatched text gives CAPTURE_MODE_NONE.
        /// </summary>
        private eCaptureMode ConvertCaptureMode(string strVal)
        {
            string strMode = strVal.ToUpper();
            if (strMode.CompareTo(eCaptureMode.EXPERT_TIME.ToString()) == 0)
                return eCaptureMode.EXPERT_TIME;
            else if (strMode.CompareTo(eCaptureMode.SMART_TIME.ToString()) == 0)
                return eCaptureMode.SMART_TIME;
            else
                return eCaptureMode.CAPTURE_MODE_NONE;
        }

        /// <summary>
        /// First counts every slice execution, which is slices times repeats summed over segments.
        /// It then walks segments, repeats and slices in that order, giving each execution a
        /// running zero-based index stored in the slice's MessageIndex, so a repeated slice keeps
        /// the index of its last repeat. Every execution starts with an updatechiprunstatus entry,
        /// followed by the entries for its slice type.
        /// </summary>
        private bool TranslateToScripts_Modified()
        {
            Scripts = "";
            ScriptsMappingList.Clear();

            int iTotal_Num_Slice = 0;
            for (int iSegIndex = 0; iSegIndex < NumOfSegments; iSegIndex++)
            {
                for (int iRepeatIndex = 0; iRepeatIndex < SegmentArray[iSegIndex].iNumOfRepeats; iRepeatIndex++)
                {
                    iTotal_Num_Slice += SegmentArray[iSegIndex].iNumOfSlices;
                }
            }

            int iPCR_CycleIndex = 0;
            for (int iSegIndex = 0; iSegIndex < NumOfSegments; iSegIndex++)
            {
                for (int iRepeatIndex = 0; iRepeatIndex < SegmentArray[iSegIndex].iNumOfRepeats; iRepeatIndex++)
                {
                    for (int iSlicesIndex = 0; iSlicesIndex < SegmentArray[iSegIndex].iNumOfSlices; iSlicesIndex++)
                    {
                        SegmentArray[iSegIndex].SliceArray[iSlicesIndex].MessageIndex = iPCR_CycleIndex;
                        iPCR_CycleIndex++;

                        // Progress percent after this step (1 to 100, integer division) is packed
                        // below the index times 256. With 80 executions, the fifth has index 4,
                        // iTemp = 500/80 = 6 and msgid = 6 + 4*256 = 1030, so msgid / 256 and
                        // msgid % 256 recover both. With a total of 0 the loops never run, so this
                        // division is never reached.
                        int iTemp = (100 * iPCR_CycleIndex) / iTotal_Num_Slice;
                        int msgid = iTemp + SegmentArray[iSegIndex].SliceArray[iSlicesIndex].MessageIndex * 256; //  adding pcr_cycle index
                        AddScriptMapping(eScriptID.updatechiprunstatus, 2,
                            SegmentArray[iSegIndex].SliceArray[iSlicesIndex].PCRCycleIndex, msgid);
                        switch (SegmentArray[iSegIndex].SliceArray[iSlicesIndex].SliceType)
                        {
                            // Hold: ramp rate, then target with its wait flag, then hold time with
                            // the same flag.
                            case eSliceType.HOLD_TARGET:
                                AddScriptMapping(eScriptID.setramp, 1, SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Ramp_Rate, null);
                                AddScriptMapping(eScriptID.settemp, 2,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Target_Temperature,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Wait_For_Reach_Target);

                                AddScriptMapping(eScriptID.holdtemp, 2,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Holding_Time,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Wait_For_Reach_Target);
                                break;

                            // As hold, then one capture in the slice's mode with 0 as the second
                            // parameter.
                            case eSliceType.CAPTURE_IMAGE:
                                AddScriptMapping(eScriptID.setramp, 1, SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Ramp_Rate, null);
                                AddScriptMapping(eScriptID.settemp, 2,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Target_Temperature,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Wait_For_Reach_Target);

                                AddScriptMapping(eScriptID.holdtemp, 2,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Holding_Time,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Wait_For_Reach_Target);

                                AddScriptMapping(eScriptID.capture, 2,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].CaptureMode, 0);
                                break;

                            // No holdtemp entry and no waiting for the target; the holding time is
                            // passed to capture instead.
                            case eSliceType.CONTINUE_CAPTURE:
                                AddScriptMapping(eScriptID.setramp, 1, SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Ramp_Rate, null);
                                AddScriptMapping(eScriptID.settemp, 2,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Target_Temperature,
                                    false);

                                AddScriptMapping(eScriptID.capture, 2,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].CaptureMode,
                                    SegmentArray[iSegIndex].SliceArray[iSlicesIndex].Holding_Time);
                                break;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Both parameters are always stored, even a null second one, and iNumberOfParameters says
        /// how many the command uses. The ID is the enum's integer value and the name its
        /// identifier text. Always returns 1.
        /// </summary>
        private int AddScriptMapping(eScriptID ScriptID, int iNumberOfParameters, object ObjParam1, object ObjParam2)
        {
            ScriptsMapping scriptsMapping = new ScriptsMapping();

            scriptsMapping.iScriptID = (int)ScriptID;
            scriptsMapping.ScriptName = ScriptID.ToString();
            scriptsMapping.iNumberOfParameters = iNumberOfParameters;

            scriptsMapping.ParameterList.Add(ObjParam1);
            scriptsMapping.ParameterList.Add(ObjParam2);

            ScriptsMappingList.Add(scriptsMapping);

            return 1;
        }

        // To Show a Dump message in the Message Window
        public string DumpScriptMappingList()
        {
            // One line per entry as "[id(count)]name p1 p2 ", with null parameters printed as 0,
            // so a setramp entry prints its rate then 0.
            string DumpMsg = "";
            foreach (ScriptsMapping item in ScriptsMappingList)
            {
                DumpMsg = DumpMsg + "[" + item.iScriptID.ToString() + "(" + item.iNumberOfParameters.ToString() + ")]";
                DumpMsg = DumpMsg + item.ScriptName + " ";
                foreach (object val in item.ParameterList)
                {
                    if (val != null)
                        DumpMsg = DumpMsg + val.ToString() + " ";
                    else
                        DumpMsg += "0 ";
                }
                DumpMsg += "\n";
            }

            return DumpMsg;
        }

        /// <summary>
        /// Counts command entries, not slices; each slice execution adds one to five entries
        /// depending on its type.
        /// </summary>
        public int GetScriptsCount()
        {
            int count;

            count = ScriptsMappingList.Count;

            return count;
        }
    }
}
