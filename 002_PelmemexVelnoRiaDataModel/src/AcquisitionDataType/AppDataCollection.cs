/*
 * Loads the dye, quencher and probe type definitions from an XML app data file into the shared
 * static arrays of ChemistryData, and can then merge a second, appending XML file into them.
 * RetrievePreDefinedAppData drives the work: it parses the main file with one CXMLParser and
 * checks its header. It then fills the dye array and, for a full load, the quencher and probe type
 * arrays, linking each probe type to its reporter dye and quencher by case-insensitive name. For a
 * full load with at least one dye it reads the appending file with a second parser into the
 * Appending_ arrays and merges new or changed entries into the main arrays. When anything changed,
 * it writes the merged set back out through AppDataXMLWrapper. Instances come only from
 * GetSingleton, so every caller shares both parsers and the last header read.
 */
using System;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.DataModel.AcquisitionDataType
{
    /// <summary>
    /// Every failure on the load path is logged through ErrorHandlingManager and reported as false.
    /// The only exception handling in the class is around the write-back in
    /// PopulateAppendChemistryData; parser exceptions elsewhere pass straight to the caller.
    /// </summary>
    public class AppDataCollection
    {
        /// <summary>
        /// Parser for the main app data file. PopulateChemistryData reads every value through it,
        /// so those reads only make sense after RetrievePreDefinedAppData has parsed the file with
        /// it.
        /// </summary>
        CXMLParser m_XmlParser;
        /// <summary>
        /// Separate parser for the appending file, so that reading the appending file does not
        /// replace the document m_XmlParser last parsed.
        /// </summary>
        CXMLParser m_XmlAppendParser;
        /// <summary>
        /// Header of the file parsed most recently. AddAppendingAppDataIfAny overwrites the main
        /// file's header with the appending file's. Only its Company field is checked, and a null
        /// there is treated as a header that could not be read.
        /// </summary>
        private PelmemexXmlHeaderInfo m_HeaderInfo;

        /// <summary>
        /// Only GetSingleton takes this lock, and only while creating the instance; the loading
        /// methods run without it.
        /// </summary>
        private static object syncLock = new Object();

        /// <summary>
        /// Each member's name, produced by ToString(), is the literal element or attribute name
        /// passed to the parsers, so renaming or re-spelling a member changes which key is read
        /// from the file. List items are read as elements named Dye, Quencher or ProbeType followed
        /// by a 1-based index. The Quencher member is also the attribute that names a probe type's
        /// quencher.
        /// </summary>
        private enum eChemistryData
        {
            Dyes,
            DefaultAutoExposure,
            Dye,
            Quenchers,
            Quencher,
            ProbeTypes,
            ProbeType,
            Detectors,
            Name,
            ReferenceID,
            Description,
            Barcode,
            /// <summary>
            /// The i, b and d prefixes on these members are part of the attribute names as they
            /// must appear in the file, because ToString() returns the member name unchanged.
            /// </summary>
            iNumOfDyes,
            bCanBeUsedAsPassiveReference,
            dPassiveReferenceDefaultExposureTime,
            EmissionWaveLength,
            ExcitationWaveLength,
            EmissionFilterWaveLength,
            ExcitationFilterWaveLength,
            EmissionFilterBandwidth,
            ExcitationFilterBandwidth,
            iNumOfQuenchers,
            bEmissionType,
            iNumOfProbeTypes,
            ReporterDye,
            dDefaultExposureTime,
            dTargetInitialUpperIntensity,
            dTargetInitialDesiredIntensity,
            dTargetInitialLowerIntensity,
            /// <summary>
            /// The only attribute treated as optional: a dye that lacks it gets a ratio of 1.0
            /// instead of failing the load.
            /// </summary>
            ExposureRatio60To20            
        }
        /// <summary>
        /// Private, so GetSingleton is the only way to get an instance. It only creates the two
        /// parsers; no file is read until RetrievePreDefinedAppData is called.
        /// </summary>
        private AppDataCollection()
        {
            m_XmlParser = new CXMLParser();
            m_XmlAppendParser = new CXMLParser();
        }

        /// <summary>
        /// Returns true when the requested data is in ChemistryData, either already or after this
        /// call loads it. With bRetrieveDyeInformationOnly set, only dyes are loaded and the
        /// appending file is never read. A failure in the main file is logged and returns false,
        /// while the outcome of the appending step never changes the result.
        /// </summary>
        public bool RetrievePreDefinedAppData(bool bRetrieveDyeInformationOnly)
        {
            // Any non-null DyeArray counts as already loaded for a dye-only request. A full request
            // also needs the quencher and probe type arrays. A load that failed after allocating
            // those arrays is also taken as loaded.
            if (ChemistryData.DyeArray != null && (bRetrieveDyeInformationOnly ||
                (ChemistryData.QuencherArray != null && ChemistryData.ProbeTypeArray != null)))
                return true;
                
            // The main file is parsed first, and every later GetAttributeValue call on m_XmlParser
            // reads from this parse. The path and the expected root element name both come from
            // XML_FILE_PATH.
            bool r = m_XmlParser.ParseXMLFile(XML_FILE_PATH.strAppDataXmlfile, XML_FILE_PATH.strAppDataRoot);
            if (r == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataLogicErr,
                   "Failed to process " + XML_FILE_PATH.strAppDataXmlfile + " with Root =" + XML_FILE_PATH.strAppDataRoot);
                // Returning here leaves every ChemistryData array exactly as it was before the
                // call.
                return false;
            }

            // A header without a Company value stops the load before any ChemistryData array is
            // replaced.
            m_HeaderInfo = m_XmlParser.ReadHeaderInfo();
            if (m_HeaderInfo.Company == null)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataLogicErr,
                    "Failed to read Header " + XML_FILE_PATH.strAppDataXmlfile + " with Root =" + XML_FILE_PATH.strAppDataRoot);
                return false;
            }

            // If this fails partway, the arrays replaced so far keep the entries read before the
            // failing attribute. The failing entry is partly filled, and the entries after it stay
            // null.
            r = this.PopulateChemistryData(bRetrieveDyeInformationOnly);
            if (r == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataLogicErr,
                    "Failed to retrieve Chemistry Data from  " + XML_FILE_PATH.strAppDataXmlfile);
                return false;
            }

            // The appending step needs a full load and at least one dye, because
            // PopulateAppendChemistryData copies the auto-exposure defaults from DyeArray[0], and
            // with zero dyes that index would throw. The step's result is discarded, so a missing
            // or broken appending file still lets this call return true.
            if (!bRetrieveDyeInformationOnly && ChemistryData.DyeArray.Length > 0)
                this.AddAppendingAppDataIfAny();

            return true;
        }

        private bool AddAppendingAppDataIfAny()
        {
            // A failed parse returns false without a log entry, so an appending file that cannot
            // be parsed is passed over quietly. The appending file must use the same root element
            // name as the main file.
            bool r = m_XmlAppendParser.ParseXMLFile(XML_FILE_PATH.strAppDataAppendXmlfile, XML_FILE_PATH.strAppDataRoot);
            if (r == false)
            {
                return false;
            }

            // From here m_HeaderInfo describes the appending file, not the main one.
            m_HeaderInfo = m_XmlAppendParser.ReadHeaderInfo();
            if (m_HeaderInfo.Company == null)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataLogicErr,
                    "Failed to read Header " + XML_FILE_PATH.strAppDataXmlfile + " with Root =" + XML_FILE_PATH.strAppDataRoot);
                return false;
            }

            // A false result here covers both a missing attribute in the appending file and a
            // failed write-back of the merged data.
            r = this.PopulateAppendChemistryData();
            if (r == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataLogicErr,
                    "Failed to append Chemistry Data from  " + XML_FILE_PATH.strAppDataAppendXmlfile);
                return false;
            }

            return true;
        }

        
        /// <summary>
        /// Reads the main file into ChemistryData.DyeArray and, unless bRetrieveDyeInformationOnly
        /// is set, into QuencherArray and ProbeTypeArray as well. Each array is sized from a count
        /// attribute and then filled entry by entry. Any missing required attribute logs the
        /// element and attribute names and returns false at once, without reading further. For
        /// example, iNumOfDyes = 2 makes it read elements Dye1 and Dye2.
        /// </summary>
        private bool PopulateChemistryData(bool bRetrieveDyeInformationOnly)
        {
            String strKeyName;
            int nDyeSize = 0;
            int nQuencherSize = 0;
            int nProbeTypeSize = 0;
            int i = 0;

            // The dye count comes from the iNumOfDyes attribute of the Dyes element. A count of
            // zero gives an empty DyeArray, which later stops RetrievePreDefinedAppData from
            // running the appending step.
            if (m_XmlParser.GetAttributeValue(eChemistryData.Dyes.ToString(), eChemistryData.iNumOfDyes.ToString(), ref nDyeSize) == false) 
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                    "Failed to retrieve " + eChemistryData.Dyes.ToString() + "->" + eChemistryData.iNumOfDyes.ToString());
                return false;
            }

            // The four auto-exposure values are read once from the DefaultAutoExposure element and
            // copied into every dye below. They are read before DyeArray is replaced, so a failure
            // here, or in the dye count above, leaves the previous DyeArray, possibly null, in
            // place.
            _DyeDefaultAutoExposure defaultAutoExposure = new _DyeDefaultAutoExposure();

            if (m_XmlParser.GetAttributeValue(eChemistryData.DefaultAutoExposure.ToString(), eChemistryData.dPassiveReferenceDefaultExposureTime.ToString(), ref defaultAutoExposure.dPassiveReferenceDefaultExposureTime) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                    "Failed to retrieve " + eChemistryData.DefaultAutoExposure.ToString() + "->" + eChemistryData.dPassiveReferenceDefaultExposureTime.ToString());
                return false;
            }

            if (m_XmlParser.GetAttributeValue(eChemistryData.DefaultAutoExposure.ToString(), eChemistryData.dTargetInitialUpperIntensity.ToString(), ref defaultAutoExposure.dTargetInitialUpperIntensity) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                    "Failed to retrieve " + eChemistryData.DefaultAutoExposure.ToString() + "->" + eChemistryData.dTargetInitialUpperIntensity.ToString());
                return false;
            }

            if (m_XmlParser.GetAttributeValue(eChemistryData.DefaultAutoExposure.ToString(), eChemistryData.dTargetInitialDesiredIntensity.ToString(), ref defaultAutoExposure.dTargetInitialDesiredIntensity) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                    "Failed to retrieve " + eChemistryData.DefaultAutoExposure.ToString() + "->" + eChemistryData.dTargetInitialDesiredIntensity.ToString());
                return false;
            }

            if (m_XmlParser.GetAttributeValue(eChemistryData.DefaultAutoExposure.ToString(), eChemistryData.dTargetInitialLowerIntensity.ToString(), ref defaultAutoExposure.dTargetInitialLowerIntensity) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                    "Failed to retrieve " + eChemistryData.DefaultAutoExposure.ToString() + "->" + eChemistryData.dTargetInitialLowerIntensity.ToString());
                return false;
            }
            
            // From this point the previous DyeArray is gone. A failure inside the loop leaves this
            // new array holding the dyes read so far, with the failing dye partly filled and the
            // rest null.
            ChemistryData.DyeArray = new Dye[nDyeSize];

            for (i = 0; i < nDyeSize; i++)
            {
                ChemistryData.DyeArray[i] = new Dye();
                // Element names are 1-based: i = 0 reads Dye1, and i = 4 reads Dye5.
                strKeyName = eChemistryData.Dye.ToString() + Convert.ToString(i + 1);

                // Each value is passed by ref, so a successful read writes straight into the field
                // of the new dye.
                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.Name.ToString(), ref ChemistryData.DyeArray[i].Name) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Name.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ReferenceID.ToString(), ref ChemistryData.DyeArray[i].ReferenceID) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ReferenceID.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.Description.ToString(), ref ChemistryData.DyeArray[i].Description) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Description.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.Barcode.ToString(), ref ChemistryData.DyeArray[i].Barcode) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Barcode.ToString());
                    return false;
                }

                // Wavelength and filter values go into d-prefixed double fields, but the attribute
                // names in the file carry no prefix, unlike the count and flag attributes.
                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.EmissionWaveLength.ToString(), ref ChemistryData.DyeArray[i].dEmissionWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionWaveLength.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationWaveLength.ToString(), ref ChemistryData.DyeArray[i].dExcitationWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationWaveLength.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.EmissionFilterWaveLength.ToString(), ref ChemistryData.DyeArray[i].dEmissionFilterWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionFilterWaveLength.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationFilterWaveLength.ToString(), ref ChemistryData.DyeArray[i].dExcitationFilterWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationFilterWaveLength.ToString());
                    return false;
                }

                // The file's EmissionFilterBandwidth attribute fills the field
                // dEmissionFilterWaveBandwidth, and the two names differ, so a search for one will
                // not find the other. The excitation bandwidth below follows the same pattern.
                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.EmissionFilterBandwidth.ToString(), ref ChemistryData.DyeArray[i].dEmissionFilterWaveBandwidth) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionFilterBandwidth.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationFilterBandwidth.ToString(), ref ChemistryData.DyeArray[i].dExcitationFilterWaveBandwidth) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationFilterBandwidth.ToString());
                    return false;
                }

                // This flag decides in AddAppending whether an appended dye may be added to the
                // main set.
                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.bCanBeUsedAsPassiveReference.ToString(), ref ChemistryData.DyeArray[i].bCanBeUsedAsPassiveReference) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.bCanBeUsedAsPassiveReference.ToString());
                    return false;
                }

                // This is the only attribute whose absence does not abort the load; the dye falls
                // back to a ratio of 1.0.
                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ExposureRatio60To20.ToString(), ref ChemistryData.DyeArray[i].d60To20ExposureRatio) == false)
                {
                    ChemistryData.DyeArray[i].d60To20ExposureRatio = 1.0;
                }

                // Every dye gets the same four values read from the single DefaultAutoExposure
                // element; the dye elements themselves are not asked for them.
                ChemistryData.DyeArray[i].dPassiveReferenceDefaultExposureTime = defaultAutoExposure.dPassiveReferenceDefaultExposureTime;
                ChemistryData.DyeArray[i].dTargetInitialUpperIntensity = defaultAutoExposure.dTargetInitialUpperIntensity;
                ChemistryData.DyeArray[i].dTargetInitialDesiredIntensity = defaultAutoExposure.dTargetInitialDesiredIntensity;
                ChemistryData.DyeArray[i].dTargetInitialLowerIntensity = defaultAutoExposure.dTargetInitialLowerIntensity;
            }

            // A dye-only load stops here. It leaves QuencherArray and ProbeTypeArray as they were,
            // possibly null, and skips the probe type linking.
            if (bRetrieveDyeInformationOnly)
                return true;

            // The quencher count comes from the Quenchers element. QuencherArray is replaced only
            // after this read, so a failure here keeps the previous array.
            if (m_XmlParser.GetAttributeValue(eChemistryData.Quenchers.ToString(), eChemistryData.iNumOfQuenchers.ToString(), ref nQuencherSize) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                    "Failed to retrieve " + eChemistryData.Quenchers.ToString() + "->" + eChemistryData.iNumOfQuenchers.ToString());
                return false;
            }

            // A count of zero gives an empty array and skips the loop, and probe type quenchers
            // then stay as name-only placeholders.
            ChemistryData.QuencherArray = new Quencher[nQuencherSize];

            for (i = 0; i < nQuencherSize; i++)
            {
                ChemistryData.QuencherArray[i] = new Quencher();
                // Quencher elements use the same 1-based naming: Quencher1, Quencher2 and so on.
                strKeyName = eChemistryData.Quencher.ToString() + Convert.ToString(i + 1);

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.Name.ToString(), ref ChemistryData.QuencherArray[i].Name) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Name.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ReferenceID.ToString(), ref ChemistryData.QuencherArray[i].ReferenceID) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ReferenceID.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.Description.ToString(), ref ChemistryData.QuencherArray[i].Description) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Description.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.Barcode.ToString(), ref ChemistryData.QuencherArray[i].Barcode) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Barcode.ToString());
                    return false;
                }

                // Quenchers carry a bEmissionType flag but have no passive-reference flag,
                // exposure ratio or auto-exposure values, unlike dyes.
                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.bEmissionType.ToString(), ref ChemistryData.QuencherArray[i].bEmissionType) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.bEmissionType.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.EmissionWaveLength.ToString(), ref ChemistryData.QuencherArray[i].dEmissionWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionWaveLength.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationWaveLength.ToString(), ref ChemistryData.QuencherArray[i].dExcitationWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationWaveLength.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.EmissionFilterWaveLength.ToString(), ref ChemistryData.QuencherArray[i].dEmissionFilterWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionFilterWaveLength.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationFilterWaveLength.ToString(), ref ChemistryData.QuencherArray[i].dExcitationFilterWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationFilterWaveLength.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.EmissionFilterBandwidth.ToString(), ref ChemistryData.QuencherArray[i].dEmissionFilterWaveBandwidth) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionFilterBandwidth.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationFilterBandwidth.ToString(), ref ChemistryData.QuencherArray[i].dExcitationFilterWaveBandwidth) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationFilterBandwidth.ToString());
                    return false;
                }
            }

            // Probe types are read last, so the dye and quencher arrays are already complete when
            // the names are linked at the end.
            if (m_XmlParser.GetAttributeValue(eChemistryData.ProbeTypes.ToString(), eChemistryData.iNumOfProbeTypes.ToString(), ref nProbeTypeSize) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                    "Failed to retrieve " + eChemistryData.ProbeTypes.ToString() + "->" + eChemistryData.iNumOfProbeTypes.ToString());
                return false;
            }

            // From here the previous ProbeTypeArray is gone. A failure in the loop leaves the
            // probe types read so far, with the failing one partly filled and the rest null.
            ChemistryData.ProbeTypeArray = new ProbeType[nProbeTypeSize];

            for (i = 0; i < nProbeTypeSize; i++)
            {
                ChemistryData.ProbeTypeArray[i] = new ProbeType();
                // Probe type elements are named ProbeType1, ProbeType2 and so on.
                strKeyName = eChemistryData.ProbeType.ToString() + Convert.ToString(i + 1);

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.Name.ToString(), ref ChemistryData.ProbeTypeArray[i].Name) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Name.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ReferenceID.ToString(), ref ChemistryData.ProbeTypeArray[i].ReferenceID) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ReferenceID.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.Description.ToString(), ref ChemistryData.ProbeTypeArray[i].Description) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Description.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.Barcode.ToString(), ref ChemistryData.ProbeTypeArray[i].Barcode) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Barcode.ToString());
                    return false;
                }

                // Unlike dyes, each probe type carries its own default exposure time and three
                // target intensities, and all four are required.
                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.dDefaultExposureTime.ToString(), ref ChemistryData.ProbeTypeArray[i].dDefaultExposureTime) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.dDefaultExposureTime.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.dTargetInitialUpperIntensity.ToString(), ref ChemistryData.ProbeTypeArray[i].dTargetInitialUpperIntensity) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.dTargetInitialUpperIntensity.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.dTargetInitialDesiredIntensity.ToString(), ref ChemistryData.ProbeTypeArray[i].dTargetInitialDesiredIntensity) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.dTargetInitialDesiredIntensity.ToString());
                    return false;
                }

                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.dTargetInitialLowerIntensity.ToString(), ref ChemistryData.ProbeTypeArray[i].dTargetInitialLowerIntensity) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.dTargetInitialLowerIntensity.ToString());
                    return false;
                }

                //Note here because we store Quencher and Reporter Dye as Name,we need to remember add 
                //these asscoiations later
                ChemistryData.ProbeTypeArray[i].ReporterDye = new Dye();
                // Only the reporter dye's name is read into a fresh Dye object. If no dye in
                // DyeArray matches that name, this name-only placeholder is what the probe type
                // keeps.
                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.ReporterDye.ToString(), ref ChemistryData.ProbeTypeArray[i].ReporterDye.Name) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ReporterDye.ToString());
                    return false;
                }

                // The probe type's quencher is named by an attribute called Quencher, the same
                // word used as the prefix of the Quencher1, Quencher2 elements. The fresh Quencher
                // holds only that name until linking.
                ChemistryData.ProbeTypeArray[i].quencher = new Quencher();
                if (m_XmlParser.GetAttributeValue(strKeyName, eChemistryData.Quencher.ToString(), ref ChemistryData.ProbeTypeArray[i].quencher.Name) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Quencher.ToString());
                    return false;
                }
            }

            // Runs only on a full load, after all three arrays are filled. Its result is always
            // true and is not checked.
            FillProbeTypeReporterDyesAndQuencherInfo();

            return true;
        }

        /// <summary>
        /// Does the same reading as PopulateChemistryData for the appending file, filling
        /// Appending_DyeArray, Appending_QuencherArray and Appending_ProbeTypeArray. It then links
        /// those probe types within the appending arrays and merges them through AddAppending. When
        /// the merge changed anything, it rewrites the app data through AppDataXMLWrapper. The
        /// appending file is not asked for DefaultAutoExposure, so dyes take those values from the
        /// main data instead.
        /// </summary>
        private bool PopulateAppendChemistryData()
        {
            String strKeyName;
            int nDyeSize = 0;
            int nQuencherSize = 0;
            int nProbeTypeSize = 0;
            int i = 0;

            #region Dye
            // All three counts are required in the appending file too. A missing dye count aborts
            // before any Appending_ array is replaced.
            if (m_XmlAppendParser.GetAttributeValue(eChemistryData.Dyes.ToString(), eChemistryData.iNumOfDyes.ToString(), ref nDyeSize) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                    "Failed to retrieve " + eChemistryData.Dyes.ToString() + "->" + eChemistryData.iNumOfDyes.ToString());
                return false;
            }

            ChemistryData.Appending_DyeArray = new Dye[nDyeSize];

            for (i = 0; i < nDyeSize; i++)
            {
                ChemistryData.Appending_DyeArray[i] = new Dye();
                // Same 1-based element names as the main file, Dye1, Dye2 and so on, read here
                // from the appending document.
                strKeyName = eChemistryData.Dye.ToString() + Convert.ToString(i + 1);

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.Name.ToString(), ref ChemistryData.Appending_DyeArray[i].Name) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Name.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ReferenceID.ToString(), ref ChemistryData.Appending_DyeArray[i].ReferenceID) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ReferenceID.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.Description.ToString(), ref ChemistryData.Appending_DyeArray[i].Description) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Description.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.Barcode.ToString(), ref ChemistryData.Appending_DyeArray[i].Barcode) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Barcode.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.EmissionWaveLength.ToString(), ref ChemistryData.Appending_DyeArray[i].dEmissionWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionWaveLength.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationWaveLength.ToString(), ref ChemistryData.Appending_DyeArray[i].dExcitationWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationWaveLength.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.EmissionFilterWaveLength.ToString(), ref ChemistryData.Appending_DyeArray[i].dEmissionFilterWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionFilterWaveLength.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationFilterWaveLength.ToString(), ref ChemistryData.Appending_DyeArray[i].dExcitationFilterWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationFilterWaveLength.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.EmissionFilterBandwidth.ToString(), ref ChemistryData.Appending_DyeArray[i].dEmissionFilterWaveBandwidth) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionFilterBandwidth.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationFilterBandwidth.ToString(), ref ChemistryData.Appending_DyeArray[i].dExcitationFilterWaveBandwidth) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationFilterBandwidth.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.bCanBeUsedAsPassiveReference.ToString(), ref ChemistryData.Appending_DyeArray[i].bCanBeUsedAsPassiveReference) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.bCanBeUsedAsPassiveReference.ToString());
                    return false;
                }

                // As in the main file, a missing ratio defaults to 1.0 instead of aborting. This
                // value matters in AddAppending, where it can overwrite an existing dye's ratio.
                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ExposureRatio60To20.ToString(), ref ChemistryData.Appending_DyeArray[i].d60To20ExposureRatio) == false)
                {
                    ChemistryData.Appending_DyeArray[i].d60To20ExposureRatio = 1.0;
                }

                // Each appended dye copies the four auto-exposure values from the first main dye.
                // This needs DyeArray to hold at least one entry, which RetrievePreDefinedAppData
                // checks before calling in; any new caller must ensure the same.
                ChemistryData.Appending_DyeArray[i].dPassiveReferenceDefaultExposureTime = ChemistryData.DyeArray[0].dPassiveReferenceDefaultExposureTime;
                ChemistryData.Appending_DyeArray[i].dTargetInitialUpperIntensity = ChemistryData.DyeArray[0].dTargetInitialUpperIntensity;
                ChemistryData.Appending_DyeArray[i].dTargetInitialDesiredIntensity = ChemistryData.DyeArray[0].dTargetInitialDesiredIntensity;
                ChemistryData.Appending_DyeArray[i].dTargetInitialLowerIntensity = ChemistryData.DyeArray[0].dTargetInitialLowerIntensity;
            }
            #endregion

            #region Quencher

            // An appending file must state a quencher count even when it adds no quenchers; zero
            // is accepted and gives an empty array.
            if (m_XmlAppendParser.GetAttributeValue(eChemistryData.Quenchers.ToString(), eChemistryData.iNumOfQuenchers.ToString(), ref nQuencherSize) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                    "Failed to retrieve " + eChemistryData.Quenchers.ToString() + "->" + eChemistryData.iNumOfQuenchers.ToString());
                return false;
            }

            ChemistryData.Appending_QuencherArray = new Quencher[nQuencherSize];

            for (i = 0; i < nQuencherSize; i++)
            {
                ChemistryData.Appending_QuencherArray[i] = new Quencher();
                // Same Quencher1, Quencher2 naming as in the main file.
                strKeyName = eChemistryData.Quencher.ToString() + Convert.ToString(i + 1);

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.Name.ToString(), ref ChemistryData.Appending_QuencherArray[i].Name) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Name.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ReferenceID.ToString(), ref ChemistryData.Appending_QuencherArray[i].ReferenceID) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ReferenceID.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.Description.ToString(), ref ChemistryData.Appending_QuencherArray[i].Description) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Description.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.Barcode.ToString(), ref ChemistryData.Appending_QuencherArray[i].Barcode) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Barcode.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.bEmissionType.ToString(), ref ChemistryData.Appending_QuencherArray[i].bEmissionType) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.bEmissionType.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.EmissionWaveLength.ToString(), ref ChemistryData.Appending_QuencherArray[i].dEmissionWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionWaveLength.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationWaveLength.ToString(), ref ChemistryData.Appending_QuencherArray[i].dExcitationWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationWaveLength.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.EmissionFilterWaveLength.ToString(), ref ChemistryData.Appending_QuencherArray[i].dEmissionFilterWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionFilterWaveLength.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationFilterWaveLength.ToString(), ref ChemistryData.Appending_QuencherArray[i].dExcitationFilterWaveLength) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationFilterWaveLength.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.EmissionFilterBandwidth.ToString(), ref ChemistryData.Appending_QuencherArray[i].dEmissionFilterWaveBandwidth) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.EmissionFilterBandwidth.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ExcitationFilterBandwidth.ToString(), ref ChemistryData.Appending_QuencherArray[i].dExcitationFilterWaveBandwidth) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ExcitationFilterBandwidth.ToString());
                    return false;
                }
            }
            #endregion

            #region ProbeType

            // An appending file must state a probe type count too. Zero gives an empty array, and
            // then AddAppending changes no probe types.
            if (m_XmlAppendParser.GetAttributeValue(eChemistryData.ProbeTypes.ToString(), eChemistryData.iNumOfProbeTypes.ToString(), ref nProbeTypeSize) == false)
            {
                ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                    "Failed to retrieve " + eChemistryData.ProbeTypes.ToString() + "->" + eChemistryData.iNumOfProbeTypes.ToString());
                return false;
            }

            ChemistryData.Appending_ProbeTypeArray = new ProbeType[nProbeTypeSize];

            for (i = 0; i < nProbeTypeSize; i++)
            {
                ChemistryData.Appending_ProbeTypeArray[i] = new ProbeType();
                // Same ProbeType1, ProbeType2 naming as in the main file.
                strKeyName = eChemistryData.ProbeType.ToString() + Convert.ToString(i + 1);

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.Name.ToString(), ref ChemistryData.Appending_ProbeTypeArray[i].Name) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Name.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ReferenceID.ToString(), ref ChemistryData.Appending_ProbeTypeArray[i].ReferenceID) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ReferenceID.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.Description.ToString(), ref ChemistryData.Appending_ProbeTypeArray[i].Description) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Description.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.Barcode.ToString(), ref ChemistryData.Appending_ProbeTypeArray[i].Barcode) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Barcode.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.dDefaultExposureTime.ToString(), ref ChemistryData.Appending_ProbeTypeArray[i].dDefaultExposureTime) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.dDefaultExposureTime.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.dTargetInitialUpperIntensity.ToString(), ref ChemistryData.Appending_ProbeTypeArray[i].dTargetInitialUpperIntensity) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.dTargetInitialUpperIntensity.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.dTargetInitialDesiredIntensity.ToString(), ref ChemistryData.Appending_ProbeTypeArray[i].dTargetInitialDesiredIntensity) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.dTargetInitialDesiredIntensity.ToString());
                    return false;
                }

                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.dTargetInitialLowerIntensity.ToString(), ref ChemistryData.Appending_ProbeTypeArray[i].dTargetInitialLowerIntensity) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.dTargetInitialLowerIntensity.ToString());
                    return false;
                }

                //Note here because we store Quencher and Reporter Dye as Name,we need to remember add 
                //these asscoiations later
                ChemistryData.Appending_ProbeTypeArray[i].ReporterDye = new Dye();
                // The reporter dye and quencher are again read as names into placeholder objects,
                // to be resolved against the appending arrays only.
                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.ReporterDye.ToString(), ref ChemistryData.Appending_ProbeTypeArray[i].ReporterDye.Name) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.ReporterDye.ToString());
                    return false;
                }

                ChemistryData.Appending_ProbeTypeArray[i].quencher = new Quencher();
                if (m_XmlAppendParser.GetAttributeValue(strKeyName, eChemistryData.Quencher.ToString(), ref ChemistryData.Appending_ProbeTypeArray[i].quencher.Name) == false)
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.AppDataFileRetrieveErr,
                        "Failed to retrieve " + strKeyName + "->" + eChemistryData.Quencher.ToString());
                    return false;
                }
            }

            // Appending probe types are linked only against Appending_DyeArray and
            // Appending_QuencherArray. A reporter dye or quencher named only in the main file is
            // not found here, and the probe keeps its name-only placeholder.
            FillAppendingProbeTypeReporterDyesAndQuencherInfo();
            #endregion

            // AddAppending returns true only when it added or updated something in the main data.
            // With no change, nothing is written and this method returns true.
            if (AddAppending())
            {
                try
                {
                    // The wrapper first loads the current definitions. The dye, quencher and probe
                    // lists are then cleared and rebuilt from the merged ChemistryData arrays, and
                    // everything is saved in one write.
                    AppDataXMLWrapper.AppDataXMLWrapper w = new AppDataXMLWrapper.AppDataXMLWrapper();

                    try
                    {
                        // Filter definitions are loaded but are neither cleared nor rebuilt below.
                        w.LoadFilterDefinitions();
                    }
                    catch
                    {
                        //Need to catch this exception due to cases where detector has not been reviewed
                        // thus causing a crash when loading the data
                    }

                    // These loads have no handler of their own. An exception here or later is
                    // caught by the outer handler and makes this method return false.
                    w.LoadDyeDefinitions();
                    w.LoadProbeDefinitions();
                    w.LoadQuencherDefinitions();

                    // Clearing first means the saved dye list is rebuilt from
                    // ChemistryData.DyeArray as it stands after the merge, in array order, rather
                    // than added on top of the loaded definitions.
                    w.ClearDyes();

                    foreach (Dye d in ChemistryData.DyeArray)
                    {
                        w.AddDye(new AppDataXMLWrapper.DyeDefinition(d));
                    }

                    // Quenchers are rebuilt the same way from the merged QuencherArray.
                    w.ClearQuenchers();

                    foreach (Quencher q in ChemistryData.QuencherArray)
                    {
                        w.AddQuencher(new AppDataXMLWrapper.QuencherDefinition(q));
                    }

                    // Probe definitions are rebuilt from ProbeTypeArray, whose reporter dye and
                    // quencher links were set when the data was loaded or merged.
                    w.ClearProbes();

                    foreach (ProbeType p in ChemistryData.ProbeTypeArray)
                    {
                        w.AddProbe(new AppDataXMLWrapper.ProbeDefinition(p));
                    }
                    
                    // If the save throws, the in-memory merge in ChemistryData has already
                    // happened and stays in place, while this method reports false.
                    w.SaveXMLFile();
                }
                catch (System.Exception)
                {
                    // could not write out new appdata
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Merges the Appending_ arrays into the main ChemistryData data, matching entries by name
        /// through the ChemistryData Find methods, and reports whether anything changed. Missing
        /// probe types, missing quenchers and missing passive-reference dyes are added. For entries
        /// returned by the two FindWithDifferent methods, only a probe type's desired target
        /// intensity and a dye's 60-to-20 exposure ratio are copied over.
        /// </summary>
        private bool AddAppending()
        {
            bool bChanged = false;

            foreach (ProbeType p in ChemistryData.Appending_ProbeTypeArray)
            {
                // A probe type with no name match is passed to AddProbeType as the appended object
                // itself. Its reporter dye and quencher links point to appending objects, not to
                // entries in the main arrays.
                ProbeType pt = ChemistryData.FindProbeType(p.Name);

                if (pt == null)
                {
                    ChemistryData.AddProbeType(p);
                    bChanged = true;
                }

                // This check runs for every appended probe type, including one just added.
                // Whatever match it returns gets only dTargetInitialDesiredIntensity copied; its
                // upper and lower targets are left unchanged.
                ProbeType pValue = ChemistryData.FindProbeTypeWithDifferentTargetIntensity(p);

                if (pValue != null)
                {
                    pValue.dTargetInitialDesiredIntensity = p.dTargetInitialDesiredIntensity;
                    bChanged = true;
                }
            }

            foreach (Quencher q in ChemistryData.Appending_QuencherArray)
            {
                // Quenchers are only ever added when missing; no field of an existing quencher is
                // changed here.
                Quencher t = ChemistryData.FindQuencher(q.Name);

                if (t == null)
                {
                    // This branch runs only after FindQuencher found no match, so bChanged is set
                    // each time it runs.
                    ChemistryData.AddQuencherIfNotExist(q);
                    bChanged = true;
                }
            }

            foreach (Dye d in ChemistryData.Appending_DyeArray)
            {
                // Only dyes flagged as usable as a passive reference are added when missing. Other
                // appended dyes are never added, even when an appended probe type names them as
                // its reporter dye.
                if (d.bCanBeUsedAsPassiveReference)
                {
                    Dye dt = ChemistryData.FindDye(d.Name);

                    if (dt == null)
                    {
                        ChemistryData.AddDyeIfNotExist(d);
                        bChanged = true;
                    }
                }

                // This runs for every appended dye, flagged or not, so an existing dye's 60-to-20
                // exposure ratio can be updated from the appending file. Only that one field is
                // copied.
                Dye t = ChemistryData.FindDyeWithDifferentExpoRatio(d);

                if (t != null)
                {
                    t.d60To20ExposureRatio = d.d60To20ExposureRatio;
                    bChanged = true;
                }
            }

            // True if any probe type, quencher or dye was added or any intensity or ratio was
            // updated; this is what triggers the write-back in PopulateAppendChemistryData.
            return bChanged;
        }

        /// <summary>
        /// Fill The ProbeType structure with the correct reporter dye object reference and quencher object information
        /// </summary>
        /// <returns></returns>
        private bool FillProbeTypeReporterDyesAndQuencherInfo()
        {
            // For each probe type, replaces the name-only ReporterDye and quencher placeholders
            // with the first DyeArray and QuencherArray entries whose names match ignoring case,
            // so the probe type then shares those objects. For example, a probe naming reporter
            // dye "dyeA" links to a DyeArray entry named "DyeA". A name with no match keeps its
            // placeholder, and the method always returns true. The work grows as probe count times
            // the sum of dye and quencher counts.
            int nProbeTypeSize = ChemistryData.ProbeTypeArray.Length;
            int nDyeSize = ChemistryData.DyeArray.Length;
            int nQuencherSize = ChemistryData.QuencherArray.Length;

            for (int i = 0; i < nProbeTypeSize; i++)
            {
                for (int j = 0; j < nDyeSize; j++)
                {
                    // String.Compare with ignoreCase set to true. The break keeps the first match
                    // when two dyes share a name in any casing.
                    if (String.Compare(ChemistryData.ProbeTypeArray[i].ReporterDye.Name, ChemistryData.DyeArray[j].Name, true) == 0)
                    {
                        // After this assignment the probe type and DyeArray hold the same Dye
                        // object, so a later change to that dye is seen through the probe type as
                        // well.
                        ChemistryData.ProbeTypeArray[i].ReporterDye = ChemistryData.DyeArray[j];
                        break;
                    }
                }
                for (int j = 0; j < nQuencherSize; j++)
                {
                    // Quencher names are matched the same way: case-insensitive, with the first
                    // match winning.
                    if (String.Compare(ChemistryData.ProbeTypeArray[i].quencher.Name, ChemistryData.QuencherArray[j].Name, true) == 0)
                    {
                        ChemistryData.ProbeTypeArray[i].quencher = ChemistryData.QuencherArray[j];
                        break;
                    }
                }
            }

            // Always true; neither caller checks this result.
            return true;
        }

        /// <summary>
        /// Fill The ProbeType structure with the correct reporter dye object reference and quencher object information
        /// </summary>
        /// <returns></returns>
        private bool FillAppendingProbeTypeReporterDyesAndQuencherInfo()
        {
            // Same linking as FillProbeTypeReporterDyesAndQuencherInfo, but confined to the
            // appending arrays: each Appending_ProbeTypeArray entry is matched only against
            // Appending_DyeArray and Appending_QuencherArray.
            int nProbeTypeSize = ChemistryData.Appending_ProbeTypeArray.Length;
            int nDyeSize = ChemistryData.Appending_DyeArray.Length;
            int nQuencherSize = ChemistryData.Appending_QuencherArray.Length;

            for (int i = 0; i < nProbeTypeSize; i++)
            {
                for (int j = 0; j < nDyeSize; j++)
                {
                    // Case-insensitive match against appending dyes only; the first matching name
                    // wins.
                    if (String.Compare(ChemistryData.Appending_ProbeTypeArray[i].ReporterDye.Name, ChemistryData.Appending_DyeArray[j].Name, true) == 0)
                    {
                        ChemistryData.Appending_ProbeTypeArray[i].ReporterDye = ChemistryData.Appending_DyeArray[j];
                        break;
                    }
                }
                for (int j = 0; j < nQuencherSize; j++)
                {
                    if (String.Compare(ChemistryData.Appending_ProbeTypeArray[i].quencher.Name, ChemistryData.Appending_QuencherArray[j].Name, true) == 0)
                    {
                        ChemistryData.Appending_ProbeTypeArray[i].quencher = ChemistryData.Appending_QuencherArray[j];
                        break;
                    }
                }
            }

            // Always true; PopulateAppendChemistryData ignores this result.
            return true;
        }


        /// <summary>
        /// Typed as object and cast on return. It is set once under syncLock and never cleared in
        /// this class, so the same instance, with its two parsers and header, is returned from then
        /// on.
        /// </summary>
        private static object instance = null;
        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once the instance exists,
        /// and the inner test under syncLock keeps two threads that both saw null from each
        /// creating an instance. Getting the instance loads nothing; callers must still call
        /// RetrievePreDefinedAppData.
        /// </summary>
        public static AppDataCollection GetSingleton()
        {
            if (instance == null)
            {
                lock (syncLock)
                {
                    if (instance == null)
                    {
                        instance = new AppDataCollection();
                    }
                }
            }

            return (AppDataCollection)instance;
        }
    }
}
