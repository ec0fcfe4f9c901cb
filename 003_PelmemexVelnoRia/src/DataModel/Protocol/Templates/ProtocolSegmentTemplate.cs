/*
 * Holds one segment of a protocol template: a named, repeatable group of slice templates with
 * repeat bounds and a PCR-cycle flag. ParseSegment fills it from a child element of the current
 * XML node. It reads the segment attributes, then reads nNumberOfSlices children named Slice1,
 * Slice2 and so on, passing each to ProtocolSliceTemplate.ParseSlice. The copy constructor
 * deep-copies every slice, AddSlice and DeleteSlice edit the slice list in place, and SegmentType
 * classifies the segment from its slices and its flag.
 */
using System;
using System.Xml.Serialization;
using Pelmemex.VelnoRia.Common;


namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    [Serializable]
    public class ProtocolSegmentTemplate
    {
        /// <summary>
        /// Each member's ToString is the XML attribute name that ParseSegment looks up, so renaming
        /// a member changes which attribute is read; Slice is the prefix for the numbered slice
        /// elements.
        /// </summary>
        public enum XMLAtrrib
        {
            Name,
            nNumberOfSlices,
            nRepeat,
            nRepeatUpper,
            nRepeatLower,
            Slice,
            bPCRCycle
        }

        public enum AddSliceType
        {
            Before,
            After,
            First,
            Append,
            NewName
        }

        /// <summary>
        /// PCR for a PCR-cycle segment, MCA for one holding a melting (temperature increment) step.
        /// </summary>
        public enum SegmentTypeEnum
        {
            None,
            PCR,
            MCA
        }

        #region Member Variables
        private string strName = "Segment";
        /// <summary>
        /// Repeat count with its allowed range MinRepeats to MaxRepeats; none of the setters check
        /// the count against that range.
        /// </summary>
        private int nRepeat = 1;
        private int nMinRepeats = 1;
        private int nMaxRepeats = 100;
        private bool bPCRCycle = false;
        private string strSegmentGroupName;
        private System.Collections.ArrayList arSlices = new System.Collections.ArrayList();
        #endregion Member Variables

        #region Public Accessors
        public ProtocolSegmentTemplate()
        {
        }
        /// <summary>
        /// Copies the scalar settings and builds a new ProtocolSliceTemplate for each slice, so
        /// edits to the copy's slices leave the source segment's slices untouched.
        /// </summary>
        public ProtocolSegmentTemplate(ProtocolSegmentTemplate segment)
        {
            Name = segment.Name;
            Repeat = segment.Repeat;
            MinRepeats = segment.MinRepeats;
            MaxRepeats = segment.MaxRepeats;
            PCRCycle = segment.PCRCycle;
            SegmentGroupName = segment.SegmentGroupName;
            for (int i = 0; i < segment.Slices.Count; i++)
            {
                ProtocolSliceTemplate slice = (ProtocolSliceTemplate)segment.Slices[i];
                Slices.Add(new ProtocolSliceTemplate(slice));
            }
        }

        public override string ToString() 
        {
            return (strName);
        }
        #endregion Public Accessors

        #region Properties
        public string Name
        {
            get { return strName; }
            set { strName = value; }
        }
        public int Repeat
        {
            get { return nRepeat; }
            set { nRepeat = value; }
        }
        public int MinRepeats
        {
            get { return nMinRepeats; }
            set { nMinRepeats = value; }
        }
        public int MaxRepeats
        {
            get { return nMaxRepeats; }
            set { nMaxRepeats = value; }
        }
        public bool PCRCycle
        {
            get { return bPCRCycle; }
            set { bPCRCycle = value;}
        }
        /// <summary>
        /// The step this segment belongs to when segments of several steps are shown together.
        /// </summary>
        public string SegmentGroupName
        {
            get { return strSegmentGroupName; }
            set { strSegmentGroupName = value; }
        }
        public SegmentTypeEnum SegmentType
        {
            get
            {
                // Any slice with a temperature-increment end slice makes the segment MCA, even
                // when bPCRCycle is true; for example, a PCR segment holding one such slice
                // reports MCA.
                foreach (ProtocolSliceTemplate slice in arSlices)
                {
                    if (slice.TempIncrementEndSlice != null)
                        return SegmentTypeEnum.MCA;
                }
                return bPCRCycle ? SegmentTypeEnum.PCR : SegmentTypeEnum.None;
            }
        }
        /// <summary>
        /// XmlArrayItem lets XmlSerializer write and read the untyped list as slice elements; the
        /// property has no setter, so deserialization adds to the existing list.
        /// </summary>
        [XmlArrayItem(typeof(ProtocolSliceTemplate))]
        public System.Collections.ArrayList Slices
        {
            get { return (arSlices); }
        }
        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Matches by reference, not by content. Returns false when the slice is not in the list,
        /// and throws rather than leave the segment with no slices.
        /// </summary>
        public bool DeleteSlice(ProtocolSliceTemplate slice)
        {
            for (int i = 0; i < arSlices.Count; i++)
            {
                ProtocolSliceTemplate sl = (ProtocolSliceTemplate)arSlices[i];
                if (sl == slice)
                {
                    if (arSlices.Count > 1)
                    {
                        arSlices.RemoveAt(i);
                    }
                    else
                    {
                        throw (new Exception("Cannot delete last Slice of a Segment."));
                    }
                    return (true);
                }
            }
            return (false);
        }
        #endregion Public Methods

        #region Parsing
        /// <summary>
        /// Returns false without reading anything if the named child is absent. A missing Name,
        /// nRepeat, nRepeatLower or nRepeatUpper makes the result false, but parsing continues;
        /// bPCRCycle and nNumberOfSlices are optional.
        /// </summary>
        public bool ParseSegment(CXMLParser XmlParser, string name)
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
            if (XmlParser.GetAttributeValue(XMLAtrrib.nRepeat.ToString(), ref nRepeat) == false)
            {
                bSuccess = false;
            }
            if (XmlParser.GetAttributeValue(XMLAtrrib.nRepeatLower.ToString(), ref nMinRepeats) == false)
            {
                bSuccess = false;
            }
            if (XmlParser.GetAttributeValue(XMLAtrrib.nRepeatUpper.ToString(), ref nMaxRepeats) == false)
            {
                bSuccess = false;
            }
            XmlParser.GetAttributeValue(XMLAtrrib.bPCRCycle.ToString(), ref bPCRCycle);
            int nNumberOfSlices = 0;
            XmlParser.GetAttributeValue(XMLAtrrib.nNumberOfSlices.ToString(), ref nNumberOfSlices);
            // With nNumberOfSlices 3 this reads Slice1, Slice2 and Slice3. A slice whose
            // ParseSlice returns false, including one with a missing required attribute, is not
            // added, and parsed slices go after any already in the list.
            for (int i = 0; i < nNumberOfSlices; i++)
            {
                String strSlice = XMLAtrrib.Slice.ToString() + (i + 1).ToString();
                ProtocolSliceTemplate sl = new ProtocolSliceTemplate();
                if (sl.ParseSlice(XmlParser, strSlice))
                {
                    arSlices.Add(sl);
                }
            }
            // Leaves the segment element so the parser is back at the caller's node; this runs
            // only after a successful StepIntoChild.
            XmlParser.StepOut();
            return (bSuccess);
        }

        /// <summary>
        /// A null anchor appends the slice at the end, whatever add is. Otherwise Before inserts at
        /// the anchor's index and every other AddSliceType inserts just after it; for example, an
        /// anchor at index 1 with After puts the slice at index 2. Returns false and leaves the
        /// list unchanged when the anchor is not found.
        /// </summary>
        public bool AddSlice(ProtocolSliceTemplate anchorSlice,
            AddSliceType add, ProtocolSliceTemplate slice)
        {
            bool bAdded = false;
            if (anchorSlice==null)
            {
                arSlices.Add(slice);
                bAdded = true;
            }
            else
            {
                for (int i = 0; i < arSlices.Count; i++)
                {
                    ProtocolSliceTemplate sl = (ProtocolSliceTemplate)arSlices[i];
                    if (sl == anchorSlice)
                    {
                        if (add == AddSliceType.Before)
                        {
                            arSlices.Insert(i, slice);
                        }
                        else
                        {
                            arSlices.Insert(i + 1, slice);
                        }
                        bAdded = true;
                        break;
                    }
                }
            }
            return bAdded;
        }

        

        #endregion Parsing

    }
}
