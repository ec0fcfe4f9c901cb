// Stand-in for the DTK barcode reader SDK (namespace DTKBarReader). Only the members the project
// calls. The engine reads no barcode from any image.
using System.Drawing;

namespace DTKBarReader
{
    public enum QuietZoneSizeEnum
    {
        Limit1
    }

    public enum ThresholdModeEnum
    {
        Invert
    }

    public enum BarcodeTypeEnum
    {
        Code39
    }

    public enum BarcodeOrientationEnum
    {
        NotSkewed
    }

    public class LicenseManager
    {
        public void AddLicenseKey(string key)
        {
        }
    }

    public class Barcode
    {
        public string BarcodeString { get; set; }
    }

    public class BarcodeReader
    {
        public BarcodeReader(string license)
        {
            LicenseManager = new LicenseManager();
        }

        public LicenseManager LicenseManager { get; private set; }
        public QuietZoneSizeEnum QuietZoneSize { get; set; }
        public ThresholdModeEnum ThresholdMode { get; set; }
        public BarcodeTypeEnum BarcodeTypes { get; set; }
        public BarcodeOrientationEnum BarcodeOrientation { get; set; }

        /// <summary>
        /// No barcode is ever found.
        /// </summary>
        public Barcode[] ReadFromBitmap(Bitmap bitmap)
        {
            return new Barcode[0];
        }
    }
}
