namespace Pelmemex.C1.ProtocolGen
{
    /// <summary>
    /// Class to hold various system settings
    /// </summary>
    public static class SystemDefaults
    {
        /// <summary>
        /// Room temperature in degrees Celsius, shared as the default wherever a step has no
        /// explicit temperature.
        /// </summary>
        public static int RoomTemperature = 25;                           // Celcius

        /// <summary>
        /// array of eligible types for Mix step, used in DM to bin a step as a mix step
        /// </summary>
        public static C1ProtocolStepType[] StepMixTypes = {C1ProtocolStepType.Mix,
                                                          C1ProtocolStepType.Backload,
                                                          C1ProtocolStepType.Neutralize};
    }
}
