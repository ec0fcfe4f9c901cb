/*
 * Keeps the pool of chip carriers for the controller, saves and loads it as XML, and builds two
 * filtered views from it. Reading ChipCarriers while the pool is empty runs Refresh, which loads
 * the saved settings (or a default set when none load) through AddNewChip and then rebuilds the
 * displayed view. AddNewChip adds the carrier and appends each non-hidden barcode prefix to the
 * shared RuntimeContext.SupportedChips string. SaveConfiguration writes one ChipCarrierSetting per
 * carrier and stores the carrier's type name, which AddNewChip switches on when the file is loaded
 * again.
 */
using Gen2Core;
using Gen2Instrument;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;
namespace Gen2Controller
{
    public class ChipCarrierStorage
    {
        /// <summary>
        /// Always returns false, so it never triggers a reload on its own.
        /// </summary>
        public bool HasChanged
        {
            get { return false; }
        }
    }

    // Persistent Chip Carrier serializeable class
    [Serializable()]
    public class ChipCarrierSetting
    {
        private string commercialName;
        private string barcodePrefix;
        private bool barcodeIsHidden;
        /// <summary>
        /// XmlSerializer creates the object with its default constructor, so when a file has no
        /// CarrierName element this initializer leaves "Gen2Carrier", which AddNewChip maps to the
        /// Gen2 carrier class.
        /// </summary>
        [OptionalField]
        private string carrierName = "Gen2Carrier";

        public string CommercialName
        {
            get { return commercialName;}
            set { commercialName = value; }
        }
        public string BarcodePrefix
        {
            get { return barcodePrefix; }
            set { barcodePrefix = value; }
        }
        public bool BarcodeIsHidden
        {
            get { return barcodeIsHidden; }
            set { barcodeIsHidden = value; }
        }
        //for backward capability
        public string CarrierName
        {
            get { return carrierName; }
            set { carrierName = value; }
        }

    }

    /// <summary>
    /// Root object of the XML file, holding one setting per chip carrier in pool order.
    /// </summary>
    public class ChipCarrierManagerConfiguration
    {
        private List<ChipCarrierSetting> chipCarrierSettings = new List<ChipCarrierSetting>();

        public List<ChipCarrierSetting> ChipCarrierSettings
        {
            get { return chipCarrierSettings; }
            set { chipCarrierSettings = value; }
        }
    }

    public class ChipCarrierManager
    {
        private ChipCarrierStorage storage = null;
        /// <summary>
        /// The full pool; the other two collections hold references to its items and are rebuilt
        /// from it by clearing and re-adding.
        /// </summary>
        private IObservableCollectionEx<ChipCarrier> chipCarriers = new ObservableCollectionEx<ChipCarrier>();
        //for UI displayed chip and carrier
        private IObservableCollectionEx<ChipCarrier> displayedChipCarriers = new ObservableCollectionEx<ChipCarrier>();
        //for current IP supported chip and carrier
        private IObservableCollectionEx<ChipCarrier> ipSupportedChipCarriers = new ObservableCollectionEx<ChipCarrier>();
        private RuntimeContext context = null;

        public ChipCarrierManager(RuntimeContext runtime)
        {
            this.context = runtime;
        }

        /// <summary>
        /// ChipCarriers is the Pool to hold all carriers and contains the ChipCarrier Entry.
        /// This is to be consistant with Instrument where adding new chip carrier will be natural.
        /// DisplayedChipCarriers will Filter out all those chip carrier with HideBarcode=true flag.
        /// Use DisplayedChipCarriers for UI usage and search for non-hiddenbarcode only.
        /// </summary>
        public IObservableCollectionEx<ChipCarrier> ChipCarriers
        {
            // The first read with an empty pool runs Refresh, which also fills
            // DisplayedChipCarriers; after that the same collection is returned.
            get
            {
                if (chipCarriers.Count == 0 ||
                    (storage != null && storage.HasChanged))
                    Refresh();

                return chipCarriers;
            }
        }

