using System;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    /// <summary>
    /// Where a compensated (expanded) slice came from in the original protocol, and where it sits
    /// in the compensated one. A struct: callers hold it as ProtocolLocation? and set its fields
    /// in place. Written from its callers.
    /// </summary>
    [Serializable]
    public struct ProtocolLocation
    {
        public int OriginalProtocolSegmentIndex;
        public int OriginalProtocolSliceIndex;
        public int OriginalProtocolRepeat;
        public int CompensatedProtocolSegmentIndex;
        public int CompensatedProtocolSliceIndex;
    }
}
