/*
 * Holds the graph items of one data-acquisition recording, fills them from a binary record file,
 * and writes them out as a fixed-layout tab-separated log or as a CSV file. LoadFromFile is the
 * only code here that adds to MultiFloatDataItems and TTFInfo, so it must run before either export
 * has anything to write; with no items loaded, both exports write only headers. Both exports
 * resample the same way. They take the earliest and latest sample times across all non-empty items
 * and cut that span into equal steps. Each step then holds the last sample seen.
 */
using Gen2UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace Gen2Controller
{
    public class DataAcquisitionDataContainer
    {
        /// <summary>
        /// Opened and closed within LoadFromFile; no other method here reads it.
        /// </summary>
        private BinaryReader reader;
        private List<MultiFloatGraphItem> multiFloatDataItems = new List<MultiFloatGraphItem>();
        private List<FloatGraphItem> floatDataItems = new List<FloatGraphItem>();
        /// <summary>
        /// Number of values a TTF info string must carry after its key. LoadFromFile keeps them
        /// only when the count matches exactly, and the Sensarray export uses them only when
        /// TTFInfo holds exactly this many.
        /// </summary>
        private int MaxNumTTFInfoItems = 5;

        public string Comment { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime StopDateTime { get; set; }
        public List<MultiFloatGraphItem> MultiFloatDataItems { get { return multiFloatDataItems; } }
        public List<FloatGraphItem> FloatDataItems { get { return floatDataItems; } }
        /// <summary>
        /// Filled by LoadFromFile in the order of the stored string. In the Sensarray export, index
        /// 0 goes to the wafer S/N row, 1 to the resistance cal date, 2 to the wafer type, 3 to the
        /// date and 4 to the time.
        /// </summary>
        public List<string> TTFInfo = new List<string>();

        /// <summary>
        /// Writes a fixed attribute header, then one tab-separated row per 500 ms step. Each row
        /// holds 16 sensor columns and then the computed statistics. Only items whose name starts
        /// with "Temperature" feed the sensor columns, and each Values column index becomes the RTD
        /// column with the same zero-based index. An existing file is overwritten.
        /// </summary>
        public void ExportToSensarrayCompatible(string fileName)
        {

            // Template header. The date, time, wafer type, wafer S/N and resistance cal date rows
            // are swapped for TTFInfo values when that list is complete; every other row is
            // written exactly as shown.
            string attributes = @"**ATTRIBUTES**" + Environment.NewLine +
                                @"*File Name" + Environment.NewLine +
                                @"exported_file_name.log" + Environment.NewLine +
                                @"*Description" + Environment.NewLine +
                                @"Exported from data acquisition" + Environment.NewLine +
                                @"*DateSec" + Environment.NewLine +
                                @"3415728114" + Environment.NewLine +
                                @"*Date" + Environment.NewLine +
                                @"2012/03/27" + Environment.NewLine +
                                @"*Time" + Environment.NewLine +
                                @"14:21:54" + Environment.NewLine +
                                @"*Sample Interval" + Environment.NewLine +
                                @"0.500000" + Environment.NewLine +
                                @"*Operator" + Environment.NewLine +
                                @"Guest" + Environment.NewLine +
                                @"*Scale" + Environment.NewLine +
                                @"0" + Environment.NewLine +
                                @"*Column Scale Limits" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"0.00E+00	0.00E+00" + Environment.NewLine +
                                @"" + Environment.NewLine +
                                @"*Column Descriptions" + Environment.NewLine +
                                @"RTD1	C	0" + Environment.NewLine +
                                @"RTD2	C	0" + Environment.NewLine +
                                @"RTD3	C	0" + Environment.NewLine +
                                @"RTD4	C	0" + Environment.NewLine +
                                @"RTD5	C	0" + Environment.NewLine +
                                @"RTD6	C	0" + Environment.NewLine +
                                @"RTD7	C	0" + Environment.NewLine +
                                @"RTD8	C	0" + Environment.NewLine +
                                @"RTD9	C	0" + Environment.NewLine +
                                @"RTD10	C	0" + Environment.NewLine +
                                @"RTD11	C	0" + Environment.NewLine +
                                @"RTD12	C	0" + Environment.NewLine +
                                @"RTD13	C	0" + Environment.NewLine +
                                @"RTD14	C	0" + Environment.NewLine +
                                @"RTD15	C	0" + Environment.NewLine +
                                @"RTD16	C	0" + Environment.NewLine +
                                @"Min	C	0" + Environment.NewLine +
                                @"Max	C	0" + Environment.NewLine +
                                @"Mean	C	0" + Environment.NewLine +
                                @"Range	C	0" + Environment.NewLine +
                                @"AvgMean	C	0" + Environment.NewLine +
                                @"AvgRng	C	0" + Environment.NewLine +
                                @"Window		10" + Environment.NewLine +
                                @"" + Environment.NewLine +
                                @"*First Sensor" + Environment.NewLine +
                                @"1" + Environment.NewLine +
                                @"*Number Of Sensors" + Environment.NewLine +
                                @"16" + Environment.NewLine +
                                @"*First Analog Aux" + Environment.NewLine +
                                @"17" + Environment.NewLine +
                                @"*Number Of Analog Aux" + Environment.NewLine +
                                @"0" + Environment.NewLine +
                                @"*First Digital Aux" + Environment.NewLine +
                                @"17" + Environment.NewLine +
                                @"*Number Of Digital Aux" + Environment.NewLine +
                                @"0" + Environment.NewLine +
                                @"*First Calc" + Environment.NewLine +
                                @"17" + Environment.NewLine +
                                @"*Number Of Calc" + Environment.NewLine +
                                @"7" + Environment.NewLine +
                                @"*Wafer Sensor Positions" + Environment.NewLine +
                                @"20.322472	136.535233	0" + Environment.NewLine +
                                @"15.392287	163.389893	0" + Environment.NewLine +
                                @"15.629824	199.315994	0" + Environment.NewLine +
                                @"20.859650	225.000000	45" + Environment.NewLine +
                                @"14.979479	111.048492	0" + Environment.NewLine +
                                @"6.950137	140.722198	0" + Environment.NewLine +
                                @"7.461454	223.859665	0" + Environment.NewLine +
                                @"15.700539	249.960785	45" + Environment.NewLine +
                                @"14.723614	71.712715	0" + Environment.NewLine +
                                @"6.380000	43.602810	0" + Environment.NewLine +
                                @"6.933492	311.784515	0" + Environment.NewLine +
                                @"15.456614	287.391602	45" + Environment.NewLine +
                                @"20.688231	42.512146	180" + Environment.NewLine +
                                @"15.872066	16.094151	180" + Environment.NewLine +
                                @"16.102528	341.272491	180" + Environment.NewLine +
                                @"21.216150	315.954834	135" + Environment.NewLine +
                                @"" + Environment.NewLine +
                                @"*Wafer Size & Shape" + Environment.NewLine +
                                @"16.750000	270.000000	16.750000	0" + Environment.NewLine +
                                @"" + Environment.NewLine +
                                @"*Wafer Form Factor Code" + Environment.NewLine +
                                @"" + Environment.NewLine +
                                @"*Wafer Type" + Environment.NewLine +
                                @"1840B-0-7000A" + Environment.NewLine +
                                @"*Wafer S/N" + Environment.NewLine +
                                @"00000" + Environment.NewLine +
                                @"*Wafer ID" + Environment.NewLine +
                                @"000000000000" + Environment.NewLine +
                                @"*ISIS S/N" + Environment.NewLine +
                                @"AS00000" + Environment.NewLine +
                                @"" + Environment.NewLine +
                                @"*ISIS P/N" + Environment.NewLine +
                                @"000-00-000" + Environment.NewLine +
                                @"*Wafer ID (2nd connector)" + Environment.NewLine +
                                @"ÿ0" + char.ConvertFromUtf32(0x1A) + Environment.NewLine +
                                @"*Resistance Cal Date" + Environment.NewLine +
                                @"2012/1/01" + Environment.NewLine +
                                @"**DATA**" + Environment.NewLine +
                                @"TIME	RTD1	RTD2	RTD3	RTD4	RTD5	RTD6	RTD7	RTD8	RTD9	RTD10	RTD11	RTD12	RTD13	RTD14	RTD15	RTD16	Min	Max	Mean	Range	AvgMean	AvgRng	Window";

            // Grid step in DateTime ticks: 500 ms is 5,000,000 ticks of 100 ns, matching the 0.5 s
            // step written in the TIME column.
            long ticks = TimeSpan.FromMilliseconds(500).Ticks;

            // One array per RTD column, indexed by the Values column index. A slot stays null when
            // no Temperature subitem maps to it, and that column is then written as zero.
            float[][] sensData = new float[16][];

            // Starting at the extremes lets the first non-empty item set both bounds. If every
            // item is empty they stay there, endTime is not greater than startTime, and numTicks
            // stays -1.
            long startTime = long.MaxValue;
            long endTime = long.MinValue;
            int numTicks = -1;

            foreach (var item in multiFloatDataItems)
            {
                if (item.Count > 0) // if there is data in this item
                {
                    startTime = Math.Min(startTime, item.Times[0]);
                    // Only the first and last timestamps are read, so each item's span is taken
                    // from its two ends.
                    endTime = Math.Max(endTime, item.Times[item.Count - 1]);
                }
            }

            if (endTime > startTime)
            {
                // Truncating division: a 10 s span is 100,000,000 ticks, giving 20 rows for 0.0 to
                // 9.5 s. A sample exactly at endTime maps to index 20 and is left out by the itick
                // < numTicks check below. A span shorter than one step gives 0 rows.
                numTicks = (int)((endTime - startTime) / ticks);
            }

            #region Save data
            if (numTicks > 0)
            {
                foreach (var multiFloatItem in multiFloatDataItems)
                {
                    foreach (var subItem in multiFloatItem.Subitems)
                    {
                        // The name test depends only on the outer item, so a non-Temperature item
                        // is skipped once for each of its subitems.
                        if (multiFloatItem.Name.StartsWith("Temperature") && multiFloatItem.Count > 0)
                        {
                            // A subitem may map to several Values columns, and each column gets
                            // its own resampled array.
                            foreach (int ind in subItem.ParentIndexes)
                            {
                                float[] sensItemData = new float[numTicks];
                                // Offset of this item's first sample from the global start. It
                                // cannot be negative because startTime is the minimum, so after
                                // the clamp below it is always 0 and the first value seeds index
                                // 0.
                                int ioff = (int)((multiFloatItem.Times[0] - startTime) / ticks);

                                if (ioff > 0) // if start times don't match
                                {
                                    ioff = 0;
                                }

                                int itick = 0;
                                // Seeding with the first sample gives the hold loop a value to
                                // copy into any gap before the next sample.
                                float lastValue = sensItemData[ioff] = multiFloatItem.Values[0, ind];

                                for (int i = 0; i < multiFloatItem.Count; i++)
                                {
                                    // The long division truncates before Math.Round sees the
                                    // value. With a start of 0, a sample at 1.2 s gives 12,000,000
                                    // / 5,000,000 = 2 and lands at index 2.
                                    itick = (int)Math.Round((double)((multiFloatItem.Times[i] - startTime) / ticks));
                                    // Samples that land at or past numTicks are dropped.
                                    if (itick < numTicks)
                                    {
                                        // Hold: every index between the last written index and
                                        // this one gets the previous value. When two samples map
                                        // to the same index, the later one wins.
                                        for (int j = ioff + 1; j < itick; j++)
                                        {
                                            sensItemData[j] = lastValue;
                                        }
                                        lastValue = sensItemData[itick] = multiFloatItem.Values[i, ind];
                                        ioff = itick;
                                    }
                                }

                                // Stored by column index, so a later Temperature item using the
                                // same index replaces the earlier array.
                                sensData[ind] = sensItemData;
                            }
                        }
                    }
                }
            }

            #endregion

            // Rows are replaced only when exactly five TTF values were loaded. If the file held
            // two valid TTF strings, the list has ten entries and the placeholders are written
            // unchanged.
            if (TTFInfo.Count == MaxNumTTFInfoItems)
            {
                
                // Empty entries are kept so the blank separator rows survive the Join below.
                string[] rows = attributes.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

                int numRows = rows.Count();

                for (int i = 0; i < numRows; i++)
                {
                    // The date and cal-date rows are found by their own placeholder text. The
                    // time, wafer type and S/N rows are found by the label on the row above, and
                    // the bound check keeps i + 1 inside the array.
                    if (rows[i].StartsWith("2012/03/27")) // date
                    {
                        rows[i] = TTFInfo[3];
                    }
                    else if (rows[i].StartsWith("*Time") && i < numRows - 1) // time
                    {
                        rows[i + 1] = TTFInfo[4];
                    }
                    else if (rows[i].StartsWith("*Wafer Type") && i < numRows - 1) // Wafer type
                    {
                        rows[i + 1] = TTFInfo[2];
                    }
                    else if (rows[i].StartsWith("*Wafer S/N") && i < numRows - 1) // wafer S/N
                    {
                        rows[i + 1] = TTFInfo[0];
                    }
                    else if (rows[i].StartsWith("2012/1/01")) // resistance cal date
                    {
                        rows[i] = TTFInfo[1];
                    }
                }

                attributes = string.Join(Environment.NewLine, rows.ToArray());
            }

            using (StreamWriter writer = new StreamWriter(fileName))
            {
                writer.WriteLine(attributes);

                // Reused for every row; all 16 slots are overwritten before the statistics are
                // taken.
                float[] allData = new float[16];

                if (numTicks > 0)
                {
                    for (int i = 0; i < numTicks; i++)
                    {
                        // Elapsed seconds from the earliest sample; for example, row 3 prints
                        // 1.500.
                        writer.Write("{0:F3}\t", i * 0.5);

                        for (int j = 0; j < 16; j++)
                        {
                            // Columns not filled by a Temperature subitem are written as zero.
                            allData[j] = sensData[j] != null ? sensData[j][i] : 0f;
                            writer.Write("{0:F6}\t", allData[j]);
                        }

                        // Statistics cover all 16 columns, including the zeros written for
                        // unmapped columns.
                        float min = allData.Min();
                        float max = allData.Max();
                        float mean = allData.Average();
                        writer.Write("{0:F6}\t", min); // Min
                        writer.Write("{0:F6}\t", max); // Max 
                        writer.Write("{0:F6}\t", mean); // Mean            
                        writer.Write("{0:F6}\t", max - min); // Range    
                        // AvgMean and AvgRng repeat the row's Mean and Range; no running average
                        // is kept.
                        writer.Write("{0:F6}\t", mean); // AvgMean
                        writer.Write("{0:F6}\t", max - min); // AvgRng
                        // Window is a constant and ends the row with no trailing tab.
                        writer.Write("2.000000"); // Window

                        writer.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Writes every loaded subitem column to a CSV file on a grid of tickInterval DateTime
        /// ticks. It uses the same span and sample-and-hold fill as the Sensarray export, but with
        /// no Temperature filter, no fixed column count and no statistics. tickInterval must be
        /// positive. Zero throws DivideByZeroException when there is a span, and a negative value
        /// gives no rows and an empty header line.
        /// </summary>
        public void ExportToCSV(string fileName, long tickInterval)
        {
            
            List<string> itemNames = new List<string>();
            List<float[]> itemData = new List<float[]>();

            long startTime = long.MaxValue;
            long endTime = long.MinValue;
            int numTicks = -1;

            foreach (var item in multiFloatDataItems)
            {
                if (item.Count > 0) // if there is data in this item
                {
                    startTime = Math.Min(startTime, item.Times[0]);
                    endTime = Math.Max(endTime, item.Times[item.Count - 1]);
                }
            }

            if (endTime > startTime)
            {
                // For example, a 2 s span with a tickInterval of 10,000,000 (1 s) gives 2 rows.
                numTicks = (int)((endTime - startTime) / tickInterval);
            }

            #region Save data
            if (numTicks > 0)
            {
                foreach (var item in multiFloatDataItems)
                {
                    // Empty items get no column.
                    if (item.Count == 0)
                    {
                        continue;
                    }

                    foreach (var subItem in item.Subitems)
                    {
                        foreach (int ind in subItem.ParentIndexes)
                        {
                            float[] sensItemData = new float[numTicks];
                            // Always 0 after the clamp, as in the Sensarray export.
                            int ioff = (int)((item.Times[0] - startTime) / tickInterval);

                            if (ioff > 0)
                            {
                                ioff = 0;
                            }

                            int itick = 0;
                            float lastValue = sensItemData[ioff] = item.Values[0, ind];

                            for (int i = 0; i < item.Count; i++)
                            {
                                // Same truncating index as the Sensarray export; samples at or
                                // past numTicks are dropped.
                                itick = (int)Math.Round((double)((item.Times[i] - startTime) / tickInterval));
                                if (itick < numTicks)
                                {
                                    for (int j = ioff + 1; j < itick; j++)
                                    {
                                        sensItemData[j] = lastValue;
                                    }
                                    lastValue = sensItemData[itick] = item.Values[i, ind];
                                    ioff = itick;
                                }
                            }

                            // When a subitem spans several columns, the Values index is added to
                            // tell them apart, as in "Name [3] | Sub".
                            if (subItem.ParentIndexes.Count > 1)
                            {
                                itemNames.Add(string.Format("{0} [{2}] | {1}", item.Name, subItem.Name, ind));
                            }
                            else
                            {
                                itemNames.Add(string.Format("{0} | {1}", item.Name, subItem.Name));
                            }

                            itemData.Add(sensItemData);
                        }
                    }
                }
            }

            #endregion

            var itemsArray = itemNames.ToArray();
            var itemArray = itemData.ToArray();
            // Sorts the names with the default string comparer and moves the data arrays along
            // with them, so each column keeps its own values.
            Array.Sort(itemsArray, itemArray);

            using (StreamWriter writer = new StreamWriter(fileName))
            {
                // Header line: the names joined by commas, with no trailing comma.
                for (int i = 0; i < itemsArray.Length; i++)
                {
                    writer.Write(itemsArray[i]);

                    if (i != itemsArray.Length - 1)
                    {
                        writer.Write(",");
                    }
                }

                writer.WriteLine();
                
                if (numTicks > 0)
                {
                    for (int i = 0; i < numTicks; i++)
                    {
                        for (int j = 0; j < itemsArray.Length; j++)
                        {
                            // Two decimals per value, with no comma after the last column.
                            writer.Write("{0:F2}", itemArray[j][i]);
                            if (j != itemsArray.Length - 1)
                            {
                                writer.Write(",");
                            }
                        }

                        writer.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Reads a stream of records, each starting with an Int32 type code, until the end of the
        /// file. An info record creates one MultiFloatGraphItem with its subitems and registers it
        /// by ID. A data record appends one timestamp and one float per subitem to the item with
        /// that ID. Items are added to MultiFloatDataItems without clearing it, so loading a second
        /// file adds to the first; TTFInfo is cleared on each call.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            FileStream fileStream = null;

            reader = null;

            Dictionary<int, DataAcquisitionManager.ItemInfo> itemInfos = new Dictionary<int, DataAcquisitionManager.ItemInfo>();
            Dictionary<int, MultiFloatGraphItem> itemStreams = new Dictionary<int, MultiFloatGraphItem>();

            TTFInfo.Clear();

            try
            {
                fileStream = File.OpenRead(fileName);

                reader = new BinaryReader(fileStream);
                
                // Loops until a read passes the end of the file. The EndOfStreamException it
                // throws is caught and ends the load quietly, so a record cut short at the end is
                // dropped.
                while (true)
                {
                    // A code matching neither record type consumes only these four bytes, and the
                    // next Int32 is read as a new type code.
                    int itemType = reader.ReadInt32();

                    if (itemType == DataAcquisitionManager.ItemInfo.InfoType)
                    {
                        DataAcquisitionManager.ItemInfo info = new DataAcquisitionManager.ItemInfo()
                        {
                            Names = new List<string>(),
                        };

                        info.ID = reader.ReadInt32();
                        // Count of the strings that follow, including any TTF info string.
                        int numItems = reader.ReadInt32();
                        info.Name = reader.ReadString();
                        info.MinAxis = reader.ReadSingle();
                        info.MaxAxis = reader.ReadSingle();

                        for (int i = 0; i < numItems; i++)
                        {
                            string itemName = reader.ReadString();
                            // A string with this prefix carries the TTF values separated by ';'
                            // and does not become a subitem.
                            if (itemName != null && itemName.StartsWith("***TTFINFO***"))
                            {
                                // Empty fields are dropped, so "***TTFINFO***;a;;b" yields three
                                // parts. Only with exactly six parts are the five after the key
                                // appended.
                                string[] splt = itemName.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
                                if (splt != null && splt.Count() == MaxNumTTFInfoItems + 1) // +1 - first item is a key
                                {
                                    for (int j = 1; j < splt.Count(); j++)
                                    {
                                        TTFInfo.Add(splt[j]);
                                    }
                                }
                            }
                            else
                            {
                                info.Names.Add(itemName);
                            }
                        }

                        // Recounted so the TTF string does not produce an extra subitem.
                        numItems = info.Names.Count;

                        // Dictionary.Add throws ArgumentException on a repeated ID. That exception
                        // is not caught here, though the finally block still closes the file.
                        itemInfos.Add(info.ID, info);

                        MultiFloatGraphItem mfItem = new MultiFloatGraphItem(numItems);
                        mfItem.Name = info.Name;

                        for (int i = 0; i < numItems; i++)
                        {
                            var subitems = mfItem.Subitems;
                            var subitem = new MultiFloatSubGraphItem(i);
                            subitem.Name = info.Names[i];
                            // Every subitem gets the same fixed height and color, and the axis
                            // range from its info record.
                            subitem.DisplayHeight = 60; // 60 pixels high
                            subitem.MinAxisValue = info.MinAxis;
                            subitem.MaxAxisValue = info.MaxAxis;
                            GraphColor.FromRgb(subitem, 130, 213, 110);
                            subitems.Add(subitem);
                        }

                        itemStreams.Add(info.ID, mfItem);
                        multiFloatDataItems.Add(mfItem);
                    }
                    else if (itemType == DataAcquisitionManager.ItemInfo.MultiItemType)
                    {
                        // Each data record carries its own subitem count, and the values are
                        // passed to Append as read.
                        int itemID = reader.ReadInt32();
                        int numSubItems = reader.ReadInt32();
                        long ticks = reader.ReadInt64();
                        float[] values = new float[numSubItems];

                        for (int i = 0; i < numSubItems; i++)
                        {
                            values[i] = reader.ReadSingle();
                        }

                        // A data record whose ID has no earlier info record throws
                        // KeyNotFoundException, which is not caught here.
                        itemStreams[itemID].Append(ticks, values);
                    }
                }

            }
            catch (EndOfStreamException)
            {
            }
            finally
            {
                // Closing the reader also closes fileStream, and closing it again below has no
                // further effect.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
        }

        

        
    }
}
