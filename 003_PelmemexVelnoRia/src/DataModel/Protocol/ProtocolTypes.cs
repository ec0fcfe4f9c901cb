using System;

namespace Pelmemex.VelnoRia.DataModel.Protocol
{
    /// <summary>How the capture time of an imaging step is set. Written from its callers.</summary>
    public enum eCaptureMode
    {
        CAPTURE_MODE_NONE,
        EXPERT_TIME,
        SMART_TIME,
        Undefined = CAPTURE_MODE_NONE
    }

    /// <summary>What a run-protocol slice does. Written from its callers.</summary>
    public enum eSliceType
    {
        HOLD_TARGET,
        CAPTURE_IMAGE,
        CONTINUE_CAPTURE,
        UNKNOWN_SLICE_TYPE
    }

    /// <summary>Instrument commands a protocol is translated into. Written from its callers.</summary>
    public enum eScriptID
    {
        updatechiprunstatus,
        setramp,
        settemp,
        holdtemp,
        capture
    }

    /// <summary>One segment of a parsed run protocol; a struct, since arrays of it are filled in place.</summary>
    public struct Segment
    {
        public string Name;
        public int iNumOfRepeats;
        public int iNumOfSlices;
        public Slice[] SliceArray;
    }

    /// <summary>One slice of a parsed run protocol.</summary>
    public struct Slice
    {
        public string Name;
        public eSliceType SliceType;
        public int Ramp_Rate;
        public double Target_Temperature;
        public bool Wait_For_Reach_Target;
        public int Holding_Time;
        public eCaptureMode CaptureMode;
        public int PCRCycleIndex;
        public int MessageIndex;
    }
}
