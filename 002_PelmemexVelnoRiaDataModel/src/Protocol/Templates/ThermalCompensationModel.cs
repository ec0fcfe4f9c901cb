/*
 * Loads thermal compensation settings from the configured compensation-model XML file into a tree
 * of objects. ThermalCompensationModels.ReadThermalCompensationModelFile finds the system
 * compensation element and parses numbered CompensationScheme children. Each scheme parses
 * numbered Compensation children, and each compensation parses numbered Overshoot children; every
 * level steps into its element through the shared CXMLParser and steps back out. GetCompensation
 * then searches the loaded schemes for a compensation by ID. Each parse method reports failure
 * through its bool result.
 */
using System;

using System.Collections;
using System.Windows.Forms;
using Pelmemex.VelnoRia;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.ErrorHandle;




namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    public class ThermalCompensationOvershoot
    {
        public enum XMLAtrrib
        {
            Index,
            Overshoot,
            Duration,
            RampRate,
            Wait
        }

        public override string ToString()
        {
            return nIndex.ToString();
        }

        /// <summary>
        /// Index, overshoot, ramp rate and wait are public fields read straight into by
        /// ParseThermalCompensationOvershoot. Only Duration and RampRate have property wrappers.
        /// </summary>
        public int nIndex;
        public double dOvershoot;
        int nDuration = 0;
        public int Duration
        {
            get { return nDuration; }
            set { nDuration = value; }
        }

        public int nRampRate=0;
        public int RampRate
        {
            get { return nRampRate; }
            set { nRampRate = value; }
        }
        
        public bool    bWait;
        
        /// <summary>
        /// All five attributes are required: a failed read makes the result false, but the element
        /// is still stepped out of. The method returns false without stepping when the named
        /// element is missing.
        /// </summary>
        public bool ParseThermalCompensationOvershoot(CXMLParser XmlParser, string name)
        {
            bool bRetVal = true;
            // Step into Thermal Compensation overshoot
            if (!XmlParser.StepIntoChild(name))
                return false;

            // Read information from XML file
            if (!XmlParser.GetAttributeValue(XMLAtrrib.Index.ToString(), ref nIndex))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.Overshoot.ToString(), ref dOvershoot))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.Duration.ToString(), ref nDuration))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.RampRate.ToString(), ref nRampRate))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.Wait.ToString(), ref bWait))
                bRetVal = false;
           

            // Step out of Thermal Compensation overshoot
            XmlParser.StepOut();

            return bRetVal;
        }
    }

    public class ThermalCompensation
    {
        public enum XMLAtrrib
        {
            CompensationID,
            HoldOffset,
            RampRateToHold,
            WaitAfterOvershoot,
            NumberOfOvershoots,
            OvershootThreshold,
        }

        public enum XMLElements
        {
            Overshoot,
        }

        public override string ToString()
        {
            return strCompensationID;
        }

        /// <summary>
        /// Filled by ParseThermalCompensation. strCompensationID is the key GetCompensation matches
        /// on, and arOvershoots holds ThermalCompensationOvershoot items in file order.
        /// </summary>
        public string strCompensationID;
        public double dHoldOffset;
        public ArrayList arOvershoots = new ArrayList();
        public int nRampRateToHold = 10;
        public bool bWaitAfterOvershoot;
        public int nOvershootThreshold = 10;

        public bool ParseThermalCompensation(CXMLParser XmlParser, string name)
        {
            bool bRetVal = true;

            // Step into Thermal Compensation
            if (!XmlParser.StepIntoChild(name))
                return false;

            // Read information from XML file
            if (!XmlParser.GetAttributeValue(XMLAtrrib.CompensationID.ToString(), ref strCompensationID))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.HoldOffset.ToString(), ref dHoldOffset))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.RampRateToHold.ToString(), ref nRampRateToHold))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.WaitAfterOvershoot.ToString(), ref bWaitAfterOvershoot))
                bRetVal = false;
            // Reset to 10 before the optional read, so a missing OvershootThreshold attribute
            // yields 10 even if an earlier parse had stored another value.
            nOvershootThreshold = 10;
            XmlParser.GetAttributeValue(XMLAtrrib.OvershootThreshold.ToString(), ref nOvershootThreshold);

            

            // Read information from XML file
            int nNumberOfOvershoots = 0;
            // The count decides how many numbered Overshoot children are read. Children beyond the
            // count are ignored.
            if (!XmlParser.GetAttributeValue(XMLAtrrib.NumberOfOvershoots.ToString(), ref nNumberOfOvershoots))
                bRetVal = false;

            // Process overshoots
            for (int j = 0; j < nNumberOfOvershoots; j++)
            {
                // Generate overshoot element name
                string strOvershootElementName = XMLElements.Overshoot.ToString() + (j + 1).ToString();

                // Parse Thermal Compensation Overshoots
                ThermalCompensationOvershoot csThermalCompensationOvershoot = new ThermalCompensationOvershoot();
                // Child names are 1-based: a count of 2 reads Overshoot1 then Overshoot2. The
                // first child that fails ends the method with false, so later overshoots are not
                // read and those already added stay in arOvershoots.
                if (csThermalCompensationOvershoot.ParseThermalCompensationOvershoot(XmlParser, strOvershootElementName))
                    arOvershoots.Add(csThermalCompensationOvershoot);
                else
                    return false;
            }


            // Step out of Thermal Compensation
            XmlParser.StepOut();

            return bRetVal;
        }
    }
    
    public class ThermalCompensationScheme
    {
        public enum XMLAtrrib
        {
            ThermoCycler,
            Model,
            CompensationMethod,
            NumberOfCompensations
        }

        public enum XMLElements
        {
            Compensation
        }

        public override string ToString()
        {
            return strCompensationMethod;
        }

        /// <summary>
        /// Scheme attributes are read into these fields. arThermalCompensations receives
        /// ThermalCompensation items in file order.
        /// </summary>
        public string strThermoCycler;
        public string strModel;
        public string strCompensationMethod;
        public ArrayList arThermalCompensations = new ArrayList();

        public bool ParseCompensationModel(CXMLParser XmlParser, string name)
        {
            bool bRetVal = true;
            
            // Step into Thermal Compensation Scheme
            if (!XmlParser.StepIntoChild(name))
                return false;

            // Read information from XML file
            if (!XmlParser.GetAttributeValue(XMLAtrrib.ThermoCycler.ToString(), ref strThermoCycler))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.Model.ToString(), ref strModel))
                bRetVal = false;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.CompensationMethod.ToString(), ref strCompensationMethod))
                bRetVal = false;

            // Read information from XML file
            int nNumberOfCompensations = 0;
            if (!XmlParser.GetAttributeValue(XMLAtrrib.NumberOfCompensations.ToString(), ref nNumberOfCompensations))
                bRetVal = false;

            // Process compensations
            for (int i = 0; i < nNumberOfCompensations; i++)
            {
                // Generate compensation element name
                string strCompensationElementName = XMLElements.Compensation.ToString() + (i + 1).ToString();

                // Parse Thermal Compensations
                ThermalCompensation csThermalCompensation = new ThermalCompensation();
                // Children are named Compensation1 to CompensationN from the NumberOfCompensations
                // attribute. Any child that fails makes the whole scheme fail immediately.
                if (csThermalCompensation.ParseThermalCompensation(XmlParser, strCompensationElementName))
                    arThermalCompensations.Add(csThermalCompensation);
                else
                    return false;
            }

            // Step out of Compensation Scheme
            XmlParser.StepOut();

            return bRetVal;
        }
    }

    public class ThermalCompensationModels
    {
        private PelmemexXmlHeaderInfo m_XmlHeaderInfo;

        public PelmemexXmlHeaderInfo ProtocolHeaderInfo { get { return m_XmlHeaderInfo; } }
        public enum XMLAtrrib
        {
            NumberOfCompensationSchemes
        }

        public enum XMLElements
        {
            ThermoCompensationModels_XML,
            SystemCompensationForPCRProtocol,
            CompensationScheme
        }

        public ArrayList arCompensationSchemes = new ArrayList();

        /// <summary>
        /// Searches schemes in load order and the compensations within each in order. It returns
        /// the first whose ID equals strScheme under string.Compare, which is case-sensitive. With
        /// duplicate IDs the earliest wins; no match, or nothing loaded, gives null.
        /// </summary>
        public ThermalCompensation GetCompensation(string strScheme)
        {
            // Scan though all schemes
            for(int j = 0; j < arCompensationSchemes.Count; j++)
            {
                ThermalCompensationScheme csScheme = (ThermalCompensationScheme)arCompensationSchemes[j];
                for (int i = 0; i < csScheme.arThermalCompensations.Count; i++)
                {
                    ThermalCompensation tc = (ThermalCompensation)csScheme.arThermalCompensations[i];
                    if (string.Compare(tc.strCompensationID, strScheme) == 0)
                        return tc;
                }
            }

            return null;
        }

        /// <summary>
        /// Parses the file named by XML_FILE_PATH.strThermoCompensationModels and appends every
        /// scheme to arCompensationSchemes. Schemes are added, not replaced, so calling it twice
        /// leaves each scheme listed twice.
        /// </summary>
        public bool ReadThermalCompensationModelFile()
        {
            // Get file name
            string strFileName = XML_FILE_PATH.strThermoCompensationModels;

            CXMLParser XmlParser = new CXMLParser();

            try
            {
                // Parsing also checks the root element name. A failure is logged through
                // ErrorHandlingManager before returning false.
                if (!XmlParser.ParseXMLFile(strFileName, XMLElements.ThermoCompensationModels_XML.ToString()))
                {
                    ErrorHandlingManager.ErrorLog(eAcqERROR.en_ACQ_ERR_THERMAL_COMPENSATION_PARSE_FILE_FAIL, "Failed to process " + 
                        strFileName + " with Root =" +XMLElements.ThermoCompensationModels_XML.ToString());
                    return false;
                }
            }
            catch (Exception )
            {
                // Any exception during parsing returns false without logging.
                return false;
            }


            // The Info header is optional; without it ProtocolHeaderInfo stays null.
            if (XmlParser.HasChildNode("Info"))
            {
                this.m_XmlHeaderInfo = XmlParser.ReadHeaderInfo();                
            }

            // Get elements
            CXMLElement csElementSystemCompensation = XmlParser.FindChildNode(XMLElements.SystemCompensationForPCRProtocol.ToString());
            // Without the system compensation element nothing is loaded and the method fails.
            if (csElementSystemCompensation == null)
                return false;


            // Make root to point to system compensation element;
            XmlParser.CurrentRootNode = csElementSystemCompensation;

            // Read information from XML file
            int nNumberOfCompensationSchemes = 0;
            // Setting CurrentRootNode above makes this read, and every StepIntoChild in the scheme
            // parsers, resolve against the system compensation element. The read's result is not
            // checked, and the count starts at 0.
            XmlParser.GetAttributeValue(XMLAtrrib.NumberOfCompensationSchemes.ToString(), ref nNumberOfCompensationSchemes);

            // Process compensation schemes
            for (int i = 1; i <= nNumberOfCompensationSchemes; i++)
            {
                // Generate compensation scheme name
                string strCompensationSchemeName = XMLElements.CompensationScheme.ToString() + i.ToString();

                // Parse Thermal Compensation Scheme
                ThermalCompensationScheme csScheme = new ThermalCompensationScheme();
                // Scheme names run from CompensationScheme1 to CompensationSchemeN, 1-based. The
                // first scheme that fails returns false, and schemes added before it stay in the
                // list.
                if (csScheme.ParseCompensationModel(XmlParser, strCompensationSchemeName))
                    arCompensationSchemes.Add(csScheme);
                else
                    return false;
            }

            return true;
        }
    }








}
