/*
 * Static helpers for the data model. They build zero-padded time and date text and file names from
 * it, check tolerance bands and time windows, and do plate position and grid rotation index math.
 * They also look up values in sampled data by nearest neighbour or by a straight line, and split
 * CSV fields. CSV splitting is three steps: CSVPreSplitLine swaps each quoted span for a Guid and
 * records it in a Hashtable, the caller splits on commas, and CSVPostSplitLine puts the quoted
 * text back, as ParseCommaDelimitedStringToIntArray does. The only state is the static Z stage
 * position, whose setter also caches its "z"-prefixed text for ZStagePos.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Pelmemex.VelnoRia.Common
{
    public class Utilities
    {
        /// <summary>
        /// Chooses which clock text ComposeFileName inserts between prefix and postfix; STAMP_NONE
        /// inserts nothing.
        /// </summary>
        public enum eTimeStamp
        {
            STAMP_TIME,
            STAMP_DATE,
            STAMP_DATETIME,
            STAMP_NONE
        }

        /// <summary>
        /// Shared by every caller in the process; write it only through ZCurrentStagePos so
        /// m_StrZStagePos stays in step with it.
        /// </summary>
        static double m_dZCurrentStagePos = 0;
        /// <summary>
        /// Empty until the first assignment to ZCurrentStagePos.
        /// </summary>
        static string m_StrZStagePos = "";
        public Utilities() { }

        /// <summary>
        /// Splits a second count into zero-padded hh:mm:ss, e.g. 3725 gives 5 seconds and 62
        /// minutes, which become 1 hour 2 minutes, so "01:02:05". Hours do not wrap at 24, and
        /// padding adds only one leading zero, so 360000 seconds print as "100:00:00".
        /// </summary>
        public static string ConvertToTimeString(int iSeconds)
        {
            int iSec = 0;
            int iMin = 0;
            int iHour = 0;
            iSec = iSeconds % 60;
            int iMinutes = iSeconds / 60;
            if (iMinutes > 59)	// minutes over a hour
            {
                iHour = iMinutes / 60;
            }
            iMin = iMinutes % 60;

            string strTime = (iHour < 10 ? "0" + iHour.ToString() : iHour.ToString()) + ":";
            strTime = strTime + (iMin < 10 ? "0" + iMin.ToString() : iMin.ToString()) + ":";
            strTime += (iSec < 10 ? "0" + iSec.ToString() : iSec.ToString());

            return strTime;
        }

        /// <summary>
        /// Current local time as six digits HHmmss with no separators, using the 24-hour Hour
        /// property, e.g. 9:05:03 gives "090503".
        /// </summary>
        public static string GetTime()
        {
            string strTime = "";
            DateTime DateTimeNow = System.DateTime.Now;

            int hour = DateTimeNow.Hour;
            int minute = DateTimeNow.Minute;
            int second = DateTimeNow.Second;

            strTime = (hour < 10 ? "0" + hour.ToString() : hour.ToString());
            strTime += (minute < 10 ? "0" + minute.ToString() : minute.ToString());
            strTime += (second < 10 ? "0" + second.ToString() : second.ToString());

            return strTime;
        }

        /// <summary>
        /// Current local date as two-digit month, two-digit day, then the year digits with no
        /// separator, e.g. month 3 and day 7 give "0307" followed by the year.
        /// </summary>
        public static string GetDate()
        {
            string strDate = "";
            DateTime DateTimeNow = System.DateTime.Now;

            int year = DateTimeNow.Year;
            int month = DateTimeNow.Month;
            int day = DateTimeNow.Day;

            strDate = (month < 10 ? "0" + month.ToString() : month.ToString());
            strDate += (day < 10 ? "0" + day.ToString() : day.ToString());
            strDate += year.ToString();
            return strDate;
        }

        /// <summary>
        /// Joins date and time with an underscore, unlike the STAMP_DATETIME stamp in
        /// ComposeFileName, which uses a hyphen.
        /// </summary>
        public static string GetDateTime()
        {
            return Utilities.GetDate() + "_" + Utilities.GetTime();
        }
        /// <summary>
        /// Builds Prefix_Stamp_Postfix.Extension and skips the underscore for a null or empty
        /// prefix or postfix, e.g. "Run", "A", "csv" with STAMP_TIME at 14:30:05 gives
        /// "Run_143005_A.csv". With STAMP_NONE and both parts present, the two underscores end up
        /// adjacent ("Run__A.csv").
        /// </summary>
        public static string ComposeFileName(string strPrefix, string strPostfix, string strFileExtension, eTimeStamp timeStamp)
        {
            string strFilename = "";	// Composing Prefix + Date_Time + Postfix ( Sample.txt )

            if (strPrefix != null && 0 < strPrefix.Length)
            {
                strFilename = strPrefix;
                strFilename += "_";
            }

            switch (timeStamp)
            {
                case eTimeStamp.STAMP_TIME:
                    strFilename += Utilities.GetTime();
                    break;
                case eTimeStamp.STAMP_DATE:
                    strFilename += Utilities.GetDate();
                    break;
                case eTimeStamp.STAMP_DATETIME:
                    strFilename += Utilities.GetDate();
                    strFilename += '-';
                    strFilename += Utilities.GetTime();
                    break;
                case eTimeStamp.STAMP_NONE:
                    break;
            }

            if (strPostfix != null && 0 < strPostfix.Length)
            {
                strFilename += "_";
                strFilename += strPostfix;
            }

            // Only null skips the extension; an empty string still appends a lone '.'.
            if (strFileExtension != null)
            {
                strFilename += "." + strFileExtension;
            }

            return strFilename;
        }

        /// <summary>
        /// Inclusive band check; Max and Min make the sign of fMargin irrelevant, so reference 95
        /// with margin 0.5 or -0.5 accepts 94.5 through 95.5.
        /// </summary>
        public static bool CompareTemperature(float fTemperatureReference, float fTemperatureMeasure, float fMargin)
        {
            float fUpperBound = Math.Max(fTemperatureReference + fMargin, fTemperatureReference - fMargin);
            float fLowerBound = Math.Min(fTemperatureReference + fMargin, fTemperatureReference - fMargin);

            if (fTemperatureMeasure >= fLowerBound && fTemperatureMeasure <= fUpperBound)
                return true;

            return false;
        }

        /// <summary>
        /// True when secondTime is less than iMiniSecond milliseconds after firstTime. The span is
        /// signed, so a secondTime earlier than firstTime passes for any non-negative limit, and a
        /// span exactly equal to the limit fails.
        /// </summary>
        public static bool CheckTimeInRange(DateTime firstTime, DateTime secondTime, int iMiniSecond)
        {
            if ((secondTime - firstTime).TotalMilliseconds < iMiniSecond)
                return true;

            return false;
        }

        /// <summary>
        /// Static, so the position is process-wide; setting it also rebuilds the cached text, e.g.
        /// 12.5 gives "z12.5", with the decimal separator of the current culture as double.ToString
        /// uses it.
        /// </summary>
        public static double ZCurrentStagePos
        {
            get
            {
                return m_dZCurrentStagePos;
            }
            set
            {
                m_dZCurrentStagePos = value;
                m_StrZStagePos = "z" + m_dZCurrentStagePos.ToString();
            }
        }

        /// <summary>
        /// Read-only view of the text cached by the ZCurrentStagePos setter; empty before the first
        /// set.
        /// </summary>
        public static string ZStagePos
        {
            get
            {
                return m_StrZStagePos;
            }
        }

        /// <summary>
        /// Fills parsed_data with one int per comma-separated field and returns the count, e.g.
        /// "4,8,15" gives {4,8,15} and 3. Null or empty input returns 0 and leaves parsed_data
        /// untouched. Convert.ToInt32 throws FormatException on a non-numeric or empty field such
        /// as the middle of "1,,2", and nothing here catches it.
        /// </summary>
        public static int ParseCommaDelimitedStringToIntArray(string strData, ref int[] parsed_data)
        {
            if (strData == null)
                return 0;
            else if (strData.Length < 1)
                return 0;
            char[] tokens = { ',' };

            Hashtable htGuids = new Hashtable();
            // Quoted fields are swapped for Guids before the split so commas inside quotes do not
            // break them; the same Hashtable must reach CSVPostSplitLine to restore them.
            strData = CSVPreSplitLine(strData, htGuids);
            string[] arStrParsed = strData.Split(tokens);
            CSVPostSplitLine(arStrParsed, htGuids);

            if (arStrParsed == null)
                return 0;
            else if (arStrParsed.Length < 1)
                return 0;

            // A new array replaces whatever the caller passed in.
            parsed_data = new int[arStrParsed.Length];
            for (int k = 0; k < arStrParsed.Length; k++)
            {
                parsed_data[k] = Convert.ToInt32(arStrParsed[k]);
            }

            return arStrParsed.Length;
        }

        /// <summary>
        /// Letter (either case) then number, both 1-based. Example: "B12" gives row 2, column 12. A non-numeric
        /// tail is caught and returns false with -1 left in both outputs.
        /// </summary>
        public static bool ParsePlatePosition(string szPosition, out int nRow, out int nColumn)
        {
            nRow = nColumn = -1;
            if (string.IsNullOrEmpty(szPosition) || szPosition.Length < 2)
                return false;
            try
            {
                char[] tokens = szPosition.ToCharArray();
                string szNumber = "";
                for (int i = 1; i < tokens.Length; i++)
                    szNumber += Convert.ToString(tokens[i]);
                // Letter offset from 'A' plus one, case-insensitive, so 'B' or 'b' gives 2. The
                // row is stored before the column is converted, so when that conversion throws,
                // false is returned with this row value still in nRow.
                nRow = Convert.ToInt32(char.ToUpper(tokens[0]) - 'A') + 1;
                nColumn = Convert.ToInt32(szNumber);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Estimates y at x from samples that need not be sorted, giving either the y of the
        /// nearest sample or a straight line through two samples. interpolation_method applies
        /// strictly inside the sample range and extrapolation_method outside it. Returns false only
        /// when numData is below 1, leaving y unchanged.
        /// </summary>
        public static bool GetApproximationAtX(double[] xData, double[] yData, int numData, eApproximationMethod interpolation_method, eApproximationMethod extrapolation_method, double x, ref double y)
        {
            if (numData < 1)
                return false;

            int i = 0, j = 0;
            int nearestIndex = i;
            int largestIndex = j;
            int smallestIndex = j;
            // One pass records the sample nearest to x, with the first one winning ties, and the
            // indices of the smallest and largest x.
            for (i = 0; i < numData; i++)
            {
                if (Math.Abs(xData[i] - x) < Math.Abs(xData[nearestIndex] - x))
                    nearestIndex = i;

                if (xData[i] > xData[largestIndex])
                    largestIndex = i;
                if (xData[i] < xData[smallestIndex])
                    smallestIndex = i;
            }

            // Nearest-neighbour answer for an exact hit, a single sample, or a side of the range
            // whose method is NearestNeighbor; every other case falls through to the line formula.
            if (xData[nearestIndex] == x
                || numData < 2
                || (x < xData[smallestIndex] && extrapolation_method == eApproximationMethod.NearestNeighbor)
                || (x > xData[largestIndex] && extrapolation_method == eApproximationMethod.NearestNeighbor)
                || (x > xData[smallestIndex] && x < xData[largestIndex] && interpolation_method == eApproximationMethod.NearestNeighbor))
            {
                y = yData[nearestIndex];
                return true;
            }

            // Placeholders only; each branch below overwrites both points.
            double x1 = x, y1 = y;
            double x2 = x, y2 = y;
            int SearchIndex;
            // Below the range the line runs through the smallest x and the next smallest.
            // SearchIndex starts at an index other than smallestIndex, which exists because
            // numData is at least 2 here, and the loop keeps the smallest x other than
            // smallestIndex.
            if (x < xData[smallestIndex])
            {
                x1 = xData[smallestIndex];
                y1 = yData[smallestIndex];

                if (smallestIndex > 0)
                    SearchIndex = smallestIndex - 1;
                else
                    SearchIndex = 1;
                for (i = 0; i < numData; i++)
                {
                    if (i != smallestIndex && xData[SearchIndex] - x > xData[i] - x)
                        SearchIndex = i;
                }
                x2 = xData[SearchIndex];
                y2 = yData[SearchIndex];
            }
            else if (x > xData[largestIndex])
            {
                // Above the range the line runs through the largest x and the next largest, found
                // the same way from the top.
                x2 = xData[largestIndex];
                y2 = yData[largestIndex];

                if (largestIndex > 0)
                    SearchIndex = largestIndex - 1;
                else
                    SearchIndex = 1;
                for (i = 0; i < numData; i++)
                {
                    if (i != largestIndex && x - xData[SearchIndex] > x - xData[i])
                        SearchIndex = i;
                }
                x1 = xData[SearchIndex];
                y1 = yData[SearchIndex];
            }
            else
            {
                // Inside the range x1 is the closest sample strictly below x and x2 the closest
                // strictly above. Both exist because x lies strictly between the smallest and
                // largest x and exact hits already returned.
                SearchIndex = -1;
                for (i = 0; i < numData; i++)
                {
                    if (x - xData[i] > 0)
                    {
                        if (SearchIndex < 0)
                            SearchIndex = i;
                        else
                        {
                            if (x - xData[SearchIndex] > x - xData[i])
                                SearchIndex = i;
                        }
                    }
                }
                x1 = xData[SearchIndex];
                y1 = yData[SearchIndex];

                SearchIndex = -1;
                for (i = 0; i < numData; i++)
                {
                    if (xData[i] - x > 0)
                    {
                        if (SearchIndex < 0)
                            SearchIndex = i;
                        else
                        {
                            if (xData[SearchIndex] - x > xData[i] - x)
                                SearchIndex = i;
                        }
                    }
                }
                x2 = xData[SearchIndex];
                y2 = yData[SearchIndex];
            }
            // Line through (x1,y1) and (x2,y2), e.g. xData {0,10,20} and yData {0,100,400}: x=15
            // gives 100 + 5*300/10 = 250, and x=25 uses (10,100) and (20,400) for 550. If the two
            // chosen samples share an x value the divisor is zero and the double result is
            // infinite or NaN.
            y = y1 + (x - x1) * (y2 - y1) / (x2 - x1);

            return true;
        }

        /// <summary>
        /// Maps a cell of an NumberOfXIndex by NumberOfYIndex grid to its cell after turning the
        /// grid by a multiple of 90 degrees, and returns the rotated grid size. E.g. 90 on a 3-by-2
        /// grid sends (0,0) to (1,0) in a 2-by-3 grid. Returns false and writes no ref output when
        /// the angle is not one of the four or an index is out of range.
        /// </summary>
        public static bool RotateCoordinateIndex(int xIndex, int yIndex, int NumberOfXIndex, int NumberOfYIndex, double dRotation
                    , ref int xRotatedIndex, ref int yRotatedIndex, ref int NumberOfRotatedXIndex, ref int NumberOfRotatedYIndex)
        {
            // Check dRotation is 0, 90, 180 or 270. If it is NOT, return false;
            int iRotation = (int)(dRotation + 0.5) % (360);
            // iRotation is dRotation rounded half up by adding 0.5 and truncating, then taken mod
            // 360: 89.6 and 450 both give 90, but -90 truncates to -89, a negative remainder that
            // falls through to false.
            switch (iRotation)
            {
                case 0:
                case 90:
                case 180:
                case 270:
                    if (xIndex < 0 || xIndex >= NumberOfXIndex)
                        return false;
                    if (yIndex < 0 || yIndex >= NumberOfYIndex)
                        return false;

                    if (iRotation == 0)
                    {
                        xRotatedIndex = xIndex;
                        yRotatedIndex = yIndex;

                        NumberOfRotatedXIndex = NumberOfXIndex;
                        NumberOfRotatedYIndex = NumberOfYIndex;
                    }
                    else if (iRotation == 90)
                    {
                        xRotatedIndex = NumberOfYIndex - 1 - yIndex;
                        yRotatedIndex = xIndex;

                        NumberOfRotatedXIndex = NumberOfYIndex;
                        NumberOfRotatedYIndex = NumberOfXIndex;
                    }
                    else if (iRotation == 180)
                    {
                        // Half turn: both axes are mirrored and the size is unchanged.
                        xRotatedIndex = NumberOfXIndex - 1 - xIndex;
                        yRotatedIndex = NumberOfYIndex - 1 - yIndex;

                        NumberOfRotatedXIndex = NumberOfXIndex;
                        NumberOfRotatedYIndex = NumberOfYIndex;
                    }
                    else // ( iRotation == 270 ) 
                    {
                        xRotatedIndex = yIndex;
                        yRotatedIndex = NumberOfXIndex - 1 - xIndex;

                        NumberOfRotatedXIndex = NumberOfYIndex;
                        NumberOfRotatedYIndex = NumberOfXIndex;
                    }
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match; a null or empty strName is never found, and items that are
        /// not strings are skipped.
        /// </summary>
        public static bool ContainString(ArrayList strNameList, string strName)
        {
            if (strNameList == null || strName == null || strName.Length < 1)
                return false;
            for (int i = 0; i < strNameList.Count; i++)
            {
                string strItemName = strNameList[i] as string;
                if (strItemName != null && strName == strItemName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule as the ArrayList overload for a typed list; null items are skipped.
        /// </summary>
        public static bool ContainString(List<string> strNameList, string strName)
        {
            if (strNameList == null || strName == null || strName.Length < 1)
                return false;
            for (int i = 0; i < strNameList.Count; i++)
            {
                string strItemName = strNameList[i];
                if (strItemName != null && strName == strItemName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each quoted span becomes a fresh GUID string, and the table maps that Guid to the text
        /// between the quotes. A quoted span ends at the first single quote after it; doubled
        /// quotes stay inside it.
        /// </summary>
        public static string CSVPreSplitLine(string line, Hashtable guidtable)
        {
            // Matches with fields inside double quotes
            string revLine = line;
            // Without a table the quoted text could not be restored later, so the line is returned
            // unchanged.
            if (guidtable == null)
                return revLine;
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("\"((?:[^\"]|\"\")*)\"");
            System.Text.RegularExpressions.MatchCollection mc = re.Matches(revLine, 0);
            for (int i = 0; i < mc.Count; i++)
            {
                // Group 1 is the text between the outer quotes, with doubled quotes still doubled;
                // CSVPostSplitLine halves them after restoring.
                if (mc[i].Groups.Count == 2)
                {
                    string full = mc[i].Value;
                    Guid guid = Guid.NewGuid();
                    // Guid.ToString() gives hex digits and hyphens with no comma or quote, so the
                    // replacement survives the comma split as one field. Replace swaps every
                    // occurrence of the full quoted text, so identical quoted spans all take this
                    // first Guid.
                    revLine = revLine.Replace(full, guid.ToString());
                    //Store the guid and the original in the table
                    guidtable[guid] = mc[i].Groups[1].Value;
                }
            }
            return revLine;
        }

        /// <summary>
        /// Restores fields split from a CSVPreSplitLine result with the same table, e.g. 1,"2,3",4
        /// becomes 1,&lt;guid&gt;,4, splits into three fields, and here the middle one becomes 2,3
        /// again. Only a field that is exactly a Guid is restored, so a field with text outside the
        /// quotes, such as x"a"y, keeps the Guid.
        /// </summary>
        public static void CSVPostSplitLine(string[] elements, Hashtable guidtable)
        {
            if (elements == null)
                return;
            if (guidtable == null)
                return;
            for (int i = 0; i < elements.Length; i++)
            {
                // After any restore, every non-null field, quoted or not, has each doubled quote
                // collapsed to one.
                if (elements[i] != null)
                {
                    IDictionaryEnumerator ide = guidtable.GetEnumerator();

                    while (ide.MoveNext())
                    {
                        if (ide.Key != null)
                        {
                            // Case-insensitive whole-field comparison against the text of each
                            // Guid key.
                            if (elements[i].ToUpper() == ide.Key.ToString().ToUpper())
                                elements[i] = ide.Value as string;
                        }

                    }
                    //"" -> "

                    elements[i] = elements[i].Replace("\"\"", "\"");

                }
            }
        }

        /// <summary>
        /// The field delimiter of the CSV files the data model reads and writes.
        /// </summary>
        public static string CSVDelimitor()
        {
            return ",";
        }

        /// <summary>
        /// A tagged name is "Name_TagID": the tag follows the last '_'. A name without '_' has no
        /// tag. Several tagged names in one name are separated by ';'.
        /// </summary>
        public static string ExtractNameFromSingleTaggedName(string strTaggedName)
        {
            if (strTaggedName == null)
                return null;
            // Splits at the last '_', so "Probe_A_12" gives the name "Probe_A"; a name with no '_'
            // is returned whole.
            int index = strTaggedName.LastIndexOf('_');
            return index < 0 ? strTaggedName : strTaggedName.Substring(0, index);
        }

        public static string ExtractTagIDFromSingleTaggedName(string strTaggedName)
        {
            if (strTaggedName == null)
                return null;
            // The tag is everything after the last '_': "Probe_A_12" gives "12", while "Probe" and
            // "Probe_" both give an empty string.
            int index = strTaggedName.LastIndexOf('_');
            return index < 0 ? string.Empty : strTaggedName.Substring(index + 1);
        }

        /// <summary>
        /// Always replaces both lists with new ones, empty for null input, and adds one name and
        /// one tag per ';' piece so the two lists stay index-aligned: "A_1; B_2" gives {A, B} and
        /// {1, 2}. An empty piece adds an empty name and an empty tag.
        /// </summary>
        public static void ExtractNamesAndTagIDs(string strTaggedNames, ref List<string> names, ref List<string> tagIDs)
        {
            names = new List<string>();
            tagIDs = new List<string>();
            if (strTaggedNames == null)
                return;
            foreach (string strTaggedName in strTaggedNames.Split(';'))
            {
                names.Add(ExtractNameFromSingleTaggedName(strTaggedName.Trim()));
                tagIDs.Add(ExtractTagIDFromSingleTaggedName(strTaggedName.Trim()));
            }
        }

        /// <summary>
        /// Version is the product version text (the assembly version when there is none); build is
        /// the assembly version's revision.
        /// </summary>
        public static void GetVersionAndBuild(string productVersion, Version assemblyVersion, out string version, out string build)
        {
            // ToString(3) keeps only major.minor.build, because the revision is reported
            // separately as build.
            version = string.IsNullOrEmpty(productVersion) ? assemblyVersion.ToString(3) : productVersion;
            build = assemblyVersion.Revision.ToString();
        }
    }
}
