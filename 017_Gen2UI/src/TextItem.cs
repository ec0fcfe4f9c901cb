using System.Collections.Generic;
using System.Windows;
using Gen2Data;
using Gen2Instrument;
using Gen2Core;

namespace Gen2UI {
  /**
   * Graph item for text/message log.
   */
  public class TextItem : GraphItem {
    /** Vector that hold the records */
    protected List<TextEventRecord> records = new List<TextEventRecord>();
    /** Public accessor for the records */
    public List<TextEventRecord> Records { get { return records; } }
    /** Constructor. Set the graph height to the default */
    public TextItem() {
      // Default height for the message track.
      displayHeight = 50;
    }
    /** Clear method override */
    public override void Clear() {
      base.Clear();
      records.Clear();
    }
    /** Append a data */
    public void Append(TextEventRecord record) {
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
