/*
 * Builds and stores per-well gain calibrations for a chip run. GetChipCalibrationBySubArrayScan
 * derives a system calibration and then a chip calibration for the run's first reporter dye
 * through ChipCalibration. GetSystemCalibration fits a system calibration for the passive
 * reference and for each reporter dye, pairing each with its chip calibration by barcode and dye
 * wavelengths. The static helpers save and load calibration objects with BinaryFormatter,
 * restricting the types loaded through a binder. They also copy a system's calibration database
 * into a chip run's Data folder and read it back, checking the system ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.DataModel;
using System.Windows.Forms;
using Pelmemex.VelnoRia;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using Pelmemex.VelnoRia.DataModel.SystemCalibrations;



namespace Pelmemex.VelnoRia.DataModel.SystemCalibrations
{
    public class OpticalUniformityCorrection
    {
        /// <summary>
        /// Returns null when ChipCalibration cannot initialise from the chip run's folder, or when
        /// either calibration step yields null. On success the result is stamped with the run's
        /// system ID, start time and barcode.
        /// </summary>
        public GainAtColor GetChipCalibrationBySubArrayScan(ChipRun objChipRun, C2D2DBoxData cData)
        {
            string chip_barcode = objChipRun.Barcode;
            string ChipRunPath = Path.GetDirectoryName(objChipRun.Filename);
            // Only the first probe type's reporter dye is calibrated here, so a run with several
            // probe types gets a calibration for that dye alone.
            Dye objPRDye = objChipRun.probeTypeArray[0].ReporterDye;
            ArrayList imageList = objChipRun.ImageDataArrayList;


            ChipCalibration objCalib = new ChipCalibration();

            bool result = objCalib.Init(ChipRunPath);
            if (result == false)
            {
                return null;
            }
            //Get the system calibration information.
            GainAtColor gacSystemCalibration = objCalib.GetScanSystemCals(objPRDye, cData, imageList);
            if (gacSystemCalibration == null)
            {
                return null;
            }
            //In ChipCalibration, get next available matching chipCalibration.
            //if the first scan is different from the previous chips scan,
            //write it to the .gacdb.
            GainAtColor gacCal = objCalib.GetChipCalibration(objPRDye, cData, imageList, gacSystemCalibration);
            if (gacCal == null)
            {
                return null;
            }
            gacCal.SystemID = objChipRun.SystemID;
            gacCal.AcqTime = objChipRun.StartTime;
            gacCal.Barcode = objChipRun.Barcode;

            return gacCal;
        }

        /// <summary>
        /// Returns one calibration per colour: the passive reference first, then each reporter in
        /// probeTypeArray order. It returns null for the whole list as soon as any dye lacks a
        /// matching chip calibration or its fit fails.
        /// </summary>
        public List<GainAtColor> GetSystemCalibration(ChipRun objChipRun, C2D2DBoxData cData, List<GainAtColor> lChipCals)
        {
            List<GainAtColor> lSysCal = new List<GainAtColor>();
            string chip_barcode = objChipRun.Barcode;
            string ChipRunPath = Path.GetDirectoryName(objChipRun.Filename);
            ArrayList imageList = objChipRun.ImageDataArrayList;
            SystemCalibration objCalib = new SystemCalibration();

            // Each scan takes one image per colour, with the passive reference plus each reporter.
            // Images are therefore interleaved by scan: with 2 probe types cn is 3, 30 images give
            // 10 scans, and colour 2 of scan 4 is image 4*3+2 = 14. Integer division drops any
            // incomplete final scan.
            int cn = objChipRun.probeTypeArray.Length + 1;
            //local reference image
            int scanNumber = objChipRun.ImageDataArrayList.Count / cn;
            int xsn = objChipRun.chipDefinition.sampleContainer.iNumberOfWells;
            int ysn = objChipRun.chipDefinition.reagentContainer.iNumberOfWells;

            // The chamber size is converted from physical units to pixels by dividing by the
            // camera's pixel resolution, separately for each axis.
            double chamber_size_x = objChipRun.chipDefinition.CamberInformation.ChamberSize.dX / objChipRun.CCDCamera.PixelResolution.X;
            double chamber_size_y = objChipRun.chipDefinition.CamberInformation.ChamberSize.dY / objChipRun.CCDCamera.PixelResolution.Y;

            //try converting sample to reagent
            if (objChipRun.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                // Under MatrixColumn mapping the well grid is transposed: the x extent uses
                // reagent wells and the y extent uses sample wells.
                xsn = objChipRun.chipDefinition.reagentContainer.iNumberOfWells;
                ysn = objChipRun.chipDefinition.sampleContainer.iNumberOfWells;
            }

            int color_indx;
            Dye dye;
            GainAtColor gacSystemCal;
            GainAtColor matchinggacCal = null;

            //*****************  Passive Reference ***************
            dye = objChipRun.PassiveReferenceDye;
            // The passive reference occupies colour slot 0, and reporters take slots 1 to n in the
            // loop below. These indexes select images and cData planes and must match the
            // acquisition order.
            color_indx = 0; //first
            matchinggacCal = GetMatchingGAC(dye, chip_barcode, lChipCals);
            if (matchinggacCal == null) return null;

            gacSystemCal = objCalib.GetSystemCalibration(dye, cData, color_indx, cn, scanNumber, xsn, ysn, chamber_size_x, chamber_size_y, imageList,matchinggacCal);
            if (gacSystemCal == null) return null;
            gacSystemCal.SystemID = objChipRun.SystemID;
            gacSystemCal.AcqTime = objChipRun.StartTime;
            gacSystemCal.Barcode = objChipRun.Barcode;
            lSysCal.Add(gacSystemCal);

            //Scan through probetype to calculate each system calibration
            int i = 1;
            foreach (ProbeType pt in objChipRun.probeTypeArray)
            {
                dye = pt.ReporterDye;
                matchinggacCal = GetMatchingGAC(dye, chip_barcode, lChipCals);
                if (matchinggacCal == null) return null;

                gacSystemCal = objCalib.GetSystemCalibration(dye, cData, i, cn, scanNumber, xsn, ysn, chamber_size_x, chamber_size_y, imageList,matchinggacCal);
                if (gacSystemCal == null) return null;
                gacSystemCal.SystemID = objChipRun.SystemID;
                gacSystemCal.AcqTime = objChipRun.StartTime;
                gacSystemCal.Barcode = objChipRun.Barcode;
                lSysCal.Add(gacSystemCal);
                i++;
            }
            return lSysCal;
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file. A SerializationException is written to the
        /// console and returns false; other exceptions propagate. The stream is closed in every
        /// case.
        /// </summary>
        static public bool SaveCals(string filename, Object l_cals)
        {
            FileStream fs = new FileStream(filename, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            bool retVal = true;
            try
            {
                formatter.Serialize(fs, l_cals);

            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                System.Console.WriteLine("Failed to serialize. Reason: " + e.Message);
                retVal = false;
            }
            finally
            {
                fs.Close();
            }
            return retVal;
        }

        /// <summary>
        /// A missing file, a failure to open it, or a SerializationException all return null, and
        /// the last also writes a console message. The caller must cast the result and check it.
        /// </summary>
        static public Object OpenCals(string filename)
        {
            Object l_cals = null;
            FileStream fs = null;
            try
            {
                if (File.Exists(filename))
                {
                    fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                }
            }
            catch
            {
                fs = null;
            }

            if (fs == null) return null;
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // The binder throws SerializationException for any type it rejects. That is caught
                // below, so data naming a disallowed type make OpenCals return null.
                formatter.Binder = new CalibrationTypeBinder();
                l_cals = formatter.Deserialize(fs);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                System.Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
                l_cals = null;
            }
            finally
            {
                fs.Close();
            }

            return l_cals;
        }

        // Restricts deserialized types to the application's own assemblies and plain framework data types.
        private sealed class CalibrationTypeBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the type from the names stored in the stream without throwing. A name that
            /// cannot be resolved is treated like a disallowed type.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowedType(type))
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }

            /// <summary>
            /// Arrays are judged by their element type, so int[] passes because Int32 is in System.
            /// Delegate types are refused. Every generic argument must pass, and the generic type
            /// itself is then checked like any other. Types from assemblies outside the global
            /// assembly cache pass, while cached ones pass only in the four listed namespaces. For
            /// example, List&lt;T&gt; passes if T does, and Hashtable passes.
            /// </summary>
            private static bool IsAllowedType(Type type)
            {
                if (type.IsArray)
                    return IsAllowedType(type.GetElementType());
                if (typeof(Delegate).IsAssignableFrom(type) || type.FullName == "System.DelegateSerializationHolder")
                    return false;
                if (type.IsGenericType)
                {
                    foreach (Type arg in type.GetGenericArguments())
                    {
                        if (!IsAllowedType(arg))
                            return false;
                    }
                }
                if (!type.Assembly.GlobalAssemblyCache)
                    return true;
                string ns = type.Namespace;
                return ns == "System" || ns == "System.Collections" || ns == "System.Collections.Generic" || ns == "System.Drawing";
            }
        }




        /// <summary>
        /// Copies the system's calibration database file from the configuration folder into the
        /// chip run's Data folder, overwriting any copy there. When either the source file or the
        /// Data folder is missing it does nothing, and IO errors reach the caller.
        /// </summary>
        static public void CopySystemCalsToChipRun(string system_id, string chiprun_dirname)
        {
            //Get last used system calibration in the system file.
            string sys_dir = Common.XML_FILE_PATH.ConfigPrefixPath;
            string src_filename = Path.Combine(sys_dir, system_id) + ".scfdb";
            try
            {
                if (File.Exists(src_filename))
                {
                    string dest_dir = Path.Combine(chiprun_dirname, "Data");
                    if (Directory.Exists(dest_dir))
                    {
                        string dest_file = Path.Combine(dest_dir, system_id) + ".scfdb";
                        File.Copy(src_filename, dest_file, true);
                    }
                }


            }
            catch (Exception e)
            {
                throw e;
            }

            return;
        }

        //Reads the file ChipRunPath\Data\<system_id>.scfdb
        static public SystemCalibrationDB GetMySystemDB(string chipRunPath, string systemID)
        {

            // Returns null when no system ID is given, when the file is missing or unreadable,
            // when it holds another type, or when its stored SystemID differs from the one asked
            // for.
            if (String.IsNullOrEmpty(systemID))
                return null;

            string path = Path.Combine(chipRunPath, "Data");
            path = Path.Combine(path, systemID) + ".scfdb";

            SystemCalibrationDB l_CalDB = OpenCals(path) as SystemCalibrationDB;
            if (l_CalDB != null && l_CalDB.SystemID != systemID)
            {
                return null;
            }

            return l_CalDB;
        }


        /// <summary>
        /// Returns the first chip calibration with the same barcode whose emission and excitation
        /// wavelengths equal those the calibration reports for the dye; otherwise it returns null.
        /// </summary>
        private GainAtColor GetMatchingGAC(Dye d, string barcode, List<GainAtColor> l_gac)
        {
            foreach (GainAtColor gac in l_gac)
            {
                if (gac.Barcode == barcode &&
                    gac.EmWaveLength == gac.GetDyeEmWaveLength(d) &&
                    gac.ExWaveLength == gac.GetDyeExWaveLength(d))
                    return gac;
            }

            return null;
        }


    }
    
}
