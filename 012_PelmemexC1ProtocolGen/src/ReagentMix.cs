/*
 * Represents a reagent mix with a name, instructions, stock concentration, type and LibraryID,
 * plus components that can wrap a nested mix through ReagentMixComposition, which makes a tree. A
 * mix can be built fresh with a new GUID, copied from another mix with its LibraryID kept, or
 * taken from a protocol reagent's composition. Tree helpers collect the nested mixes, give
 * components their mix's name and replace legacy component names. ReadXMLTemplate and
 * CreateXMLTemplate convert one mix and its components to and from XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.C1.ProtocolGen
{
	[Serializable]
	public class ReagentMix
	{
		public List<ReagentComponent> ReagentComponents = new List<ReagentComponent> ();
		public enum ReagentMixType { Undefined = 0, Primary=1, Secondary=2 }

		public ReagentMix()
		{
			// A mix built this way always starts with a LibraryID. ReadXMLTemplate then overwrites
			// it with the file's value, which is null when the element is missing.
			this.LibraryID = Guid.NewGuid ().ToString ();
		}

		public ReagentMix(ReagentMix src)
        {
			this.Name = src.Name;
			this.SpecialInstructions = src.SpecialInstructions;
			// The copy keeps the source's LibraryID, so callers that need a separate identity,
			// such as ImportReagentMix, assign a new one afterwards.
			this.LibraryID = src.LibraryID;
			this.MixType = src.MixType;
            this.StockConcentration = src.StockConcentration;
			foreach (var component in src.ReagentComponents) 
			{
				ReagentComponent component1 = new ReagentComponent (component);
				this.ReagentComponents.Add (component1);
			}
		}

		/// <summary>
		/// Without a composition the mix gets only the reagent's name, and LibraryID stays null
		/// because this constructor does not run the default one.
		/// </summary>
		public ReagentMix(C1ProtocolReagent reagent)
		{
			this.Name = reagent.Name;
			if (reagent.ReagentMixComposition != null) 
			{
				this.LibraryID = reagent.ReagentMixComposition.LibraryID;
				this.SpecialInstructions = reagent.ReagentMixComposition.SpecialInstructions;
				this.MixType = reagent.ReagentMixComposition.MixType;
				this.StockConcentration = reagent.ReagentMixComposition.StockConcentration;
				foreach (var component in reagent.ReagentMixComposition.ReagentComponents) 
				{
					this.ReagentComponents.Add (new ReagentComponent (component));
				}
			}
		}

		public string Name{ get; set; }
		public string SpecialInstructions{ get; set; }
		public string LibraryID{ get; set; }
		public ReagentMixType MixType {get;set;}
        public System.Nullable<float> StockConcentration {  get; set; }
        /// <summary>
        /// A missing stock concentration counts as 1.
        /// </summary>
        public float StockConcOrDefault
        {
            get 
            { 
                return (StockConcentration.HasValue) ? StockConcentration.Value : 1; 
            }
        }
		/// <summary>
		/// Components are sorted by name, so the same components in any order give the same
		/// footprint. The result is upper-cased and trimmed, e.g. mix "Mix" whose components have
		/// footprints "fa" and "fb" gives "MIX-FA-FB".
		/// </summary>
		public string GetFootprint()
		{
			string footPrint = String.Format ("{0}", this.Name);
			foreach (ReagentComponent component in this.ReagentComponents.OrderBy (x => x.Name)) 
			{
				footPrint = footPrint + "-" + component.GetFootprint ();
			}
			return footPrint.ToUpper ().Trim ();
		}
		/// <summary>
		/// Goes depth-first: each nested mix comes before its own children, and the mix itself is
		/// not included.
		/// </summary>
		public List<ReagentMix> GetAllChildReagentMixes()
		{
			List<ReagentMix> mixes = new List<ReagentMix> ();
			foreach (ReagentComponent component in this.ReagentComponents.Where(x=> x.ReagentMixComposition != null)) 
			{
				mixes.Add (component.ReagentMixComposition);
				mixes.AddRange (component.ReagentMixComposition.GetAllChildReagentMixes ());
			}
			return mixes;
		}

		public void UpgradeLegacyNames(ReagentMix libraryMix)
		{
            // LegacyNames holds old names separated by '|'. Any component of this mix whose name
            // matches one of them takes the library component's current name. The match is
            // case-sensitive.
            foreach (ReagentComponent mixComponent in libraryMix.ReagentComponents.Where(x=> !string.IsNullOrWhiteSpace(x.LegacyNames)))
			{
                string[] listOfLegacyNames = mixComponent.LegacyNames.Split('|');
				foreach (var libMixComp in this.ReagentComponents.Where(x=> listOfLegacyNames.Contains(x.Name))) 
				{
					libMixComp.Name = mixComponent.Name; //take the new name from the library
				}
			}

		}

		/// <summary>
		/// Walks the whole tree so every component that wraps a mix carries that mix's name. Call
		/// it after the mixes are renamed.
		/// </summary>
		public static void SyncComponentNamesFromMixNames(ReagentMix mix)
		{
			foreach (var comp in mix.ReagentComponents.Where(x=> x.ReagentMixComposition != null)) 
			{
				//Take the name from the reagent Mix
				comp.Name = comp.ReagentMixComposition.Name;
				//repeat recursively 
				ReagentMix.SyncComponentNamesFromMixNames(comp.ReagentMixComposition);
			}

		}

		static public ReagentMix ReadXMLTemplate(XElement reagentMixElem, ReagentMixType type)
		{
			ReagentMix reagentMix = new ReagentMix ();
            
            XElement stockConcElement = reagentMixElem.Element("StockConcentration");
            // An empty or blank element leaves StockConcentration null, and a non-numeric value
            // makes the float? cast throw.
            if (stockConcElement != null && !string.IsNullOrWhiteSpace(stockConcElement.Value))
            {
                reagentMix.StockConcentration = (float?)reagentMixElem.Element("StockConcentration");
            }

			ReagentMixType mixType = ReagentMixType.Undefined;
			XElement mixTypeElem = reagentMixElem.Element ("MixType");
			if (mixTypeElem != null && !String.IsNullOrWhiteSpace (mixTypeElem.Value)) 
			{
				// A failed parse leaves mixType Undefined, so invalid text falls back to the
				// caller's type, the same as a missing element.
				Enum.TryParse<ReagentMixType> (mixTypeElem.Value, out mixType);
			}
			if (mixType == ReagentMixType.Undefined) 
			{
				mixType = type;
			}
			reagentMix.MixType = mixType;

			reagentMix.Name = (string)reagentMixElem.Element ("Name");
            reagentMix.SpecialInstructions = (string)reagentMixElem.Element("SpecialInstructions");
            // Leaves SpecialInstructions null when it is missing. It also turns an
            // existing "\r\n" into "\r\r\n".
            reagentMix.SpecialInstructions = reagentMix.SpecialInstructions == null ? null : reagentMix.SpecialInstructions.Replace("\n", "\r\n");
            // A missing LibraryID element replaces the constructor's GUID with null.
            reagentMix.LibraryID = (string)reagentMixElem.Element("LibraryID");
            var reagentComponentElems = from elem in reagentMixElem.Elements("ReagentComponent")
										select elem;
			foreach (XElement reagentComponentElem in reagentComponentElems) {
				ReagentComponent component = ReagentComponent.ReadXMLTemplate (reagentComponentElem);
				reagentMix.ReagentComponents.Add (component);
			}
			return reagentMix;
		}

		public XElement CreateXMLTemplate()
		{
			// A null StockConcentration writes an empty element, which ReadXMLTemplate reads back
			// as null.
			XElement rootElem = new XElement(
				"ReagentMix", 
				new XElement("Name", this.Name),
                new XElement("SpecialInstructions", this.SpecialInstructions),
                new XElement("StockConcentration", this.StockConcentration),
				new XElement("MixType", this.MixType.ToString()),
				new XElement("LibraryID", this.LibraryID)
			);
			foreach (ReagentComponent reagentComponent in ReagentComponents) 
			{
				XElement reagentComponentElem = reagentComponent.CreateXMLTemplate ();
				rootElem.Add (reagentComponentElem);
			}
			return rootElem;
		}
	}
}
