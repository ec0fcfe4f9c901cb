/*
 * Reads thermal compensation settings from the XML file at
 * XML_FILE_PATH.strThermoCompensationModels into a three-level tree: models hold schemes, each
 * scheme holds compensations, and each compensation holds overshoots. All levels share one
 * CXMLParser cursor. Each scheme, compensation and overshoot steps into its own child element,
 * reads its attributes and steps back out, so the parent can go on to the next sibling. Schemes
 * and compensations read a count attribute in between and parse children named with a 1-based
 * suffix. GetCompensation then finds a compensation by ID across all schemes.
 */
using System;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
    public class ThermalCompensationOvershoot
    {
        /// <summary>
        /// Member names double as XML attribute names through ToString, here and in every XMLAtrrib
        /// and XMLElements enum in this file, so renaming a member changes what is read.
        /// </summary>
        public enum XMLAtrrib
        {
            Index, 
            Overshoot, 
            Duration, 
            RampRate, 
            Wait};

        public override string ToString()
        {
            return nIndex.ToString();
        }
 
        
        /// <summary>
        /// Wraps nDuration, the only field of this class that is not public.
        /// </summary>
        public int Duration
	    {
            get { return nDuration; }
            set { nDuration = value; }
	    }
        public int RampRate
        {
            get { return nRampRate; }
            set { nRampRate = value; }
        }
        /// <summary>
        /// Returns false without moving the parser if the child is missing. Otherwise it reads all
        /// five attributes even when one fails and returns false if any did. It always steps back
        /// out, so the caller's cursor ends where it started.
        /// </summary>
        public bool ParseThermalCompensationOvershoot(CXMLParser XmlParser, string name)
        {
            bool result = true;
            
            if (!XmlParser.StepIntoChild(name))
            {
                return false;
            }

            if (!XmlParser.GetAttributeValue(XMLAtrrib.Index.ToString(), ref nIndex))
            {
                result = false;
            }
            if (!XmlParser.GetAttributeValue(XMLAtrrib.Overshoot.ToString(), ref dOvershoot))
            {
                result = false;
            }

            if (!XmlParser.GetAttributeValue(XMLAtrrib.Duration.ToString(), ref nDuration))
            {
                result = false;
            }
            if (!XmlParser.GetAttributeValue(XMLAtrrib.RampRate.ToString(), ref nRampRate))
            {
                result = false;
            }
    
            if (!XmlParser.GetAttributeValue(XMLAtrrib.Wait.ToString(), ref bWait))
            {
                result = false;
            }
            XmlParser.StepOut();
            return result;
        }
        public int nIndex;
        public double dOvershoot;
        int nDuration;
        public int nRampRate;
        public bool bWait;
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
            OvershootThreshold
        };
        public enum XMLElements
        {
            Overshoot
        };
        public string strCompensationID;
        public double dHoldOffset;
        public bool bWaitAfterOvershoot;
        public override string ToString()
        {
            return strCompensationID;
        }
        /// <summary>
        /// Requires CompensationID, HoldOffset, RampRateToHold and WaitAfterOvershoot.
        /// OvershootThreshold and NumberOfOvershoots are optional, because their results are
        /// ignored.
        /// </summary>
        public bool ParseThermalCompensation(CXMLParser XmlParser, string name)
        {
            bool result = true;
            if (!XmlParser.StepIntoChild(name))
            {
                return false;
            }

            if (!XmlParser.GetAttributeValue(XMLAtrrib.CompensationID.ToString(), ref strCompensationID))
            {
                result = false;
            }
            if (!XmlParser.GetAttributeValue(XMLAtrrib.HoldOffset.ToString(), ref dHoldOffset))
            {
                result = false;
            }
            if (!XmlParser.GetAttributeValue(XMLAtrrib.RampRateToHold.ToString(), ref nRampRateToHold))
            {
                result = false;
            }
            if (!XmlParser.GetAttributeValue(XMLAtrrib.WaitAfterOvershoot.ToString(), ref bWaitAfterOvershoot))
            {
                result = false;
            }
            // Reset to 10 before the optional read, so each parse starts from 10 instead of a
            // value left by an earlier parse.
            nOvershootThreshold = 10;
            XmlParser.GetAttributeValue(XMLAtrrib.OvershootThreshold.ToString(), ref nOvershootThreshold);  

            // Starting at 0 means no overshoots are parsed unless the count is read. With a count
            // of 3, Overshoot1, Overshoot2 and Overshoot3 are parsed in that order.
            int nNumberOfOvershoots = 0;
            XmlParser.GetAttributeValue(XMLAtrrib.NumberOfOvershoots.ToString(), ref nNumberOfOvershoots);  
            for (int i = 0; i < nNumberOfOvershoots; i++)
            {
                String overshoot = XMLElements.Overshoot.ToString() + (i + 1).ToString();
                ThermalCompensationOvershoot item = new ThermalCompensationOvershoot();
                // An overshoot that fails to parse is left out of arOvershoots but does not make
                // this compensation fail.
                if (item.ParseThermalCompensationOvershoot(XmlParser, overshoot))
                {
                    arOvershoots.Add(item);
                }
            }
            XmlParser.StepOut();
            return result;
        }
        /// <summary>
        /// Never cleared, so parsing the same object twice appends a second set of overshoots.
        /// </summary>
        public System.Collections.ArrayList arOvershoots = new System.Collections.ArrayList();
        public int nRampRateToHold = 10;
        public int nOvershootThreshold = 10;
    }
    public class ThermalCompensationScheme
    {
        public enum XMLAtrrib
        {
            ThermoCycler, 
            Model, 
            CompensationMethod, 
            NumberOfCompensations
        };
        public enum XMLElements
        {
            Compensation
        };

        public string strThermoCycler;
        public string strModel;
        public string strCompensationMethod;

        public override string ToString()
        {
            return strCompensationMethod;
        }
        /// <summary>
        /// Follows the same pattern one level up. ThermoCycler, Model and CompensationMethod are
        /// required, and NumberOfCompensations selects children Compensation1 to CompensationN.
        /// Compensations that fail to parse are dropped without failing the scheme.
        /// </summary>
        public bool ParseCompensationModel(CXMLParser XmlParser, string name)
        {
            bool result = true;
            if (!XmlParser.StepIntoChild(name))
            {
                return false;
            }
            if (!XmlParser.GetAttributeValue(XMLAtrrib.ThermoCycler.ToString(), ref strThermoCycler))
            {
                result = false;
            }
            
            if (!XmlParser.GetAttributeValue(XMLAtrrib.Model.ToString(), ref strModel))
            {
                result = false;
            }

            if (!XmlParser.GetAttributeValue(XMLAtrrib.CompensationMethod.ToString(), ref strCompensationMethod))
            {
                result = false;
            }

            int nNumberOfCompensations = 0;
            XmlParser.GetAttributeValue(XMLAtrrib.NumberOfCompensations.ToString(), ref nNumberOfCompensations);
            for (int i = 0; i < nNumberOfCompensations; i++)
            {
                String compensation = XMLElements.Compensation.ToString() + (i + 1).ToString();
                ThermalCompensation item = new ThermalCompensation();
                if (item.ParseThermalCompensation(XmlParser, compensation))
                {
                    arThermalCompensations.Add(item);
                }
            }
            XmlParser.StepOut();
            return result;
        }
        public System.Collections.ArrayList arThermalCompensations = new System.Collections.ArrayList();
    }
    public class ThermalCompensationModels
    {
        public enum XMLAtrrib
        {
            NumberOfCompensationSchemes
        };

        public enum XMLElements
        {
            ThermoCompensationModels_XML, 
            SystemCompensationForPCRProtocol, 
            CompensationScheme
        };

        private PelmemexXmlHeaderInfo m_XmlHeaderInfo;



        public PelmemexXmlHeaderInfo ProtocolHeaderInfo
        {
            get { return m_XmlHeaderInfo; }
        }

        /// <summary>
        /// Searches schemes and their compensations in file order and returns the first whose ID
        /// matches under a case-sensitive String.Compare, or null if none does. An ID repeated in a
        /// later scheme is never reached.
        /// </summary>
        public ThermalCompensation GetCompensation(string strScheme)
        {
            for (int i = 0; i < arCompensationSchemes.Count; i++)
            {
                ThermalCompensationScheme scheme = (ThermalCompensationScheme)arCompensationSchemes[i];
                for (int j = 0; j < scheme.arThermalCompensations.Count; j++)
                {
                    ThermalCompensation comp = (ThermalCompensation)scheme.arThermalCompensations[j];
                    if (String.Compare(comp.strCompensationID, strScheme) == 0)
                    {
                        return comp;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns false if the file can't be parsed against the ThermoCompensationModels_XML root,
        /// including when parsing throws, or if SystemCompensationForPCRProtocol is absent.
        /// Otherwise it returns true even when some schemes fail, which are simply left out.
        /// </summary>
        public bool ReadThermalCompensationModelFile()
        {
            String filePath = XML_FILE_PATH.strThermoCompensationModels;
            CXMLParser XmlParser = new CXMLParser();
            try
            {
                if (!XmlParser.ParseXMLFile(filePath, XMLElements.ThermoCompensationModels_XML.ToString()))
                {
                    return false;
                }
            }
            catch (Exception )
            {
                return false;
            }
            // The Info header is optional; without it, ProtocolHeaderInfo stays as it was, which
            // is null on a new object.
            if (XmlParser.HasChildNode("Info"))
            {
                 m_XmlHeaderInfo = XmlParser.ReadHeaderInfo();
            }
            CXMLElement child = XmlParser.FindChildNode(XMLElements.SystemCompensationForPCRProtocol.ToString());
            if (child == null)
            {
                return false;
            }
            // Moving the parser's root to this node makes the count read and the scheme lookups
            // below happen on this element.
            XmlParser.CurrentRootNode = child;

            int nNumberOfCompensations = 0;
            XmlParser.GetAttributeValue(XMLAtrrib.NumberOfCompensationSchemes.ToString(), ref nNumberOfCompensations);
            // This loop counts from 1, while the nested parsers count from 0 and add 1; both
            // produce names such as CompensationScheme1.
            for (int i = 1; i <= nNumberOfCompensations; i++)
            {
                String compensation = XMLElements.CompensationScheme.ToString() + i.ToString();
                ThermalCompensationScheme item = new ThermalCompensationScheme();
                if (item.ParseCompensationModel(XmlParser, compensation))
                {
                    arCompensationSchemes.Add(item);
                }
            }

            return true;
        }
        /// <summary>
        /// Each successful read appends to this list and nothing clears it, so reading twice
        /// duplicates the schemes.
        /// </summary>
        public System.Collections.ArrayList arCompensationSchemes = new System.Collections.ArrayList();
    }
}
