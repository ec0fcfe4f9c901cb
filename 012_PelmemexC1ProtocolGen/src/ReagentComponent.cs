/*
 * Holds one reagent's identity, kit data and concentration and volume figures, with an optional
 * nested ReagentMix when the reagent is itself a mix. Copying, either through the copy constructor
 * or CopyFromReagentMix, stores a new ReagentMix built from the source rather than the source
 * instance. CreateXMLTemplate writes a "ReagentComponent" element, and ReadXMLTemplate reads such
 * an element back. ReadXMLTemplate skips child elements that are missing or empty, and hands the
 * component's stock concentration down to the nested mix.
 */
using System;
using System.Xml.Linq;

namespace Pelmemex.C1.ProtocolGen
{
	[Serializable]
	public class ReagentComponent
	{
		/// <summary>
		/// Null when the reagent is not a mix. It is read through ReagentMixComposition, and only
		/// the constructors, CopyFromReagentMix and ReadXMLTemplate set it.
		/// </summary>
		protected ReagentMix componentMix;

		/// <summary>
		/// Sets most string properties to empty so formatting and XML output see no null text.
		/// KitUnitVolume stays null, the nullable figures stay null and the int counts stay 0.
		/// </summary>
		public ReagentComponent()
		{
			Name = string.Empty;
			LegacyNames = string.Empty;
			PartNumber = string.Empty;
			KitPartNumber = string.Empty;
			KitName = string.Empty;
			Vendor = string.Empty;
			Comments = string.Empty;
			componentMix = null;
			ConcentrationUnits = string.Empty;
		}
		/// <summary>
		/// Unlike the parameterless constructor, this leaves every other string null and keeps the
		/// given mix instance itself rather than a new one built from it.
		/// </summary>
		public ReagentComponent(string name, ReagentMix mix)
		{
			Name = name;
			componentMix = mix;
		}

		/// <summary>
		/// Copies every property, including AvailableVolumeuL, which the XML does not carry. A
		/// nested mix is rebuilt with new ReagentMix, so this object and src do not hold the same
		/// mix instance.
		/// </summary>
		public ReagentComponent(ReagentComponent src)
		{
			Name = src.Name;
			PartNumber = src.PartNumber;
			Vendor = src.Vendor;
			Comments = src.Comments;
			StockConcentration = src.StockConcentration;
			DesiredChamberConcentration = src.DesiredChamberConcentration;
			MixVolume = src.MixVolume;
			DesiredTubeConcentration = src.DesiredTubeConcentration;
			ConcentrationUnits = src.ConcentrationUnits;
			KitPartNumber = src.KitPartNumber;
			LegacyNames = src.LegacyNames;
			KitName = src.KitName;
			KitUnitVolume = src.KitUnitVolume;
			KitTotalVolumeuL = src.KitTotalVolumeuL;
			KitUnitQuantity = src.KitUnitQuantity;
			AvailableVolumeuL = src.AvailableVolumeuL;
			if (src.componentMix != null)
			{
				componentMix = new ReagentMix(src.componentMix);
			}
		}

		/// <summary>
		/// Resets only the per-use figures. Stock concentration, units and kit data are kept.
		/// </summary>
		public void ClearMixVolumeAndDesired()
		{
			DesiredChamberConcentration = null;
			MixVolume = null;
			DesiredTubeConcentration = null;
		}

		/// <summary>
		/// A null mix removes the composition but keeps the current Name. A non-null mix also takes
		/// over its name.
		/// </summary>
		public void CopyFromReagentMix(ReagentMix mix)
		{
			if (mix != null)
			{
				Name = mix.Name;
				componentMix = new ReagentMix(mix);
			}
			else
			{
				componentMix = null;
			}
		}

		/// <summary>
		/// Null strings format as empty, and a null stock leaves the last part blank. For example,
		/// vendor "v", part "12", name "dna" and stock 2.5 give "V-12-DNA-2.5". With a null stock
		/// they give "V-12-DNA-". The number uses the current culture's decimal separator.
		/// </summary>
		public string GetFootprint()
		{
			return string.Format("{0}-{1}-{2}-{3}", Vendor, PartNumber, Name, StockConcentration).ToUpper().Trim();
		}

