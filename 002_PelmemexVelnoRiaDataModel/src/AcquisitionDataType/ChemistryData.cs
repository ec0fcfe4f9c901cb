using System;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.DataModel.AcquisitionDataType
{
    /// <summary>
    /// All state is static and shared by the whole process; each Add replaces the array reference,
    /// so references held to an earlier array do not see the new entry.
    /// </summary>
    public class ChemistryData
    {
        #region ChemData Members

        // These (3) variables need to be static. Every time a DyeObject was append to DyeArray, a new DyeArray obj was created and allocated.
        // These only need to be created once.... 
        public static Dye[] DyeArray;
        public static Quencher[] QuencherArray;
        public static ProbeType[] ProbeTypeArray;

        public static Detector[] DetectorArray;
        public static ActiveProbeType[] ActiveProbeTypeArray;
        public static Dye[] Appending_DyeArray;
        public static Quencher[] Appending_QuencherArray;
        public static ProbeType[] Appending_ProbeTypeArray;

        /// <summary>
        /// Given an already loaded static array of probe types, find the probe type
        /// per the supplied string (based on probe type names)
        /// </summary>
        /// <param name="strProbeTypeName">A string of probe type name. </param>
        /// <returns>Returns null if not found, else a valid ProbeType. </returns>
        public static ProbeType FindProbeType(string strProbeTypeName)
        {
            if (null == ProbeTypeArray)
            {
                return null;
            }

            for (int i = 0; i < ProbeTypeArray.Length; i++)
            {
                // The comparison ignores case, and the first entry that matches wins.
                if (0 == string.Compare(strProbeTypeName, ProbeTypeArray[i].Name, true))
                {
                    return ProbeTypeArray[i];
                }
            }
            return null;
        }

        /// <summary>
        /// fine the ProbeType with same name, by target intensity are different. 
        /// we ignore sample concentration.  
        /// </summary>
        /// <param name="default_pt">The probe type to compare with. </param>
        /// <returns>Returns null if not found, else a valid ProbeType. </returns>
        public static ProbeType FindProbeTypeWithDifferentTargetIntensity(ProbeType default_pt)
        {
            if (null == ProbeTypeArray)
            {
                return null;
            }

            for (int i = 0; i < ProbeTypeArray.Length; i++)
            {
                // This finds a same-named entry whose target intensity differs; sample
                // concentration is not compared. A null default_pt throws here.
                if ((0 == string.Compare(default_pt.Name, ProbeTypeArray[i].Name, true)) && (default_pt.dTargetInitialDesiredIntensity != ProbeTypeArray[i].dTargetInitialDesiredIntensity))
                {
                    return ProbeTypeArray[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Given an already loaded static array of quenchers, read current Assay Data and find index
        /// per the supplied string (based on Quencher names).
        /// </summary>
        /// <param name="strQuencherName">A string of quencher name. Ex. "None (FAM)". </param>
        /// <returns>Returns null if not found, else a valid quencher. </returns>
        public static Quencher FindQuencher(string strQuencherName)
        {
            if (null == QuencherArray)
            {
                return null;
            }

            for (int i = 0; i < QuencherArray.Length; i++)
            {
                if (0 == string.Compare(strQuencherName, QuencherArray[i].Name, true))
                {
                    return QuencherArray[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Append(Update) current ProbeType with supplied PT for presently
        /// opened Chem file.
        /// </summary>
        /// <param name="pt">ProbeType object to add. </param>
        /// <returns></returns>
        public static void AddProbeType(ProbeType pt)
        {
            // The array is rebuilt with one more slot on each add. ProbeTypeArray must not be null
            // here, though the Find methods allow null.
            ProbeType[] tPT = new ProbeType[ProbeTypeArray.Length + 1];

            //Step 1. copy old data;   
            for (int i = 0; i < ProbeTypeArray.Length; i++)
            {
                tPT[i] = ProbeTypeArray[i];
            }

            //Step 2. add new data
            tPT[ProbeTypeArray.Length] = pt;

            //Finish step 1 and 2
            ProbeTypeArray = tPT;

            //Step3. Before return, also add dye and quencher. 
            pt.ReporterDye = AddDyeIfNotExist(pt.ReporterDye);
            // The dye and quencher held by pt are replaced by the matching entries already loaded,
            // when there are any, so later lookups and pt share the same instances.
            pt.quencher = AddQuencherIfNotExist(pt.quencher);
        }

        /// <summary>
        /// Append(Update) current DyeArray with supplied Dye for presently
        /// opened Chem file. 
        /// </summary>
        /// <param name="dy">Dyeobject to add. </param>
        /// <returns></returns>
        public static Dye AddDyeIfNotExist(Dye dy)
        {
            int i;
            // A dye whose setup matches, as judged by Dye.HasSameSetup, is returned in place of
            // dy, so the caller must use the return value; a match leaves DyeArray and dy
            // unchanged.
            for (i = 0; i < DyeArray.Length; i++)
            {
                if (Dye.HasSameSetup(DyeArray[i], dy))
                {
                    return DyeArray[i];
                }
            }

            Dye[] newDys = new Dye[DyeArray.Length + 1];
            for (i = 0; i < DyeArray.Length; i++)
            {
                newDys[i] = DyeArray[i];
            }

            // In case two dye names are the same from different loaded chem.bsx files...
            // We need to rename the naming string...
            bool bNameExist = true;
            // Each pass tests strName against every existing name, case-insensitively; a match
            // sets the next candidate to the original name plus "-n". Ex. with "FAM" and "FAM-1"
            // present, the tries go "FAM", "FAM-1", "FAM-2", and "FAM-2" is kept.
            string strName = string.Copy(dy.Name);
            int n = 1;
            while (bNameExist)
            {
                bNameExist = false;
                for (int i1 = 0; i1 < DyeArray.Length; i1++)
                {
                    if (0 == string.Compare(DyeArray[i1].Name, strName, true))
                    {
                        bNameExist = true;
                    }
                }

                // Twiddle Dye name
                if (bNameExist)
                    strName = dy.Name + "-" + n.ToString();

                n++;

            }

            // Set new (potential) name
            dy.Name = strName;

            newDys[DyeArray.Length] = dy;

            DyeArray = newDys;
            return dy;
        }

        /// <summary>
        /// Append(Update) current QuencherArray wth supplied Quencher for presently
        /// opened Chem file 
        /// </summary>
        /// <param name="qu">Quencher object to add. </param>
        /// <returns></returns>
        public static Quencher AddQuencherIfNotExist(Quencher qu)
        {
            int i;
            for (i = 0; i < QuencherArray.Length; i++)
            {
                // Quenchers count as the same by name alone, case-insensitively, while dyes are
                // compared by setup.
                if (0 == string.Compare(QuencherArray[i].Name, qu.Name, true))
                {
                    return QuencherArray[i];
                }
            }

            Quencher[] newQus = new Quencher[QuencherArray.Length + 1];
            for (i = 0; i < QuencherArray.Length; i++)
            {
                newQus[i] = QuencherArray[i];
            }
            newQus[QuencherArray.Length] = qu;
            QuencherArray = newQus;
            return qu;
        }

        /// <summary>
        /// Given an already loaded static array of dyes, read current Assay Data and find index
        /// per the supplied string (based on Dye names)
        /// </summary>
        /// <param name="strDyeName">A string of dye name. Ex. "6FAM". </param>
        /// <returns>Returns null if not found, else a valid Dye. </returns>
        public static Dye FindDye(string strDyeName)
        {
            if (null == DyeArray)
            {
                return null;
            }

            for (int i = 0; i < DyeArray.Length; i++)
            {
                if (0 == string.Compare(strDyeName, DyeArray[i].Name, true))
                {
                    return DyeArray[i];
                }
            }
            return null;
        }

        public static Dye FindDyeWithDifferentExpoRatio(Dye dy)
        {
            if (null == DyeArray)
            {
                return null;
            }

            for (int i = 0; i < DyeArray.Length; i++)
            {
                // This finds a same-named dye whose 60-to-20 exposure ratio differs. Values are
                // compared with exact double inequality.
                if ((String.Compare(dy.Name, DyeArray[i].Name, true) == 0) && (dy.d60To20ExposureRatio != DyeArray[i].d60To20ExposureRatio))
                {
                    return DyeArray[i];
                }
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// ActiveProbeType define the mapping between probe set to selected exposure time. 
    /// </summary>
    public class ActiveProbeType
    {
        /// <summary>
        /// One probe type is paired with the exposure time chosen for it.
        /// </summary>
        public ProbeType probeType;
        public double dExposureTimeInSec;
        public ActiveProbeType()
        {
            // An exposure time of zero means none has been set yet.
            dExposureTimeInSec = 0;
        }
    }
}
