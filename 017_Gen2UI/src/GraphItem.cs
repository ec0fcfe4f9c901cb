/*! @file
 * Classes for graph items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Gen2Data;
using Gen2Instrument;
using Gen2Core;

namespace Gen2UI {
  /**
   * Base class for all graph items.
   */
  public class GraphItem {
    /** Name displayed in the legend */
    protected string name;
    /** Color of the graph (held as object, so that the data side of a graph item loads where WPF
     *  is absent: Mono runs the controller's data acquisition without it); null means White */
    protected object color;
    /** True if the graph should be displayed */
    protected bool visible;
    /** Height of the graph */
    protected double displayHeight;
    /** Minimum time of the items held by this object */
    internal long minTime;
    /** Maximum time of the items held by this object */
    internal long maxTime;
    /** Bounding box for the items; for future optimization */
    internal Rect boundingBox;
    /** Name displayed in the legend; public accessor */
    public string Name { get { return name; } set { name = value; } }
    /** Color of the graph; public accessor */
    public Color Color { get { return color == null ? Colors.White : (Color)color; } set { color = value; } }
    /** True if the graph should be displayed; public accessor */
    public bool Visible { get { return visible; } set { visible = value; } }
    /** Height of the graph; public accessor */
    public double DisplayHeight { get { return displayHeight; } set { displayHeight = value; } }
    /** Constructor */
    public GraphItem() {
      visible = true;
      displayHeight = 100;
      // Starts inverted so the first appended time replaces both bounds; while no record has been
      // added, minTime is greater than maxTime.
      minTime = DateTime.MaxValue.Ticks;
      maxTime = DateTime.MinValue.Ticks;
    }
    /** Clear all the values */
    public virtual void Clear() {
      // Same inverted reset as the constructor, so the next append sets both bounds afresh.
      minTime = DateTime.MaxValue.Ticks;
      maxTime = DateTime.MinValue.Ticks;
    }
  }

  /**
   * Base class for a graph that holds float values.
   */
  public class FloatGraphItem : GraphItem {
    /** List that holds the records */
    protected List<FloatEventRecord> records = new List<FloatEventRecord>();
    /** Maximum value of the records */
    protected float maxValue;
    /** Minimum value of the records */
    protected float minValue;
    /** Maximum value to display */
    protected float maxAxisValue;
    /** Minimim value to display */
    protected float minAxisValue;
    /** Maximum value of the records */
    public float MaxValue { get { return maxValue; } }
    /** Minimum value of the records */
    public float MinValue { get { return minValue; } }
    /** Maximum value to display */
    public float MaxAxisValue { get { return maxAxisValue; } }
    /** Minimim value to display */
    public float MinAxisValue { get { return minAxisValue; } }
    /** Public accessor for the records */
    public List<FloatEventRecord> Records { get { return records; } }

    /** Clear all the values */
    public override void Clear() {
      base.Clear();
      // The range restarts at zero, so after a clear it always includes 0.
      minValue = 0;
      maxValue = 0;
      records.Clear();
    }
    /** Append a data */
    public void Append(FloatEventRecord record) {
      // Records are kept in arrival order. No time order is required, because the bounds below are
      // found by comparison.
      records.Add(record);
      if (record.Time < minTime)
        minTime = record.Time;
      if (record.Time > maxTime)
        maxTime = record.Time;
      // The range starts at 0 and only widens, so it always covers zero. For example, readings of
      // 20 and 30 give MinValue 0 and MaxValue 30.
      if (record.Value > maxValue)
        maxValue = record.Value;
      if (record.Value < minValue)
        minValue = record.Value;
    }
  }
  /**
   * Graph item that displays multiple float values.
   * MultiFloatGraphItem must be defined in advance, and this one is a child.
   */
  public class MultiFloatSubGraphItem : GraphItem {
    /** Maximum value */
    protected float maxValue;
    /** Minimum value */
    protected float minValue;
    /** Minimum scale value */
    protected float minAxisValue;
    /** Maximum scale value */
    protected float maxAxisValue = 50;
    /** Indexes of the parents */
    protected List<int> parentIndexes = new List<int>();
    /** Maximum value */
    public float MaxValue { get { return maxValue; } }
    /** Minimum value */
    public float MinValue { get { return minValue; } }
    /** Maximum scale value */
    public float MaxAxisValue { get { return maxAxisValue; } set { maxAxisValue = value; } }
    /** Minimum scale value */
    public float MinAxisValue { get { return minAxisValue; } set { minAxisValue = value; } }
    /** Indexes of the parent */
    public List<int> ParentIndexes { get { return parentIndexes; } }

    /** Default constructor */
    public MultiFloatSubGraphItem() { }
    /** Constructor */
    public MultiFloatSubGraphItem(int parentIndex) {
      // The index is not checked here. It must be a valid column of the parent's records, or
      // Append throws.
      parentIndexes.Add(parentIndex);
    }
    /** Append a record */
    public void Append(float[] v)
    {
      // One range covers all parent columns together. It starts at 0, so it always includes zero.
      foreach (int ind in parentIndexes) {
        float value = v [ind];
        if (value > maxValue)
          maxValue = value;
        if (value < minValue)
          minValue = value;
      }
    }
    /** Clear method override */
    public override void Clear ()
    {
      // Only the range is reset. The parent indexes stay.
      base.Clear ();
      maxValue = 0;
      minValue = 0;
    }
  }
  /**
   * Graph item that displays multiple float values.
   * This one holds both data and properties.
   */
  public class MultiFloatGraphItem : GraphItem {
    /** List of the sub items that references us */
    private List<MultiFloatSubGraphItem> subItems = new List<MultiFloatSubGraphItem>();
    /** Value count */
    protected int size;
    /** 2D array that holds the values */
    protected float[,] values;
    /** Record count */
    protected int count;
    /** Array that hold the Record times  */
    protected long[] times = new long[10000];

    /** Public accessor for the sub items */
    public List<MultiFloatSubGraphItem> Subitems { get { return subItems; } }
    /** Public accessor for the time array */
    public long[] Times { get { return times; } }
    /** Public accessor for the value records */
    public float[,] Values { get { return values; } }
    /** Public accessor for the record count */
    public int Count { get { return count; } }
    
    /** Constructor */
    public MultiFloatGraphItem(int valueCount) {
      size = valueCount;
      values = new float[10000,size];
    }
    /** Clear method override */
    public override void Clear() {
      base.Clear();
      // Storage shrinks back to the initial 10000 rows.
      times = new long[10000];
      values = new float[10000,size];
      count = 0;
    }
    /** Append a record */
    public void Append(long tick, float[] record) {
      // Both checks run before any state changes, so a rejected record leaves the item untouched.
      if (size != record.Length)
        throw new ArgumentOutOfRangeException("record", "Wrong number of values");
      // Equal ticks are allowed, so times stay non-decreasing and times[count - 1] is always the
      // latest.
      if (count > 0 && tick < times[count - 1])
        throw new ArgumentOutOfRangeException("tick", "Must be higher than existing values");
      if (tick < minTime)
        minTime = tick;
      if (tick > maxTime)
        maxTime = tick;
      // Grows before count is raised, so row count - 1 exists when it is written.
      EnsureCapacity (count + 1);
      count++;
      for (int index = 0; index < size; index++)
        values [count - 1, index] = record [index];
      times [count - 1] = tick;
      // Sub items get the raw record and pick their own columns from it.
      subItems.ForEach(delegate(MultiFloatSubGraphItem item) { item.Append(record); });
    }
    /** Ensure the capacity */
    private void EnsureCapacity(int capacity)
    {
      // Grows one row early. For example, with count 9999, capacity 10000 >= 10000 doubles the
      // arrays to 20000 rows.
      if (capacity >= times.Length) {
        Array.Resize(ref times, Math.Max(times.Length * 2, capacity));
        float[,] tmp = new float[times.Length,size];
        // Array.Copy treats both 2D arrays as flat row-major data. The column count is unchanged,
        // so old rows land in the same rows. For example, 10000×3 copies 30000 values into the
        // first 10000 rows of 20000×3.
        Array.Copy (values, tmp, values.Length);
        values = tmp;
      }
    }
  }  
}
