namespace ProtocolEditor
{
    using System;

    /// <summary>
    /// A thermal ramp rate: the value stored in protocol files and the rate in degrees per second
    /// it stands for. Read and written by XmlSerializer in the ramp-rate configuration.
    /// </summary>
    [Serializable]
    public class ProtocolRampRate
    {
        public string Name { get; set; }

        public int StoredRampRate { get; set; }

        public double ActualRampRate { get; set; }
    }
}
