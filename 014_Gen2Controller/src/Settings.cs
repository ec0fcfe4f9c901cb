namespace Gen2Controller
{
    /// <summary>
    /// Hardware settings, read from C:\Data\Configuration\HardwareSettings.xml (XmlSerializer) by
    /// RuntimeContext.LoadHardwareSettings; defaults apply when the file is absent.
    /// </summary>
    public class HardwareSettings
    {
        /// <summary>Screen aspect mode of the touch display (0: default).</summary>
        public int ScreenRatioMode { get; set; }
        /// <summary>Whether the loader detects the interface plate type.</summary>
        public bool SupportIPTypeDetection { get; set; }
    }

    /// <summary>
    /// Software settings, read from C:\Data\Configuration\SoftwareSettings.xml (XmlSerializer) by
    /// RuntimeContext.LoadSoftwareSettings; defaults apply when the file is absent.
    /// </summary>
    public class SoftwareSettings
    {
        public bool SupportMultipleIPs { get; set; }
        public bool WithPreInstalledThermalProtocols { get; set; }
        public string DefaultBarcode { get; set; }
        public string DefaultInterfacePlate { get; set; }
        public bool TurnOffLCDBackLightWhenIdle { get; set; }
        public byte NormalLedLightRed { get; set; }
        public byte NormalLedLightGreen { get; set; }
        public byte NormalLedLightBlue { get; set; }
    }
}