		public string Name
		{
			get;
			set;
		}

		public string LegacyNames
		{
			get;
			set;
		}

		public string PartNumber
		{
			get;
			set;
		}

		public string KitPartNumber
		{
			get;
			set;
		} // masterkit part number

		public string KitName
		{
			get;
			set;
		} // masterkit name

		public string Vendor
		{
			get;
			set;
		}

		public string Comments
		{
			get;
			set;
		}

		public string ConcentrationUnits
		{
			get;
			set;
		}

		public ReagentMix ReagentMixComposition
		{
			get { return componentMix; }
		}

		#region KnownReagent properties

		public float? StockConcentration
		{
			get;
			set;
		}

		/// <summary>
		/// Null stock gives an empty string. Stock 5 with no units gives "5", with units "M" gives
		/// "5M", and with "mg/mL" gives "5 mg/mL".
		/// </summary>
		public string StockConcStringWithUnits
		{
			get
			{
				string stock = string.Empty;
				if (StockConcentration != null)
				{
					if (string.IsNullOrWhiteSpace(ConcentrationUnits))
					{
						stock = string.Format(@"{0}", StockConcentration.Value);
					}
					else
					{
						// only put a space when we really have to
						if (ConcentrationUnits.Length == 1)
						{
							stock = string.Format(@"{0}{1}", StockConcentration.Value, ConcentrationUnits);
						}
						else
						{
							stock = string.Format(@"{0} {1}", StockConcentration.Value, ConcentrationUnits);
						}
					}
				}
				return stock;
			}
		}

		/// <summary>
		/// A missing stock concentration counts as 1.0, a neutral factor.
		/// </summary>
		public float StockConcOrDefault
		{
			get
			{
				return StockConcentration ?? (1.0f);
			}
		}

		public float? DesiredChamberConcentration
		{
			get;
			set;
		}

		public float? DesiredTubeConcentration
		{
			get;
			set;
		}

		public float? MixVolume
		{
			get;
			set;
		}

		/// <summary>
		/// A missing mix volume counts as 0.
		/// </summary>
		public float MixVolumeOrDefault
		{
			get
			{
				return MixVolume ?? (0);
			}
		}

		public string KitUnitVolume
		{
			get;
			set;
		}

		public int KitTotalVolumeuL
		{
			get;
			set;
		}

		public int KitUnitQuantity
		{
			get;
			set;
		}

		public int AvailableVolumeuL
		{
			get;
			set;
		}

		#endregion
		#region TXML