        public IObservableCollectionEx<ChipCarrier> DisplayedChipCarriers
        {
            get
            {
                // Not refreshed here, so it stays empty until Refresh or GetDisplayedChipCarriers
                // runs, for example through a first read of ChipCarriers.
                return displayedChipCarriers;
            }
        }
        public IObservableCollectionEx<ChipCarrier> IpSupportedChipCarriers
        {
            get
            {
                return ipSupportedChipCarriers;
            }
        }

        /// <summary>
        /// Keeps only carriers whose barcode is not hidden, in pool order. When multiple interface
        /// plates are supported, the view is left empty after the Clear.
        /// </summary>
        public void GetDisplayedChipCarriers()
        {
            displayedChipCarriers.Clear();
            //for multiple IP case, get display chip carriers from the selected/available IP
            if (!context.SwSettings.SupportMultipleIPs)
            {
                foreach (var item in chipCarriers)
                {
                    if (!item.BarcodeIsHidden)
                        displayedChipCarriers.Add(item);
                }
            }
        }
        public void RefreshIpSupportedChipCarriers() //for multiple IP support case
        {
            ipSupportedChipCarriers.Clear();
            //nonIpsystem
            if (context.Instrument.PneumaticModule.InterfacePlate == null)
                return;

            //from IP determine supported carrier
            //ipsystem only
            InterfacePlate IP = context.Instrument.PneumaticModule.InterfacePlate;
            foreach (var carrierName in IP.SupportedCarriers)
            {
                //from carrier type to get chip carrier for current system
                foreach (var item in chipCarriers)
                {
                    // Compares the carrier's runtime type name with each name the plate lists,
                    // ignoring case, so a listed "hxcarrier" matches a carrier whose type is named
                    // HXCarrier.
                    if (0 == string.Compare(item.Carrier.GetType().Name, carrierName, true))
                        ipSupportedChipCarriers.Add(item);
                }
            }
        }

        public void Refresh()
        {
            // A null file name selects the default path, and a missing file or any read or parse
            // error comes back as null.
            ChipCarrierManagerConfiguration configuration = LoadConfiguration(null);
            //Upon first usage or loading configuration failed
            if (configuration == null)
            {
                // The default set is three built-in carriers plus a hidden test chip. Because the
                // test chip is hidden, its prefix is not appended, and SupportedChips is then
                // replaced outright.
                chipCarriers.Add(new Gen2ChipCarrier());
                chipCarriers.Add(new HighlanderChipCarrier());
                chipCarriers.Add(new mRNAChipCarrier());
                //for testing purpose
                AddNewChip("001", "ForTest", true);
                context.SupportedChips = "178; 177";
            }
            else
            {
                foreach (ChipCarrierSetting setting in configuration.ChipCarrierSettings)
                {
                    // Settings are rebuilt in file order, and each CarrierName chooses the carrier
                    // class.
                    AddNewChip(setting.BarcodePrefix, setting.CommercialName, setting.BarcodeIsHidden, setting.CarrierName);
                }
            }
            // Runs last so the displayed view includes every carrier just added.
            GetDisplayedChipCarriers();
        }

