using System.Linq;
using System.Windows;
using Gen2Data;
using Gen2Instrument;
using Gen2Core;

namespace Gen2UI {
  /**
   * Graph item for temperature values. The default graph range is
   * from 0 to 120 degrees Celcius.
   */
  public class TemperatureItem : FloatGraphItem {
    /** Constructor */
    public TemperatureItem() {
      displayHeight = 120;
      minAxisValue = 0;
      maxAxisValue = 120;
    }
    public override void Clear() {
      // The base clear leaves the axis values alone, so the 0 to 120 default is restored here.
      base.Clear();
      minAxisValue = 0;
      maxAxisValue = 120;
    }
  }
}
