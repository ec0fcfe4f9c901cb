/*
 * Plate types are numbered 0 to 8 in sequence, not as bit flags, so combining them with | yields
 * another member, for example Gen2CarrierSpare 1 | RX 2 gives TallerCarrierSpare 3; the aliases
 * reuse these values.
 */
namespace Gen2Instrument
{
    public enum InterfacePlateFlags
    {
        NotPresent = 0,
        Gen2CarrierSpare,
        RX,
        TallerCarrierSpare,
        Summit,
        HX,
        AXMX,
        C1,
        TypeNotKnown,
        // Names the controller uses for the same plates.
        None = NotPresent,
        NO_INTERFACE_PLATE_INSTALLED = NotPresent,
        Unrecognized = TypeNotKnown,
        DecappingSeriesIDs = C1,
        AddingSeriesIDs = HX,
        DecappingAndAddingSeriesIDs = AXMX,
        MovingBack = RX
    }
}
