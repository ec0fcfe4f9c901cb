/*
 * Lists carrier detection results; NoCarrier shares the value of Off, so both compare equal.
 */
namespace Gen2Instrument
{
    public enum CarrierLoadStates
    {
        Off,
        CorrectOrientation,
        WrongOrientation,
        NoCarrier = Off
    }
}