		/// <summary>
		/// Element lookups are by name, so child order does not matter. A missing Name element
		/// gives a null Name, while other absent strings keep the constructor's empty defaults.
		/// </summary>
		public static ReagentComponent ReadXMLTemplate(XElement stepElement)
		{
			ReagentComponent com = new ReagentComponent();

			com.Name = (string)stepElement.Element("Name");

			if (stepElement.Element("PartNumber") != null)
			{
				com.PartNumber = (string)stepElement.Element("PartNumber");
			}

			if (stepElement.Element("Vendor") != null)
			{
				com.Vendor = (string)stepElement.Element("Vendor");
			}

			if (stepElement.Element("Comments") != null)
			{
				com.Comments = (string)stepElement.Element("Comments");
			}

			if (stepElement.Element("ConcentrationUnits") != null)
			{
				com.ConcentrationUnits = (string)stepElement.Element("ConcentrationUnits");
			}

			// The explicit casts throw FormatException on text that is not a number, and the empty
			// catch swallows it. For example, MixVolume "abc" leaves MixVolume and every field
			// read after it in this block at its default.
			try
			{
				var stockconc = stepElement.Element("StockConcentration");
				if (stockconc != null && !string.IsNullOrWhiteSpace(stockconc.Value))
				{
					com.StockConcentration = (float?)stepElement.Element("StockConcentration");
				}

				var desChamb = stepElement.Element("DesiredChamberConcentration");
				if (desChamb != null && !string.IsNullOrWhiteSpace(desChamb.Value))
				{
					com.DesiredChamberConcentration = (float?)stepElement.Element("DesiredChamberConcentration");
				}

				var detTube = stepElement.Element("DesiredTubeConcentration");
				if (detTube != null && !string.IsNullOrWhiteSpace(detTube.Value))
				{
					com.DesiredTubeConcentration = (float?)stepElement.Element("DesiredTubeConcentration");
				}

				var mixVol = stepElement.Element("MixVolume");
				if (mixVol != null && !string.IsNullOrWhiteSpace(mixVol.Value))
				{
					com.MixVolume = (float?)stepElement.Element("MixVolume");
				}

				var kitUnitVol = stepElement.Element("KitUnitVolume");
				if (kitUnitVol != null)
				{
					com.KitUnitVolume = (string)stepElement.Element("KitUnitVolume");
				}

				var kitpartnumber = stepElement.Element("KitPartNumber");
				if (kitpartnumber != null)
				{
					com.KitPartNumber = (string)stepElement.Element("KitPartNumber");
				}

				var legnames = stepElement.Element("LegacyNames");
				if (legnames != null)
				{
					com.LegacyNames = (string)stepElement.Element("LegacyNames");
				}

				var kitname = stepElement.Element("KitName");
				if (kitname != null)
				{
					com.KitName = (string)stepElement.Element("KitName");
				}

				var tto = stepElement.Element("KitTotalVolumeuL");
				if (tto != null && !string.IsNullOrWhiteSpace(tto.Value))
				{
					com.KitTotalVolumeuL = (int)stepElement.Element("KitTotalVolumeuL");
				}

				var uq = stepElement.Element("KitUnitQuantity");
				if (uq != null && !string.IsNullOrWhiteSpace(uq.Value))
				{
					com.KitUnitQuantity = (int)stepElement.Element("KitUnitQuantity");
				}
			}
			catch
			{
			}

			// The nested mix is read as Secondary. It then takes the component's stock
			// concentration, which stays null if StockConcentration was missing, empty or skipped
			// by the catch.
			XElement mixEl = stepElement.Element("ReagentMix");
			if (mixEl != null)
			{
				com.componentMix = ReagentMix.ReadXMLTemplate(mixEl, ReagentMix.ReagentMixType.Secondary);
				if (com.componentMix != null)
				{
					com.componentMix.StockConcentration = com.StockConcentration;
				}
			}

			return com;
		}

		/// <summary>
		/// AvailableVolumeuL is not written; it is worked out when kits are allocated. A null
		/// nullable value is written as an empty
		/// element, which ReadXMLTemplate skips.
		/// </summary>
		public XElement CreateXMLTemplate()
		{
			// The int fields are always written, even when 0. Null strings and null nullable
			// numbers become empty elements, so a null KitUnitVolume reads back as an empty
			// string.
			XElement comElement = new XElement("ReagentComponent",
				new XElement("Name", Name),
				new XElement("LegacyNames", LegacyNames),
				new XElement("PartNumber", PartNumber),
				new XElement("Vendor", Vendor),
				new XElement("Comments", Comments),
				new XElement("ConcentrationUnits", ConcentrationUnits),
				new XElement("StockConcentration", StockConcentration),
				new XElement("DesiredChamberConcentration", DesiredChamberConcentration),
				new XElement("DesiredTubeConcentration", DesiredTubeConcentration),
				new XElement("MixVolume", MixVolume),
				new XElement("KitPartNumber", KitPartNumber),
				new XElement("KitName", KitName),
				new XElement("KitUnitVolume", KitUnitVolume),
				new XElement("KitTotalVolumeuL", KitTotalVolumeuL),
				new XElement("KitUnitQuantity", KitUnitQuantity)
			);
			// When there is no mix, no nested element is written, and reading the result back
			// leaves componentMix null.
			if (componentMix != null)
			{
				XElement mixElement = componentMix.CreateXMLTemplate();
				comElement.Add(mixElement);
			}
			return comElement;
		}
		#endregion
	}

}
