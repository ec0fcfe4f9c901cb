using System.Collections.Generic;
using System.Windows;
using Gen2Data;
using Gen2Instrument;
using Gen2Core;

namespace Gen2UI {
  /**
   * Graph item for valve open/close events.
   */
  public class ValveItem : GraphItem {
    /** Vector that hold the records */
    protected List<BooleanStateEventRecord> records = new List<BooleanStateEventRecord>();
    /** Public accessor for the records */
    public List<BooleanStateEventRecord> Records { get { return records; } }
    /** Constructor. Set the graph height to the default */
    public ValveItem() {
      // Default height for the valve track.
      displayHeight = 20;
    }
    /** Clear method override */
    public override void Clear() {
      base.Clear();
      records.Clear();
    }
    /** Append a data */
    public void Append(BooleanStateEventRecord record) {
      // No time order is required. The bounds are found by comparison, and records keep arrival
      // order.
      records.Add(record);
      if (record.Time < minTime)
        minTime = record.Time;
      if (record.Time > maxTime)
        maxTime = record.Time;
    }
  }
}
