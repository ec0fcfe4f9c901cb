/*
 * Summit variant of Gen2Carrier: it keeps the base setup and only replaces name and displayName.
 */
using System.Windows;
using System.Windows.Controls;
using Gen2Core;

namespace Gen2Instrument
{
    /// <summary>
    /// Summit Carrier 
    /// </summary>               
    public class Gen2CarrierSummit : Gen2Carrier
    {
        public Gen2CarrierSummit()
            : base()
        {
            name = "Gen2CarrierSummit";
            displayName = "Gen2Summit";
        }
    }
}
