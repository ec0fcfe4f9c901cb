using System.Linq;
using System.Windows;
using Gen2Data;
using Gen2Instrument;
using Gen2Core;

namespace Gen2UI {
  /**
   * Graph item for pressure values. The default graph range is
   * from 0 to 50.
   */
  public class PressureItem : FloatGraphItem {
    /** Constructor */
    public PressureItem() {
      displayHeight = 60;
      minAxisValue = 0;
      maxAxisValue = 50;
    }
    public override void Clear() {
      // The base clear leaves the axis values alone, so the 0 to 50 default is restored here.
      base.Clear();
      minAxisValue = 0;
      maxAxisValue = 50;
    }
  }
}
