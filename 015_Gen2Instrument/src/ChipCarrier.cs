/*
 * Pairs one carrier with one chip. The base class mates them at construction and derives the
 * display and commercial names. Each subclass fixes which carrier and chip classes are paired, and
 * sets the barcode prefix, commercial name and barcode visibility. Those three fields are assigned
 * in subclass constructor bodies, which run after the base constructor has already called Mate.
 * The chip subclasses here reuse the Gen2Chip layout and change only their names.
 */
using FirmwareInterface;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Gen2Instrument
{
    public class ChipCarrier
    {
        protected string commercialName;
        protected bool barcodeIsHidden;
        /// <summary>
        /// Set only here and never changed by any shown class, so every pair reports 65.
        /// </summary>
        protected double defaultClampPressure = 65;
        protected Carrier carrier;
        protected Chip chip;
        protected string barcodePrefix;

        public string DisplayName
        {
            get
            {
                // Returns "[No name]" if either part is null. The constructor already dereferences
                // carrier, so after construction only chip can be null here.
                if (chip != null && carrier != null)
                    return string.Format("{0} Chip on {1} Carrier", chip.DisplayName, carrier.DisplayName);
                else
                    return "[No name]";
            }
        }
        public string CommercialName
        {
            get
            {
                // A null or empty commercial name shows the DisplayName text instead, for example
                // with Gen2ChipCarrier("", "100", true).
                if (string.IsNullOrEmpty(commercialName))
                    return DisplayName;
                else
                    return commercialName;
            }
        }

        public bool BarcodeIsHidden
        {
            get { return barcodeIsHidden; }
            // The only public setter; the prefix, names and clamp pressure are read-only from
            // outside.
            set { barcodeIsHidden = value;}
        }
        public double DefaultClampPressure
        {
            get { return defaultClampPressure; }
        }
        public Carrier Carrier
        {
            get { return carrier; }
        }

        public Chip Chip
        {
            get { return chip; }
        }

        public string BarcodePrefix
        {
            get { return barcodePrefix; }
        }

        /// <summary>
        /// Mate runs before these fields are set and before any subclass body, so at that point the
        /// barcode prefix and commercial name are still unset. A null carrier throws
        /// NullReferenceException on this first line.
        /// </summary>
        public ChipCarrier(Carrier carrier, Chip chip)
        {
            carrier.Mate(chip);
            this.carrier = carrier;
            this.chip = chip;
        }

        
        /// <summary>
        /// Clears ParentDevice on each carrier input but leaves the carrier and chip fields in
        /// place, so DisplayName and Chip still report the same pair afterwards.
        /// </summary>
        public void Unmate()
        {
            foreach (PneumaticInput input in carrier.Inputs)
            {
                input.ParentDevice = null;
            }
        }
    }

    public class Gen2ChipCarrier : ChipCarrier
    {
        /// <summary>
        /// The only shown default constructor that hides the barcode.
        /// </summary>
        public Gen2ChipCarrier()
            : base(new Gen2Carrier(), new Gen2Chip())
        {
            barcodePrefix = "100";
            commercialName = "Generic";
            barcodeIsHidden = true;
        }

        /// <summary>
        /// The overloads let a caller reuse the same carrier and chip classes under another name,
        /// barcode prefix and visibility.
        /// </summary>
        public Gen2ChipCarrier(string name, string barcode, bool isHidden)
            : base(new Gen2Carrier(), new Gen2Chip())
        {
            barcodePrefix = barcode;
            commercialName = name;
            barcodeIsHidden = isHidden;
        }
    }
    /// <summary>
    /// base() builds the Gen2Chip layout first; only the two name fields are replaced afterwards.
    /// </summary>
    public class HighlanderChip : Gen2Chip
    {
        public HighlanderChip()
            : base()
        {
            name = "HighlanderV10";
            displayName = "Highlander V1.0 (Work in progress)";
        }
    }
    public class mRNAChip : Gen2Chip
    {
        public mRNAChip()
            : base()
        {
            name = "mRNAChip";
            displayName = "mRNASeq Chip";
        }
    }

    /// <summary>
    /// Uses a Gen2Carrier, as the Gen2, mRNA and Stem Cell pairs do; it differs from them only in
    /// the chip and the three fields.
    /// </summary>
    public class HighlanderChipCarrier : ChipCarrier
    {
        public HighlanderChipCarrier()
            : base(new Gen2Carrier(), new HighlanderChip())
        {
            barcodePrefix = "178";  
            commercialName = "Highlander";
            barcodeIsHidden = false;

        }
    }

    public class mRNAChipCarrier : ChipCarrier
    {
        public mRNAChipCarrier()
            : base(new Gen2Carrier(), new mRNAChip())
        { 

            barcodePrefix = "177";  
            commercialName = "mRNASeq";
            barcodeIsHidden = false;         
        }
    }
    

   

    public class StemCellChipCarrier : ChipCarrier
    {
        public StemCellChipCarrier()
            : base(new Gen2Carrier(), new StemCellChip())
        {

            barcodePrefix = "165";
            commercialName = "Stem Cell";
            barcodeIsHidden = false;
        }
    }

    /// <summary>
    /// The AX, MX, HX and RX pairs each match their own carrier class to their chip; for example,
    /// AXChip sets carrierName to "AXCarrier", the class used here.
    /// </summary>
    public class AXChipCarrier : ChipCarrier
    {
        public AXChipCarrier()
            : base(new AXCarrier(), new AXChip())
        {
            barcodePrefix = "151";  
            commercialName = "AX";
            barcodeIsHidden = false;
        }

        public AXChipCarrier(string name, string barcode, bool isHidden)
            : base(new AXCarrier(), new AXChip())
        {
            barcodePrefix = barcode; 
            commercialName = name;
            barcodeIsHidden = isHidden;
        }
    }

    public class MXChipCarrier : ChipCarrier
    {
        public MXChipCarrier()
            : base(new MXCarrier(), new MXChip())
        {
            barcodePrefix = "124";  
            commercialName = "MX";
            barcodeIsHidden = false;
        }

        public MXChipCarrier(string name, string barcode, bool isHidden)
            : base(new MXCarrier(), new MXChip())
        {
            barcodePrefix = barcode; 
            commercialName = name;
            barcodeIsHidden = isHidden;
        }
    }

    public class HXChipCarrier : ChipCarrier
    {
        public HXChipCarrier()
            : base(new HXCarrier(), new HXChip())
        {
            barcodePrefix = "138";  
            commercialName = "HX";
            barcodeIsHidden = false;
        }

        public HXChipCarrier(string name, string barcode, bool isHidden)
            : base(new HXCarrier(), new HXChip())
        {
            barcodePrefix = barcode; 
            commercialName = name;
            barcodeIsHidden = isHidden;
        }
    }

    public class RXChipCarrier : ChipCarrier
    {
        public RXChipCarrier()
            : base(new RXCarrier(), new RXChip())
        {
            barcodePrefix = "166";  
            commercialName = "RX";
            barcodeIsHidden = false;
        }

        public RXChipCarrier(string name, string barcode, bool isHidden)
            : base(new RXCarrier(), new RXChip())
        {
            barcodePrefix = barcode; 
            commercialName = name;
            barcodeIsHidden = isHidden;
        }
    }
}
