/*
 * Saves a ChipRun with the SOAP formatter and reopens it with a binder and a surrogate selector.
 * It also manages a side lock file that shows another holder has the run open. It builds new runs
 * from a template plus image files, and it combines several runs acquired on the same chip type
 * and instrument into one. Combining runs from CreateCombinedChipRun through opening, per-run
 * validation, cross-run consistency checks and annotation matching. In 2D matching, runs are
 * placed on a lattice held in a shared Combined2DConfiguration, keyed by per-inlet sample and
 * reagent annotation strings. Validation steps report through a by-ref error string, and every
 * caller stops as soon as that string is non-empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Drawing;
using System.Runtime.Serialization.Formatters.Soap;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.SystemCalibrations;
using System.Diagnostics;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Serializable collection of data and metadata from a VelnoRia experiment. This is the initial
    /// object in a tree of objects that the other VelnoRia applications operate on.
    /// Information asscociated with the ChipRun contains:
    /// 1. Image data
    /// 2. Acquire parameters
    /// 3. User dye settings (a miniscule amount.)
    /// 4. Raw intensity data that is a product of "Analyze" function applied on the images
    /// The structure is stored in memory but also can be serialized into a file (*.bml)
    /// </summary>
    public partial class ChipRun : Element, IParameterStore
    {
        #region File I/O
        /// <summary>
        /// Compares the name exactly, and case-sensitively, with the class's application name
        /// constants in turn; any other string, null included, yields None.
        /// </summary>
        public static VelnoRiaApplications GetApplicationTypeFromName(string strName)
        {
            if (strName == GeneExpressionAppName)
            {
                return VelnoRiaApplications.GeneExpression;
            }
            else if (strName == SNPAppName)
            {
                return VelnoRiaApplications.SNP;
            }
            else if (strName == DIDAppName)
            {
                return VelnoRiaApplications.DID;
            }
            else if (strName == ImmunoAssayAppName)
            {
                return VelnoRiaApplications.ImmunoMatrix;
            }
            else if (strName == MeltingCurveAppName)
            {
                return VelnoRiaApplications.MeltingCurve;
            }
            else if (strName == ThermalOnlyName)
            {
                return VelnoRiaApplications.ThermalOnly;
            }

            return VelnoRiaApplications.None;
        }// GetApplicationTypeFromName
        /// <summary>
        /// Only SNP is barred from single-color runs; every other value, None included, returns
        /// true.
        /// </summary>
        public static bool ApplicationTypeAllowSingleColor(VelnoRiaApplications app_type)
        {
            if (app_type == VelnoRiaApplications.SNP)
                return false;

            return true;
        }// ApplicationTypeAllowSingleColor
        /// <summary>
        /// The argument is not examined, so every application type permits multiple colors.
        /// </summary>
        public static bool ApplicationTypeAllowMultipleColor(VelnoRiaApplications app_type)
        {
            return true;
        }// ApplicationTypeAllowMultipleColor
        /// <summary>
        /// Only GeneExpression requires real-time qPCR; every other value returns false.
        /// </summary>
        public static bool ApplicationTypeRequireRealTimeQPCR(VelnoRiaApplications app_type)
        {
            if (app_type == VelnoRiaApplications.GeneExpression)
                return true;

            return false;
        }// ApplicationTypeRequireRealTimeQPCR
        /// <summary>
        /// Builds a run with no analysis around a list of image files, sharing the template's
        /// application type, camera and chip definition objects. The first dye name becomes the
        /// passive reference and each later name a probe type, so at least two names are needed.
        /// Image names must be ordered dye-major: every cycle of the first dye, then every cycle of
        /// the next. Returns null on a missing template or dye list, fewer than two dyes, a cycle
        /// count below one, or a name count that isn't dyes times cycles.
        /// </summary>
        public static ChipRun CreatedNewChipRunFromImages(ChipRun templateChipRun,  string[] dyeNames, int numCycles, string[] imageNames)
        {
            if (templateChipRun == null ||dyeNames == null || dyeNames.Length < 2 || numCycles <1)
                return null;
            // For example, 3 dye names and 40 cycles require exactly 120 image names.
            if (imageNames.Length != dyeNames.Length * numCycles)
                return null;
            ChipRun cr = new ChipRun(); // we do not try to make a deep copy. use shallow copy to save memory
            cr.ApplicationType = templateChipRun.ApplicationType;
            cr.CCDCamera = templateChipRun.CCDCamera;
            cr.chipDefinition = templateChipRun.chipDefinition;
            // new DateTime() is DateTime.MinValue, so the run carries no real acquisition times.
            cr.StartTime = new DateTime();
            cr.EndTime = new DateTime();
            cr.Barcode = "unknown";//assumedly "unknown", hard-coded

            // passive reference and probe dyes
            cr.PassiveReferenceDye = new Dye();
            // Index 0 of the dye list is always the passive reference; probes start at index 1.
            cr.PassiveReferenceDye.Name = string.Copy(dyeNames[0]);
            // One probe type per dye after the first, so probeTypeArray[k] describes dyeNames[k +
            // 1]; probe name and reporter dye name are both set to that dye name.
            cr.probeTypeArray = new ProbeType[dyeNames.Length - 1];
            for (int probeIdx = 1; probeIdx < dyeNames.Length; ++probeIdx)
            {
                ProbeType probeType = new ProbeType();
                probeType.Name = string.Copy(dyeNames[probeIdx]);
                probeType.ReporterDye = new Dye();
                probeType.ReporterDye.Name = string.Copy(dyeNames[probeIdx]);
                cr.probeTypeArray[probeIdx - 1] = probeType;
            }

            // The recorded count equals the number of images the loops below add, dyes times
            // cycles.
            cr.iNumOfImageData = dyeNames.Length * numCycles;
            cr.ImageDataArrayList = new ArrayList();
            for (int dye_i = 0; dye_i < dyeNames.Length; ++dye_i)
            {
                for (int cyle_i = 0; cyle_i < numCycles; ++cyle_i)
                {
                    BMImage im = new BMImage();
                    // Each image references the run's own Dye object rather than a new one, so
                    // every image of a dye shares that instance.
                    if (dye_i == 0)
                        im.DyeUsed = cr.PassiveReferenceDye;
                    else
                        im.DyeUsed = cr.probeTypeArray[dye_i - 1].ReporterDye;
                    // DataIndex is the cycle number within its dye, starting at 0.
                    im.DataIndex = cyle_i;
                    im.ImageType = Images.ImageBase.eImageType.Data;
                    // Geometry and pixel format come from the template's camera, which
                    // cr.CCDCamera shares by reference.
                    im.ImageRotationRelatedToChipDefinition = cr.CCDCamera.ImageRotationRelatedToChipDefinition;
                    im.BitsPerColorPlane = cr.CCDCamera.BitsPerColorPlane;
                    im.ColorFormat = cr.CCDCamera.ColorFormat;
                    im.ElementSizeInbytes = cr.CCDCamera.ElementSizeInbytes;
                    im.ActiveArea = cr.CCDCamera.ActiveArea;
                    im.PixelResolution = cr.CCDCamera.PixelResolution;
                    // Dye-major lookup: with 40 cycles, dye 1 at cycle 5 reads imageNames[1 * 40 +
                    // 5], which is imageNames[45].
                    im.FileName = string.Copy(imageNames[dye_i * numCycles + cyle_i]);                    
                    cr.ImageDataArrayList.Add(im);
                }// for
            }// for
            return cr;
        }// CreatedNewChipRunFromImages
        //Determine whether the chip run is a new one
        public static bool IsNewChipRun(ChipRun objChipRun)
        {
            // A null run is not treated as new.
            if (objChipRun == null)
                return false;
            // A run counts as new only when it has no system ID and no image data, which is also
            // the state SaveAsNewTemplate writes to disk.
            if (string.IsNullOrEmpty(objChipRun.SystemID) && objChipRun.iNumOfImageData == 0)
                return true;
            else
                return false;
        }// IsNewChipRun
        //Determine whether the chip run be saved to the given file name
        public static bool CanSaveNewChipRunTo(string filename)
        {
            // True only when no "Data" folder sits beside the target file; for a target in folder
            // F, the result is false once F\Data exists.
            string folder = System.IO.Path.GetDirectoryName(filename);
            string datafolder = System.IO.Path.Combine(folder, "Data");
            return (!System.IO.Directory.Exists(datafolder));
        }
        /// <summary>
        /// Writes the whole object graph with SOAP serialization and replaces any existing file.
        /// Filename is updated only after serialization succeeds. A failure is traced and then
        /// rethrown, so whenever the method does return, it returns true. The finally block closes
        /// the stream on both paths.
        /// </summary>
        public static bool SaveAs(ChipRun objChipRun, string strFileName)
        {
            Stream oFileStream = null;
            try
            {
                bool bRetVal = true;

                try
                {
                    oFileStream = new FileStream(strFileName, FileMode.Create);
                    SoapFormatter soapFormatter = new SoapFormatter();
                    soapFormatter.Serialize(oFileStream, objChipRun);
                    objChipRun.Filename = strFileName;

                }
                catch (Exception ex)
                {
                    string szMsg = "Error to serialize " + strFileName + " \nException: " + ex.Message;
                    Trace.WriteLine(szMsg);
                    bRetVal = false;
                    // A bare throw passes the original exception and its stack trace on to the
                    // caller.
                    throw;
                }

                return bRetVal;
            }
            finally
            {
                if (oFileStream != null)
                    oFileStream.Close();
            }
        }// Save chip run
        /// <summary>
        /// Writes a template copy of the run. Image data, system ID and times are blanked on the
        /// live object, serialized, then restored in finally, even when SaveAs throws; that
        /// exception still propagates. Because the saved file has an empty SystemID and zero
        /// images, IsNewChipRun reports the reopened template as new. Filename is not among the
        /// restored fields, so after success it names the template file. Returns false only for a
        /// null run or an empty name.
        /// </summary>
        public static bool SaveAsNewTemplate(ChipRun objChipRun, string szFileName)
        {
            if (objChipRun == null || string.IsNullOrEmpty(szFileName))
            {
                return false;
            }
            else
            {
                // These locals hold the live values, since the same instance is serialized;
                // without the restore below, the caller's run would lose its images and identity.
                int iNumOfImageData = objChipRun.iNumOfImageData;
                ArrayList oImageDataArrayList = objChipRun.ImageDataArrayList;
                string oSystemID = objChipRun.SystemID;
                DateTime oStartTime = objChipRun.StartTime;
                DateTime oEndTime = objChipRun.EndTime;

                objChipRun.iNumOfImageData = 0;
                objChipRun.ImageDataArrayList = null;
                objChipRun.SystemID = "";
                // Both times are stamped with the moment of saving in the template.
                objChipRun.StartTime = DateTime.Now;
                objChipRun.EndTime = DateTime.Now;
                try
                {
                    SaveAs(objChipRun, szFileName);
                }
                finally
                {
                    objChipRun.iNumOfImageData = iNumOfImageData;
                    objChipRun.ImageDataArrayList = oImageDataArrayList;
                    objChipRun.SystemID = oSystemID;
                    objChipRun.StartTime = oStartTime;
                    objChipRun.EndTime = oEndTime;
                }
            }
            return true;
        }

        /// <summary>
        /// Open a stored VelnoRiaChipRunData from a specified file name,
        /// and check whether need to update the chipdefinition with an extra Config\UpdateChipDefinition.xml
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public static ChipRun Open(string strFileName)
        {
            // Deserialization and the writability probe are separate steps, so a file that can be
            // read but not written still loads.
            ChipRun objChipRun = null;
            Stream oFileStream = null;
            bool bRetVal = true;

            //Open ChipRun to load information
            try
            {
                oFileStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
                SoapFormatter soapFormatter = new SoapFormatter();
                // Binder and surrogate selector must be set before Deserialize, since they take
                // part in resolving the stored types.
                soapFormatter.Binder = new ChipRunSerializationBinder();
                soapFormatter.SurrogateSelector = SoapReadSurrogates.Selector();
                // The as-cast yields null when the root object is not a ChipRun, and no further
                // setup then takes place.
                objChipRun = soapFormatter.Deserialize(oFileStream) as ChipRun;
                if (objChipRun != null)
                {
                    // The chip definition update runs before Filename is set and finds its file
                    // from the path argument.
                    UpdateChipDefinitionIfRequired(objChipRun, strFileName);
                    // The uniformity correction is looked up in the run file's folder by the
                    // stored system ID.
                    objChipRun.Filename = strFileName;
                    // based on the oSystemID to pick UniformityNormalization correction DB if any
                    objChipRun.UniformityNormalization = OpticalUniformityCorrection.GetMySystemDB(
                        System.IO.Path.GetDirectoryName(strFileName), objChipRun.SystemID);
                }

            }
            catch (Exception ex)
            {
                // Every exception is traced and swallowed; callers see only the return value. If
                // the failure comes after deserialization, the object already read is still
                // returned, but the write probe and schema backup are skipped.
                string szMsg = "Error to deserialize " + strFileName + " \nException: " + ex.Message;
                System.Diagnostics.Trace.WriteLine(szMsg);
                bRetVal = false;
            }
            finally
            {
                if (oFileStream != null)
                    oFileStream.Close();
            }
            //Open ChipRun as ReadWrite
            if (bRetVal && objChipRun != null)
            {
                try
                {
                    // Opening for ReadWrite only probes access; the stream is closed at once and
                    // nothing is written.
                    oFileStream = new FileStream(strFileName, FileMode.Open, FileAccess.ReadWrite);
                }
                catch (Exception)
                {
                    // Failing to open for writing marks the run read-only instead of failing the
                    // load.
                    objChipRun.IsReadOnly = true;
                }
                finally
                {
                    if (oFileStream != null)
                        oFileStream.Close();
                }
                //create the schema backup if it's write accessable.
                objChipRun.CreateSchemaBackup();
            }
            // Null when the file couldn't be opened or deserialized.
            return objChipRun;
        }
        //check whether the chiprun need to update the chipdefinition
        public static void UpdateChipDefinitionIfRequired(ChipRun objChipRun, string strFileName)
        {
            // Looks for UpdateChipDefinition.xml in the run file's folder; a missing file or a
            // failed load leaves the run unchanged.
            string checkFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(strFileName), "UpdateChipDefinition.xml");
            if (System.IO.File.Exists(checkFilePath))
            {
                ChipDefinition objCD = null;
                if (VelnoRiaChip.LoadChipDefinition(checkFilePath, ref objCD))
                {
                    // The loaded definition replaces the stored one outright; no fields are
                    // merged.
                    objChipRun.chipDefinition = objCD;
                    // if the chip type was changed, we need to wipe out the 
                    // stored contents to force the regeneration of the new chip type.
                    objChipRun.sampleContainer = null;
                    objChipRun.reagentContainer = null;

                }
            }
        }
        #endregion
        #region private method
        /// <summary>
        /// True exactly when reagents map along matrix columns.
        /// </summary>
        private bool IsAssayAsColumn()
        {
            if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Create the Lock-File for the current ChipRun. 
        /// Return true if create lockfile successfully, or false if the file can't be created.
        /// </summary>
        /// <returns></returns>
        public bool CreateChipRunLockFile()
        {
            // Any lock stream this instance already holds is closed first, so repeated calls keep
            // at most one open handle.
            if (streamFileLock != null)
                streamFileLock.Close();
            streamFileLock = null;
            // Without a file name there is no lock path, so no lock is created.
            if (string.IsNullOrEmpty(this.Filename))
                return false;
            // The lock path is the run path with ".lock" appended, e.g. run.bml becomes
            // run.bml.lock.
            string strLockFile = string.Format("{0}.lock", Filename);
            try
            {
                // A leftover lock file is deleted first; if another holder still has it open, the
                // delete throws and the method returns false.
                if (System.IO.File.Exists(strLockFile))
                    System.IO.File.Delete(strLockFile);

                // The stream stays open in streamFileLock until RemoveChipRunLockFile. This
                // FileStream constructor shares the file for reading only, so while it is held
                // others cannot delete it, which is what ChipRunLockFileExist tests.
                streamFileLock = new FileStream(strLockFile, FileMode.Create, FileAccess.ReadWrite);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Return true if the lock file was detected.
        /// </summary>
        /// <returns></returns>
        public bool ChipRunLockFileExist()
        {
            // Detects a live lock by trying to delete the lock file: a failed delete means someone
            // holds it open, while a stale lock file is removed as a side effect. A lock held by
            // this same instance also makes the result true.
            bool bLockFileExist = false;
            try
            {
                string strLockFile = string.Format("{0}.lock", Filename);
                if (System.IO.File.Exists(strLockFile))
                    System.IO.File.Delete(strLockFile);
            }
            catch
            {
                bLockFileExist = true;
            }

            return bLockFileExist;
        }
        /// <summary>
        /// Remove the lock file when the chip run is closed.
        /// </summary>
        public void RemoveChipRunLockFile()
        {
            // The handle is closed before the delete because the open stream would otherwise block
            // it; every error is ignored.
            try
            {
                if (streamFileLock != null)
                    streamFileLock.Close();
                streamFileLock = null;
                string strLockFile = string.Format("{0}.lock", Filename);
                if (System.IO.File.Exists(strLockFile))
                    System.IO.File.Delete(strLockFile);
            }
            catch
            {
                //nothing to do in this case
            }
        }
        /// <summary>
        /// True when the application data of the type that matches ApplicationType carries
        /// composite chip run data. Any other application type, or data of a different type, gives
        /// false. Unlike GetCompositeChipRunData, the number of combined run names is not checked.
        /// </summary>
        public bool IsCombinedChipRun()
        {
            if (ApplicationType == VelnoRiaApplications.SNP)
            {
                GenoTypeAppData objAppData = ApplicationData as GenoTypeAppData;
                if (objAppData != null)
                    return objAppData.CompositeChipRun != null ? true : false;
            }
            else if (ApplicationType == VelnoRiaApplications.GeneExpression)
            {
                RealTimeAppData objAppData = ApplicationData as RealTimeAppData;
                if (objAppData != null)
                    return objAppData.CompositeChipRun != null ? true : false;
            }
            else if (ApplicationType == VelnoRiaApplications.MeltingCurve)
            {
                MeltingCurveAppData objAppData = ApplicationData as MeltingCurveAppData;
                if (objAppData != null)
                    return objAppData.CompositeChipRun != null ? true : false;
            }
            return false;
        }
        /// <summary>
        /// check wether the application data could be deployed to the current chip run
        /// </summary>
        /// <param name="objApplicationData"></param>
        /// <returns></returns>
        public bool IsApplicationDataCompatible(Object objApplicationData)
        {
            if (ApplicationType == VelnoRiaApplications.SNP)
            {
                GenoTypeAppData appData = objApplicationData as GenoTypeAppData;
                if (appData != null)
                {
                    if (appData.LabelSetup != null && probeTypeArray.Length == 2)
                        return (appData.LabelSetup.Allele1ProbeType == probeTypeArray[0].Name && appData.LabelSetup.Allele2ProbeType == probeTypeArray[1].Name);
                }
            }
            return false;
        }

        /// <summary>
        /// Calculate average DoseMeter readings for Combined sample/reagent. 
        /// </summary>
        /// <returns></returns>
        public double[] GetCombinedChipRunAverageDoseMeterReading()
        {
            // Null for runs not combined from at least two chip runs.
            CompositeChipRunData compositeChipRunData = GetCompositeChipRunData();
            if (compositeChipRunData == null)
                return null;
            // Averages each dye's dose meter readings over every source run and every data index.
            // With 2 probes there are 3 dyes, and 120 images give 40 data indexes per dye. With 2
            // source runs, each dye's average is the sum of 80 readings divided by 80.
            int dyeCount = probeTypeArray.Length + 1; // one for PassiveRefDye. 
            int chipRunCount = compositeChipRunData.ChipRunNames.Length;
            int dataCount = ImageDataArrayList.Count / dyeCount; // Use one Reader Per dye
            double [] averageReadings = new double[dyeCount];
            for (int dye = 0; dye < dyeCount; ++dye)
            {
                string dyeName;
                if (dye == 0)
                    dyeName = PassiveReferenceDye.Name;
                else
                    dyeName = probeTypeArray[dye - 1].ReporterDye.Name;
                // average dose meter reading for this dye across all chipRunCount and dataIndex
                double sumReadings = 0.0;
                for (int chipIdx = 0; chipIdx < chipRunCount; ++chipIdx)
                {
                    for (int dataIdx = 0; dataIdx < dataCount; ++dataIdx)
                    {
                        // Each source run's readings are indexed by image array position, so dye
                        // name and data index are turned into that position first.
                        int imageArrayIndex = FindImageArrayIndexFromDyeAndIndex(dyeName, dataIdx);
                        sumReadings += compositeChipRunData.DoseMeterReadings[chipIdx][imageArrayIndex];
                    }
                }
                averageReadings[dye] = sumReadings / (dataCount * chipRunCount);
            }
            return averageReadings;
        }
        /// <summary>
        /// Used by GetCombinedChipRunAverageDoseMeterReading, 
        /// </summary>
        /// <returns></returns>
        private CompositeChipRunData GetCompositeChipRunData()
        {
            CompositeChipRunData compositeChipRunData = null;
            GenoTypeAppData appGenotype = ApplicationData as GenoTypeAppData;
            if (appGenotype != null)
            {
                if (appGenotype.CompositeChipRun ==null || appGenotype.CompositeChipRun.ChipRunNames.Length <=1)
                    return null;
                compositeChipRunData = appGenotype.CompositeChipRun;
            }
            RealTimeAppData appRT = ApplicationData as RealTimeAppData;
            if (appRT != null)
            {
                if (appRT.CompositeChipRun == null || appRT.CompositeChipRun.ChipRunNames.Length <= 1)
                    return null;
                compositeChipRunData = appRT.CompositeChipRun;
            }
            MeltingCurveAppData appMC = ApplicationData as MeltingCurveAppData;
            if (appMC != null)
            {
                if (appMC.CompositeChipRun == null || appMC.CompositeChipRun.ChipRunNames.Length <= 1)
                    return null;
                compositeChipRunData = appMC.CompositeChipRun;
            }
            return compositeChipRunData;
        }
        /// <summary>
        /// Reset the ChipSampleIterator and the ChipAssayIterator.
        /// </summary>
        public void ResetChipIterators()
        {
            // Clears both cached iterator fields.
            m_chipAssaysIterator = null;
            m_chipSamplesIterator = null;
        }
        #endregion

        /// <summary>
        /// Entry point for combining. Opens and validates every input and returns a single valid
        /// input unchanged. Otherwise it expands the first run into the combined run, using the
        /// shared 2D configuration and match type. If the result has a secondary analysis run, the
        /// inputs' secondary runs are combined the same way and replace it. An
        /// InvalidOperationException from failed 2D matching becomes a null result with its message
        /// in szError; other exceptions reach the caller.
        /// </summary>
        public static ChipRun CreateCombinedChipRun(string[] inputFileNames, out string szError)
        {
            ChipRun combinedChipRun = null;

            try
            {
                ChipRun[] inputChipRuns = null;
                AnnotationMatchType annotationMatchType = AnnotationMatchType.None;
                int numberOfChipRuns = inputFileNames.Length;
                // One configuration, sized to the number of inputs, is filled during matching and
                // reused for both primary and secondary combination.
                Combined2DConfiguration combined2DConfiguration = new Combined2DConfiguration(numberOfChipRuns);

                // A null array means either szError was set or no usable annotation match type was
                // found.
                if ((inputChipRuns = CreateArrayOfChipRunsFromInputFiles(inputFileNames,
                    combined2DConfiguration, ref annotationMatchType, out szError)) == null)
                {
                    return null;
                }                

                if (inputChipRuns.Length == 1)
                {
                    return inputChipRuns[0];
                }

                combinedChipRun = CreateCombinedChipRunByExpandingTheFirstChipRun(
                    inputFileNames, inputChipRuns, combined2DConfiguration, annotationMatchType);

                if (combinedChipRun.SecondaryAnalysisChipRun != null)
                {
                   // The secondary runs are combined with the primary pass's configuration and
                   // match type, so their layout follows the primary lattice.
                   ChipRun[] secondaryChipRuns = GetSecondaryChipRuns(inputChipRuns);
                   combinedChipRun.SecondaryAnalysisChipRun = CreateCombinedChipRunByExpandingTheFirstChipRun(
                        inputFileNames, secondaryChipRuns, combined2DConfiguration, annotationMatchType);
                }

            }
            catch (System.InvalidOperationException exp)
            {
                combinedChipRun = null;
                szError = exp.Message;
            }
            return combinedChipRun;
        }

        /// <summary>
        /// Rejects a null or empty list with a message. It returns the opened runs only when no
        /// error was reported and the match type is not None.
        /// </summary>
        private static ChipRun[] CreateArrayOfChipRunsFromInputFiles(
            string[] inputFileNames, Combined2DConfiguration combined2DConfiguration,
            ref AnnotationMatchType annotationMatchType, out string szError)
        {
            szError = string.Empty;

            if (inputFileNames == null || inputFileNames.Length < 1)
            {
                szError = "Invalid file names.";
                return null;
            }

            ChipRun[] inputChipRuns = OpenInputChipRuns(inputFileNames, combined2DConfiguration, ref annotationMatchType, ref szError);
            // A None match type with no message still yields null, leaving szError empty.
            if (inputChipRuns == null || !string.IsNullOrEmpty(szError) || annotationMatchType == AnnotationMatchType.None)
            {
                return null;
            }
            return inputChipRuns;
        }

        private static ChipRun[] OpenInputChipRuns(
            string[] inputFileNames, Combined2DConfiguration combined2DConfiguration, 
            ref AnnotationMatchType annotationMatchType, ref string szError)
        {
            // Opens every file and checks each run alone, then checks the runs against each other,
            // then decides how annotations match. Each stage returns null as soon as szError is
            // set.
            int numberOfInputFiles = inputFileNames.Length;
            ChipRun[] inputChipRuns = new ChipRun[numberOfInputFiles];

            bool allSamplesAnnotated = true;
            bool allReagentsAnnotated = true;
            VelnoRiaApplications velnoRiaApplications = VelnoRiaApplications.None;
            
            for (int index = 0; index < numberOfInputFiles; ++index)
            {
                inputChipRuns[index] = ChipRun.Open(inputFileNames[index]);
                // The first run's application type becomes the one every run, the first included,
                // must share.
                if (index ==0 && inputChipRuns[0] != null)
                {
                    velnoRiaApplications = inputChipRuns[0].ApplicationType;
                }

                // Each call overwrites both annotation flags, so after the loop they hold the last
                // run's values.
                ValidateSingleChipRunWellFormed(inputChipRuns[index], inputFileNames[index], velnoRiaApplications, 
                    ref allSamplesAnnotated, ref allReagentsAnnotated, ref szError);
                
                if (!string.IsNullOrEmpty(szError))
                {
                    return null;
                }
            }

            // This stage runs only after every file has opened and passed its own checks.
            ValidateAcrossChipRunsConsistency(inputChipRuns, allSamplesAnnotated, allReagentsAnnotated, ref szError);
            if (!string.IsNullOrEmpty(szError))
            {
                return null;
            }

            // Only this call writes the match type back to the caller's ref parameter.
            annotationMatchType = MatchSamplesAndReagentsAnnotations(inputChipRuns, allSamplesAnnotated, 
                allReagentsAnnotated, combined2DConfiguration, ref szError);
            if (!string.IsNullOrEmpty(szError) || annotationMatchType == AnnotationMatchType.None)
            {
                return null;
            }           

            return inputChipRuns;
        }

        /// <summary>
        /// Checks run in this order and stop at the first failure. The run must have opened, must
        /// have the expected application type, and must have sample and reagent containers with
        /// defined content. At least one of samples or reagents must be fully annotated. A null run
        /// gives the invalid-file-names message with that file's name.
        /// </summary>
        private static void ValidateSingleChipRunWellFormed(ChipRun chipRun, string inputFileName, 
            VelnoRiaApplications velnoRiaApplications, ref bool allSamplesAnnotated, ref bool allReagentsAnnotated, 
            ref string szError)
        {
            if (chipRun == null)
            {
                szError = "Invalid file names: " + inputFileName;
                return;
            }

            if (chipRun.ApplicationType != velnoRiaApplications)
            {
                szError = "Invalid chip run: " + inputFileName + ". It was acquired for different application.";
                return;
            }

            if (chipRun.sampleContainer == null)
            {
                szError = "Invalid chip run: " + inputFileName + ". Sample Annotation is required.";
                return;               
            }
            else
            {
                if (!chipRun.sampleContainer.IsContentDefined())
                {
                    szError = "Invalid chip run: " + inputFileName + ". Sample Annotation is required.";
                    return;
                }
            }

            if (chipRun.reagentContainer == null)
            {
                szError = "Invalid chip run: " + inputFileName + ". Reagent Annotation is required.";
                return;
            }
            else
            {
                if (!chipRun.reagentContainer.IsContentDefined())
                {
                    szError = "Invalid chip run: " + inputFileName + ". Reagent Annotation is required.";
                    return;
                }
            }

            // Both flags are set before the final check, so they reach the caller even when that
            // check fails.
            allReagentsAnnotated = AreAllReagentsAnnotated(chipRun);
            allSamplesAnnotated = AreAllSamplesAnnotated(chipRun);

            if (!allSamplesAnnotated && !allReagentsAnnotated)
            {
                szError = "Either Sample Annotation or Reagent Annotation is required.";
                return;
            }
        }

        /// <summary>
        /// Walks inlets 1 to the chip definition's sample well count. A sample is unannotated when
        /// it is missing, or when its name is empty and Chemitry.IsDataName returns true for its
        /// type name. The first such sample ends the scan with false.
        /// </summary>
        private static bool AreAllSamplesAnnotated(ChipRun chipRun)
        {
            bool allSamplesAnnotated = true;
            for (int index = 0; index < chipRun.chipDefinition.sampleContainer.iNumberOfWells; ++index)
            {
                Sample sample = chipRun.GetSampleByInlet(index + 1);
                if (sample == null || (string.IsNullOrEmpty(sample.Name) && Chemitry.IsDataName(sample.GetTypeName())))
                {
                    allSamplesAnnotated = false;
                    break;
                }
            }
            return allSamplesAnnotated;
        }
        /// <summary>
        /// True as soon as any inlet's sample type name equals the name of eDNASampleType's
        /// Reference or Standard member; every inlet is expected to hold a sample.
        /// </summary>
        private static bool AreSamplesContainReferenceOrStandard(ChipRun chipRun)
        {
            bool bHasReferenceSample = false;
            for (int index = 0; index < chipRun.chipDefinition.sampleContainer.iNumberOfWells; ++index)
            {
                Sample sample = chipRun.GetSampleByInlet(index + 1);
                if (sample.GetTypeName() == eDNASampleType.Reference.ToString() ||
                    sample.GetTypeName() == eDNASampleType.Standard.ToString())
                {
                    bHasReferenceSample = true;
                    break;
                }
            }
            return bHasReferenceSample;
        }
        /// <summary>
        /// Any missing mix fails. SNP also needs a mix name, and GeneExpression needs a non-empty
        /// reagent array whose first reagent has a name. Other application types only need the mix
        /// to exist. The scan stops at the first failure.
        /// </summary>
        private static bool AreAllReagentsAnnotated(ChipRun chipRun)
        {
            bool allReagentsAnnotated = true;
            for (int index = 0; index < chipRun.chipDefinition.reagentContainer.iNumberOfWells; ++index)
            {
                ReagentMix reagentMix = chipRun.GetReagentMixByInlet(index + 1);
                if (reagentMix == null)
                {
                    allReagentsAnnotated = false;
                }
                else if (chipRun.ApplicationType == VelnoRiaApplications.SNP)
                {
                    if (string.IsNullOrEmpty(reagentMix.Name))
                    {
                        allReagentsAnnotated = false;
                    }
                }
                else if (chipRun.ApplicationType == VelnoRiaApplications.GeneExpression)
                {
                    if (reagentMix.ReagentArray == null || reagentMix.ReagentArray.Length < 1)
                    {
                        allReagentsAnnotated = false;
                    }
                    else if (string.IsNullOrEmpty(reagentMix.ReagentArray[0].Name))
                    {
                        allReagentsAnnotated = false;
                    }
                }

                if (!allReagentsAnnotated)
                {
                    break;
                }
            }
            return allReagentsAnnotated;
        }

        /// <summary>
        /// Only for GeneExpression. Returns false as soon as an inlet has no mix or no reagents,
        /// even if a later inlet would hold a reference. Returns true on the first reagent whose
        /// type name equals eDetectorType.Reference's name.
        /// </summary>
        private static bool AreReagentsContainReference(ChipRun chipRun)
        {
            if (chipRun.ApplicationType != VelnoRiaApplications.GeneExpression)
                return false;
            for (int index = 0; index < chipRun.chipDefinition.reagentContainer.iNumberOfWells; ++index)
            {
                ReagentMix reagentMix = chipRun.GetReagentMixByInlet(index + 1);
                if (reagentMix == null)
                    return false;
                if (reagentMix.ReagentArray == null || reagentMix.ReagentArray.Length < 1)
                {
                    return false;
                }
                foreach (Reagent reagent in reagentMix.ReagentArray)
                {
                    if (reagent.GetTypeName() == eDetectorType.Reference.ToString())
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Compares every run with the first, not with its neighbor, in three stages: chip type,
        /// probe dyes, then image count and system ID. The first error stops the scan.
        /// </summary>
        private static void ValidateAcrossChipRunsConsistency(ChipRun[] chipRuns, bool allSamplesAnnotated, bool allReagentsAnnotated, ref string szError)
        {
            ChipRun chipRun0 = chipRuns[0];
            int numberOfInputFiles = chipRuns.Length;
            for (int index = 1; index < numberOfInputFiles; ++index)
            {
                ChipRun chipRun1 = chipRuns[index];

                bool allSameChipTypes = CompareChipDefinitions(chipRun0.chipDefinition, chipRun1.chipDefinition);
                if (!allSameChipTypes)
                {
                    szError = "Can't combine Different chip type.";
                    return;
                }

                CompareProbeTypeArrays(chipRun0.probeTypeArray, chipRun1.probeTypeArray, ref szError);
                if (!string.IsNullOrEmpty(szError))
                {
                    return;
                }

                CheckNumberOfCyclesAndSystemID(chipRun0, chipRun1, ref szError);
                if (!string.IsNullOrEmpty(szError))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// When both Type strings contain '[' and ']', they match on the text before the first '[',
        /// so "X[1]" and "X[2]" match. If either lacks a bracket, the two definitions must have the
        /// same GUID.
        /// </summary>
        private static bool CompareChipDefinitions(ChipDefinition chipDefinition0, ChipDefinition chipDefinition1)
        {
            bool allSameChipTypes = true;

            string typeLeft = chipDefinition0.Type;
            string typeRight = chipDefinition1.Type;
            bool hasLeftBracket = typeLeft.Contains('[') && typeLeft.Contains(']');
            bool hasRightBracket = typeRight.Contains('[') && typeRight.Contains(']');

            if (!hasLeftBracket
                || !hasRightBracket)
            {
               allSameChipTypes = chipDefinition0.GUID == chipDefinition1.GUID;
            }
            else
            {
                typeLeft = typeLeft.Substring(0, typeLeft.IndexOf('['));
                typeRight = typeRight.Substring(0, typeRight.IndexOf('['));
               allSameChipTypes = typeLeft == typeRight;
            }
            return allSameChipTypes;
        }
        /// <summary>
        /// The arrays must be the same length with identical reporter dye names at each position;
        /// probe type names themselves are not compared.
        /// </summary>
        private static void CompareProbeTypeArrays(ProbeType[] probeTypeArray0, ProbeType[] probeTypeArray1, ref string szError)
        {
            if (probeTypeArray0.Length != probeTypeArray1.Length)
            {
                szError = "Inconsistant probe types.";
                return;
            }
            for (int dyeIndex = 0; dyeIndex < probeTypeArray0.Length; ++dyeIndex)
            {
                if (probeTypeArray0[dyeIndex].ReporterDye.Name != probeTypeArray1[dyeIndex].ReporterDye.Name)
                {
                    szError = "Inconsistant probe types.";
                    return;
                }
            }
        }
        /// <summary>
        /// Equal iNumOfImageData is required. With the same probe dyes, already checked, that means
        /// the same number of cycles. The runs must also share one system ID.
        /// </summary>
        private static void CheckNumberOfCyclesAndSystemID(ChipRun chipRun0, ChipRun chipRun1, ref string szError)
        {
            if (chipRun0.iNumOfImageData != chipRun1.iNumOfImageData)
            {
                szError = "Inconsistant PCR cycles.";
                return;
            }
            if (chipRun0.SystemID != chipRun1.SystemID)
            {
                szError = "Not from the same VelnoRia instrument.";
                return;
            }
        }
        #region allSamplesAnnotated && allReagentsAnnotated && TryMatch2D(chipRuns) == AnnotationMatchType.Reagent2DAndSample2D
        /// <summary>
        /// 2D matching is tried only when both samples and reagents are fully annotated, and its
        /// result is kept only if it is ReagentAndSample. In every other case, including a 2D
        /// result reset to None, TryMatch1D decides using the flags and may set szError.
        /// </summary>
        private static AnnotationMatchType MatchSamplesAndReagentsAnnotations(
            ChipRun[] chipRuns, bool allSamplesAnnotated, bool allReagentsAnnotated, 
            Combined2DConfiguration combined2DConfiguration, ref string szError)
        {
            AnnotationMatchType annotationMatchType;
            if (allSamplesAnnotated && allReagentsAnnotated)
            {
                annotationMatchType = TryMatch2D(chipRuns, combined2DConfiguration);
                if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
                {
                    return annotationMatchType;
                }
            }
            return TryMatch1D(chipRuns, allSamplesAnnotated, allReagentsAnnotated, ref szError);
        }

        /// <summary>
        /// Runs that are themselves combined are never matched in 2D. Reagent orientation follows
        /// the first run's mapping method. A lattice in the configuration gives ReagentAndSample,
        /// but if either axis holds a single run the result becomes None, and 1D matching takes
        /// over. Partitioning throws InvalidOperationException when the annotations don't form a
        /// full lattice.
        /// </summary>
        private static AnnotationMatchType TryMatch2D(ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            AnnotationMatchType annotationMatchType = AnnotationMatchType.None;

            // combined chip runs are not combined again
            bool bContainsACombinedChipRun = IsChipRunsContainACombinedChipRun(chipRuns);
            if (bContainsACombinedChipRun)
                return annotationMatchType;

            bool areReagentsInX = chipRuns[0].GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            combined2DConfiguration.ReagentsInX = areReagentsInX;
            PartitionChipRunsByMatchingSamplesAndAssays(chipRuns, combined2DConfiguration);
            if (combined2DConfiguration.LatticeLocations != null)
            {
                annotationMatchType = AnnotationMatchType.ReagentAndSample;
            }

            bool isValidLattice = combined2DConfiguration.NumberOfReagentAxisChipRuns == 1
                || combined2DConfiguration.NumberOfSampleAxisChipRuns == 1;
            if (isValidLattice)
            {
                annotationMatchType = AnnotationMatchType.None;
            }

            return annotationMatchType;
        }
        /// <summary>
        /// Find whether one of the ChipRun is a combined chipRun
        /// </summary>
        /// <param name="chipRuns"></param>
        /// <returns></returns>
        private static bool IsChipRunsContainACombinedChipRun(ChipRun [] chipRuns)
        {
            // True if the static GetCompositeChipRunData overload returns data for any run.
            for (int chipRunIndex = 0; chipRunIndex < chipRuns.Length; ++chipRunIndex)
            {
                ChipRun chipRun = chipRuns[chipRunIndex];
                CompositeChipRunData compositeChipRunData = GetCompositeChipRunData(chipRun);
                if (compositeChipRunData != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one annotation string per inlet per run. It places the first run at the origin
        /// and the runs that share its samples or reagents on the two axes. Then
        /// AssignInteriorChipRuns and ValidateCombined2DConfiguration fill and check the rest. Any
        /// failed step throws.
        /// </summary>
        private static void PartitionChipRunsByMatchingSamplesAndAssays(ChipRun[] chipRuns,
            Combined2DConfiguration combined2DConfiguration)
        {
            List<string[]> chipRunsSampleNames;
            List<string[]> chipRunsReagentNames;
            CreateArraysOfSampleReagentNamesPerChipRun(chipRuns, out chipRunsSampleNames, out chipRunsReagentNames);
            if (chipRunsSampleNames.Count != chipRunsReagentNames.Count) 
                return;
            int numberOfChipRuns = chipRuns.Length;
            // Assume lowest row ChipRuns are vertical ChipRuns. 
            // Use the first LowestRowChipRun as the pivot ChipRun and loop the
            // other LowestRowChipRuns to find those ones that
            // match on the sample annotation. Remaining
            // ChipRuns not matching are horizontal ChipRun ones.
            bool validatedReagents = AssignPivotChipRunAndAxialChipRuns(numberOfChipRuns, 
                chipRunsSampleNames, chipRunsReagentNames, combined2DConfiguration);
            if (validatedReagents)
            {
                // Loop the remaining LowestRowChipRun for that match the Reagent with
                // any S_i.
                // Others after the remaining LowestRowChipRuns and remaining not empty locations
                // are the Interior ChipRun matrix.
                validatedReagents = AssignInteriorChipRuns(numberOfChipRuns, chipRunsSampleNames, chipRunsReagentNames, combined2DConfiguration);
            }
            bool validatedSamples = true;
            if (validatedReagents)
            {
                validatedSamples = ValidateCombined2DConfiguration(numberOfChipRuns, combined2DConfiguration);
            }
            // CreateCombinedChipRun catches this exception and turns its message into szError.
            if (!validatedReagents || !validatedSamples) 
                throw new InvalidOperationException("Sample and reagent annotations 2D matching failed.");
        }

        private static void CreateArraysOfSampleReagentNamesPerChipRun(ChipRun[] chipRuns,
            out List<string[]> chipRunsSampleNames, out List<string[]> chipRunsReagentNames)
        {
            chipRunsSampleNames = GetChipRunsAnnotations(chipRuns, AnnotationType.Sample);
            chipRunsReagentNames = GetChipRunsAnnotations(chipRuns, AnnotationType.Reagent);
        }
        /// <summary>
        /// Returns one string array per run, in run order, with element i describing inlet i + 1.
        /// Well counts come from the first run's chip definition, which fits every run because
        /// ValidateAcrossChipRunsConsistency has already required matching chip types.
        /// </summary>
        private static List<string[]> GetChipRunsAnnotations(ChipRun[] chipRuns, AnnotationType annotationType)
        {
            List<string[]> chipRunsSampleNames = new List<string[]>();
            ChipRun chipRun0 = chipRuns[0];
            ChipDefinition chipDefinition = chipRun0.chipDefinition;
            // use first ChipRun for all ChipRuns
            int annotationCount = annotationType == AnnotationType.Sample
                ? chipDefinition.sampleContainer.iNumberOfWells
                : chipDefinition.reagentContainer.iNumberOfWells;
            int numberOfChipRuns = chipRuns.Length;
            for (int chipRunIndex = 0; chipRunIndex < numberOfChipRuns; ++chipRunIndex)
            {
                ChipRun chipRun = chipRuns[chipRunIndex];
                string[] annotationCodes = new string[annotationCount];
                for (int inletIndex = 0; inletIndex < annotationCount; ++inletIndex)
                {
                    string annotationString = string.Empty;
                    if (annotationType == AnnotationType.Sample)
                    {
                        Sample sampleByInlet = chipRun.GetSampleByInlet(inletIndex + 1);
                        annotationString = GetConcatenatedSampleAnnotation(sampleByInlet);
                    }
                    else
                    {
                        ReagentMix reagentMixByInlet = chipRun.GetReagentMixByInlet(inletIndex + 1);
                        annotationString = GetConcatenatedReagentAnnotation(reagentMixByInlet, chipRun.ApplicationType);
                    }
                    annotationCodes[inletIndex] = annotationString;
                }
                chipRunsSampleNames.Add(annotationCodes);
            }
            return chipRunsSampleNames;
        }
        /// <summary>
        /// Fields are joined with no separator and empty ones are skipped: name "S1", relative
        /// concentration 0.5 and type name "T" give "S10.5T". A concentration of 1 adds nothing.
        /// </summary>
        private static string GetConcatenatedSampleAnnotation(Sample sample)
        {
            string name = sample.Name;
            string relativeConcentration = GetRelativeConcentrationString(sample);
            if (!string.IsNullOrEmpty(relativeConcentration))
                name += relativeConcentration;
            string sampleType = sample.GetTypeName();
            if (!string.IsNullOrEmpty(sampleType))
                name += sampleType;
            string referTo = sample.CompareRefToID;
            if (!string.IsNullOrEmpty(referTo))
                name += referTo;
            return name;
        }
        private static string GetRelativeConcentrationString(Sample sample)
        {
            string r1 = string.Empty;
            // A value within 1e-12 of 1 counts as exactly 1 and gives an empty string. Any other
            // value is formatted with ToString in the current culture, e.g. 0.25 gives "0.25".
            double epsilon = 0.000000000001;
            double relativeConcentration = sample.GetRelativeConcentration();
            if (Math.Abs(relativeConcentration - 1.0) > epsilon)
                r1 = relativeConcentration.ToString();
            return r1;
        }

        /// <summary>
        /// SNP uses only the mix name. GeneExpression and MeltingCurve join each reagent's name,
        /// type name and reference ID in array order. Other types give an empty string, so all
        /// their inlets compare equal.
        /// </summary>
        private static string GetConcatenatedReagentAnnotation(ReagentMix reagentMix, 
            VelnoRiaApplications applicationType)
        {
            if (applicationType == VelnoRiaApplications.SNP)
            {
                return reagentMix.Name;
            }
            else if (applicationType == VelnoRiaApplications.GeneExpression ||
                applicationType == VelnoRiaApplications.MeltingCurve)
            {
                string concatenatedReagen = "";
                foreach (Reagent reagent in reagentMix.ReagentArray)
                {
                    concatenatedReagen += reagent.Name;
                    string dectectorType = reagent.GetTypeName();
                    if (!string.IsNullOrEmpty(dectectorType))
                        concatenatedReagen += dectectorType;
                    string referTo = reagent.CompareRefToID;
                    if (!string.IsNullOrEmpty(referTo))
                        concatenatedReagen += referTo;
                }
                return concatenatedReagen;
            }

            return string.Empty;
        }
        /// <summary>
        /// Find the moon shapped pattern and let the yellow ChipRuns to be the axial ChipRuns.
        /// each vertical RefType ChipRun to be matched with a horizontal IType ChipRun
        /// with any corresponding set of S_i.
        /// </summary>
        /// <param name="numberOfChipRuns"></param>
        /// <param name="combined2DConfiguration"></param>
        /// <param name="chipRunsSampleNames"></param>
        /// <param name="chipRunsReagentNames"></param>
        /// <returns></returns>
        private static bool AssignPivotChipRunAndAxialChipRuns(int numberOfChipRuns,
            List<string[]> chipRunsSampleNames, List<string[]> chipRunsReagentNames, 
            Combined2DConfiguration combined2DConfiguration)
        {
            // The pivot run 0 sits at the origin. Point.Empty is also (0,0), so unplaced runs and
            // the pivot look alike; the axial loop starts at index 1, so the pivot is never
            // re-examined.
            combined2DConfiguration.LatticeLocations[0] = new Point(0, 0);
            // First pass: runs that share the pivot's sample key spread along the reagent axis,
            // collecting reagent keys. The second pass swaps the lists, so runs that share the
            // pivot's reagent key spread along the sample axis.
            AnnotationType pivotAnnotationType = AnnotationType.Sample;
            GetAxialChipRunsMatchPivotChipRunAnnotationKey(numberOfChipRuns, 
                chipRunsSampleNames, chipRunsReagentNames, combined2DConfiguration, pivotAnnotationType);
            if (combined2DConfiguration.NumberOfReagentAxisChipRuns < 1)
                return false;

            pivotAnnotationType = AnnotationType.Reagent;
            GetAxialChipRunsMatchPivotChipRunAnnotationKey(numberOfChipRuns, 
                chipRunsReagentNames, chipRunsSampleNames, combined2DConfiguration, pivotAnnotationType);
            if (combined2DConfiguration.NumberOfSampleAxisChipRuns < 1)
                return false;
            // A full lattice needs the run count to equal the product of the two axis counts. For
            // example, 2 sample-axis by 3 reagent-axis needs exactly 6 runs; otherwise interior
            // placement is not attempted.
            int numberOfVertical = combined2DConfiguration.NumberOfSampleAxisChipRuns;
            int numberOfHorizontal = combined2DConfiguration.NumberOfReagentAxisChipRuns;
            // did not match any of 1D ChipRuns
            if (numberOfChipRuns != numberOfVertical * numberOfHorizontal)
                return false;
            return true;
        }

        /// <summary>
        /// Collects the axis keys for one direction. The key of run 0's matching annotations is
        /// compared with every run not yet placed. Each match advances a counter along one axis,
        /// places the run at that coordinate and appends its expanding-side key. Example: with
        /// ReagentsInX in a Sample pass, runs 1 and 3 share run 0's sample key, so they land at
        /// (1,0) and (2,0). The reagent axis keys then become those of runs 0, 1 and 3.
        /// </summary>
        private static void GetAxialChipRunsMatchPivotChipRunAnnotationKey(int numberOfChipRuns, List<string[]> chipRunsMathingAnnotations, 
            List<string[]> chipRunsExpandingAnnotations, Combined2DConfiguration combined2DConfiguration, 
            AnnotationType matchingAnnotationType)
        {
            string keyMatchSampleAnnotation = CreateAnnotationKey(chipRunsMathingAnnotations[0]);
            // Build up list of axial annotations from ChipRunsSampleNames[0]
            List<String> axialAnnotationKeys = matchingAnnotationType == AnnotationType.Sample 
                ? combined2DConfiguration.ReagentAxisKeys : combined2DConfiguration.SampleAxisKeys;
            // The list object comes from the configuration and is cleared, so a repeated call
            // starts fresh with run 0's key always first.
            if (axialAnnotationKeys.Count > 0)
                axialAnnotationKeys.Clear();
            string axialKeyToBeAssigned = CreateAnnotationKey(chipRunsExpandingAnnotations[0]);
            axialAnnotationKeys.Add(axialKeyToBeAssigned);

            // Only one of the two counters moves in a call, so every point placed lies on an axis
            // through the origin.
            int axialChipRunsInRow = 0;// only using for 2D.
            int axialChipRunsInColumn = 0;
            for (int chipRunIndex = 1; chipRunIndex < numberOfChipRuns; ++chipRunIndex)
            {
                // Runs placed in an earlier pass are skipped.
                if (combined2DConfiguration.LatticeLocations[chipRunIndex].Equals(Point.Empty)) // not looked at
                {
                    string key = CreateAnnotationKey(chipRunsMathingAnnotations[chipRunIndex]);
                    if (key.Equals(keyMatchSampleAnnotation))
                    {
                        if (matchingAnnotationType == AnnotationType.Sample)
                            ++axialChipRunsInRow;
                        else if (matchingAnnotationType == AnnotationType.Reagent)
                            ++axialChipRunsInColumn;
                        // ReagentsInX decides which counter becomes X; with reagents along
                        // columns, the sample-pass counter is X.
                        Point location2D = combined2DConfiguration.ReagentsInX ? 
                            new Point(axialChipRunsInRow, axialChipRunsInColumn)
                            : new Point(axialChipRunsInColumn, axialChipRunsInRow);
                        // A location already taken is not assigned again; such a run stays
                        // unplaced and its key is not added.
                        if (!combined2DConfiguration.LatticeLocations.Contains(location2D))
                        {
                            axialKeyToBeAssigned = CreateAnnotationKey(chipRunsExpandingAnnotations[chipRunIndex]);
                            axialAnnotationKeys.Add(axialKeyToBeAssigned);
                            combined2DConfiguration.LatticeLocations[chipRunIndex] = new Point(location2D.X, location2D.Y);
                        }
                       
                    }
                }

            }
            // Set up the array for R_i horizontal
            if (matchingAnnotationType == AnnotationType.Sample)
            {
                // The filled list is written back to the configuration property it came from.
                combined2DConfiguration.ReagentAxisKeys = axialAnnotationKeys;
            }
            else if (matchingAnnotationType == AnnotationType.Reagent)
            {
                combined2DConfiguration.SampleAxisKeys = axialAnnotationKeys;
            }
        }
        #endregion
    }// class
}// namespace