        /// <summary>
        /// Adds a chip carrier of the given carrier type; unknown carrier types fall back to Gen2Carrier.
        /// Non-hidden barcode prefixes are appended to the supported chips list.
        /// </summary>
        public void AddNewChip(string barcodePrefix, string chipName, bool isHiddenBarcode, string carrierName="Gen2Carrier")
        {
            // A null prefix adds nothing and leaves SupportedChips unchanged. A null name becomes
            // "Default Chip".
            if (barcodePrefix == null)
                return;

            if (chipName == null)
                chipName = "Default Chip";

            // Matching is exact and case-sensitive. Any other name, including null, takes the
            // default branch and builds a Gen2ChipCarrier.
            switch (carrierName)
            {
                case "Gen2Carrier":
                default:
                    Gen2ChipCarrier chipCarrier = new Gen2ChipCarrier(chipName, barcodePrefix, isHiddenBarcode);
                    chipCarrier.Chip.SetDisplayName(chipName, "Gen2Carrier");
                    chipCarrier.Carrier.SetDisplayName("Gen2Carrier");
                    chipCarriers.Add(chipCarrier);
                    break;
                case "AXCarrier":
                    AXChipCarrier axChipCarrier = new AXChipCarrier(chipName, barcodePrefix, isHiddenBarcode);
                    axChipCarrier.Chip.SetDisplayName(chipName, "AXCarrier");
                    axChipCarrier.Carrier.SetDisplayName("AXCarrier");
                    chipCarriers.Add(axChipCarrier);
                    break;
                case "MXCarrier":
                    MXChipCarrier mxChipCarrier = new MXChipCarrier(chipName, barcodePrefix, isHiddenBarcode);
                    mxChipCarrier.Chip.SetDisplayName(chipName, "MXCarrier");
                    mxChipCarrier.Carrier.SetDisplayName("MXCarrier");
                    chipCarriers.Add(mxChipCarrier);
                    break;
                case "HXCarrier":
                    HXChipCarrier hxChipCarrier = new HXChipCarrier(chipName, barcodePrefix, isHiddenBarcode);
                    hxChipCarrier.Chip.SetDisplayName(chipName, "HXCarrier");
                    hxChipCarrier.Carrier.SetDisplayName("HXCarrier");
                    chipCarriers.Add(hxChipCarrier);
                    break;
                case "RXCarrier":
                    RXChipCarrier rxChipCarrier = new RXChipCarrier(chipName, barcodePrefix, isHiddenBarcode);
                    rxChipCarrier.Chip.SetDisplayName(chipName, "RXCarrier");
                    rxChipCarrier.Carrier.SetDisplayName("RXCarrier");
                    chipCarriers.Add(rxChipCarrier);
                    break;
            }
            // Example: with SupportedChips null, adding visible prefixes "178" and then "177"
            // gives "178", then "178; 177".
            if (!isHiddenBarcode)
            {
                if (context.SupportedChips == null)
                    context.SupportedChips = barcodePrefix;
                else
                    context.SupportedChips += "; " + barcodePrefix;
            }
        }

        public void SaveConfiguration(string fileName = null)
        {
            if (fileName == null)
                fileName = @"C:\Data\Configuration\ChipCarrierManagerConfig.xml";

            // Setting the attributes to Normal clears flags such as read-only, so the
            // FileMode.Create stream below can overwrite the file.
            if (File.Exists(fileName))
            {
                File.SetAttributes(fileName, FileAttributes.Normal);
            }

            ChipCarrierManagerConfiguration configuration = new ChipCarrierManagerConfiguration();
            foreach (ChipCarrier chipCarrier in chipCarriers)
            {
                ChipCarrierSetting chipCarrierSetting = new ChipCarrierSetting();
                chipCarrierSetting.BarcodePrefix = chipCarrier.BarcodePrefix;
                chipCarrierSetting.CommercialName = chipCarrier.CommercialName;
                chipCarrierSetting.BarcodeIsHidden = chipCarrier.BarcodeIsHidden;
                // The type name stored here is what AddNewChip's switch reads back on load.
                chipCarrierSetting.CarrierName = chipCarrier.Carrier.GetType().Name;
                configuration.ChipCarrierSettings.Add(chipCarrierSetting);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(ChipCarrierManagerConfiguration));
            // FileMode.Create truncates an existing file, so the saved list fully replaces the
            // previous contents.
            using (Stream writer = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                serializer.Serialize(writer, configuration);
            }
        }

        public ChipCarrierManagerConfiguration LoadConfiguration(string fileName)
        {
            try
            {
                if (fileName == null)
                    fileName = @"C:\Data\Configuration\ChipCarrierManagerConfig.xml";

                if (!File.Exists(fileName))
                    return null;

                ChipCarrierManagerConfiguration configuration;
                XmlSerializer serializer = new XmlSerializer(typeof(ChipCarrierManagerConfiguration));
                using (Stream reader = File.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    // Call the Deserialize method to restore the object's state.
                    configuration = (ChipCarrierManagerConfiguration)serializer.Deserialize(reader);
                }
                return configuration;
            }
            catch (Exception)
            {
                // Any exception, such as a malformed or unreadable file, gives null, which Refresh
                // treats like a missing file by building the default set.
                return null;
            }
        }
    }
}
