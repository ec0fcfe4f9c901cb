/*
 * Keeps a library of reagent mixes and reagent kits, loads it from a file, saves it to a file and
 * takes in mixes from elsewhere. ReadXmlFile picks the decoding by the .XMX extension, parses the
 * text and builds mixes and kits through their own ReadXMLTemplate methods. WriteXmlFile runs the
 * reverse through CreateXMLTemplate. Nested mixes sit inside components' ReagentMixComposition, so
 * the lookup methods walk that tree recursively. ImportReagentMix and MergeLibrary copy each mix
 * and rename it against names already present before adding it, while ImportXmlFile adds the read
 * mixes as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.C1.ProtocolGen
{
	public class ReagentLibrary
	{
		/// <summary>
		/// Mixes added to the library; nested mixes are reached through their components'
		/// ReagentMixComposition rather than listed here.
		/// </summary>
		public List<ReagentMix> ReagentMixes = new List<ReagentMix>();
		public List<ReagentKit> ReagentKits = new List<ReagentKit>();

        public ReagentLibrary()
        {
        }

        public ReagentLibrary(string path)
        {
            LibraryPath = path;

        }

		public string LibraryPath { get; set; }

		/// <summary>
		/// Rebuilt on every read. It gathers components from each mix with nested mixes expanded,
		/// plus every kit component. It then keeps the first component of each footprint group, so
		/// entries with the same footprint appear once, in first-seen order.
		/// </summary>
		public ReagentComponent[] ReagentComponents
		{
			get
			{
				List<ReagentComponent> components = new List<ReagentComponent>();
				foreach (var reagentMix in ReagentMixes)
				{
					foreach (var component in reagentMix.ReagentComponents)
					{
						components.AddRange (GetMixComponents(component));
					}
				}
                foreach (var kitMix in ReagentKits)
                {
                    components.AddRange(kitMix.ReagentComponents);
                }

                return components.GroupBy(x => x.GetFootprint()).Select(group => group.First()).ToArray();
			}
		}

		/// <summary>
		/// Expands depth-first, and a nested mix's components come before the component that holds
		/// them. For a component A whose mix holds B and C, the result is B, C, A. A null component
		/// yields an empty list.
		/// </summary>
		List<ReagentComponent> GetMixComponents(ReagentComponent component)
		{
			List<ReagentComponent> mixComponents = new List<ReagentComponent> ();

			if (component == null) {
				return mixComponents;
			}
			//if the component itself is a mix, then expand the mix
			if (component.ReagentMixComposition != null) {
				foreach (var mixComponent in component.ReagentMixComposition.ReagentComponents) {
					mixComponents.AddRange (this.GetMixComponents (mixComponent));
				}
			}
			mixComponents.Add (component);
			return mixComponents;
		}

		/// <summary>
		/// Collects ConcentrationUnits only from the direct components of each mix, not from nested
		/// mixes or kits. Distinct keeps a single null entry if any unit is null.
		/// </summary>
		public List<string> GetUnitsList ()
		{
			List<string> units = new List<string> ();
			IEnumerable<string> unitsList;
            foreach (var mix in ReagentMixes)
            {
                unitsList = from x in mix.ReagentComponents
                            select x.ConcentrationUnits;
                if (unitsList.Count() > 0)
                {
                    units.AddRange(from x in mix.ReagentComponents
                                   select x.ConcentrationUnits);
                }
            }
			return units.Distinct ().ToList ();
		}

		//mix with its component mixes
		public List<ReagentMix> GetLibraryMixes (ReagentMix.ReagentMixType type)
		{
			List<ReagentMix> mixes = new List<ReagentMix> ();
			// Mixes are visited in name order, and each is followed by its nested mixes, so each
			// top mix comes before its children.
			foreach (ReagentMix reagentMix in this.ReagentMixes.OrderBy (x => x.Name)) {
				List<ReagentMix> reagentMixList = this.GetReagentMixList (reagentMix);
				mixes.AddRange (reagentMixList);
			}

			//returns the unique mixes
			List<ReagentMix> rmix = new List<ReagentMix>();
			foreach (var libMix in mixes)
			{
				// Duplicates are decided by LibraryID and the first occurrence wins, so a nested
				// mix reached through two parents is listed once.
				if (!rmix.Any(x=> x.LibraryID == libMix.LibraryID))
				{
					rmix.Add (libMix);
				}
			}
			return rmix;
		}

		/// <summary>
		/// Returns the mix followed by its nested mixes, depth-first. The composition must not
		/// refer back to a mix above it, or the recursion never ends.
		/// </summary>
		protected List<ReagentMix> GetReagentMixList (ReagentMix mix)
		{
			List<ReagentMix> reagentMixList = new List<ReagentMix> ();
			reagentMixList.Add (mix);
			foreach (ReagentComponent component in mix.ReagentComponents.Where(x=> x.ReagentMixComposition != null)) 
			{
				if (component.ReagentMixComposition != null) 
				{
					List<ReagentMix> reagentMixList2 = GetReagentMixList (component.ReagentMixComposition);
					reagentMixList.AddRange (reagentMixList2);
				}
			}
			return reagentMixList;
		}

		public void CopyReagentDefinition(C1ProtocolReagent reagent)
		{
			// Names are compared case-insensitively through ToUpper, and only against the listed
			// mixes. A null Name on either side throws.
			int cnt = this.ReagentMixes.Count(x=> x.Name.ToUpper() == reagent.Name.ToUpper());
			if (cnt > 0)
			{
				throw new Exception ("The reagent mix name is already used in the library");
			}
			// The new mix takes its LibraryID and contents from the reagent's composition when the
			// reagent has one.
			ReagentMix mix = new ReagentMix (reagent);
			this.ReagentMixes.Add (mix);
		}

		public bool ReagentMixNameExistsInLibrary (ReagentMix reagentMix)
		{
			// Unlike CopyReagentDefinition, this check also covers nested mixes.
			List<ReagentMix> libMixes = this.GetLibraryMixes (ReagentMix.ReagentMixType.Undefined);
			return libMixes.Any (x => x.Name.ToUpper () == reagentMix.Name.ToUpper ());
		}

		public ReagentMix ImportReagentMix (ReagentMix reagentMix)
		{
			ReagentMix mix = new ReagentMix (reagentMix);
			this.MakeMixNamesUnique (mix);
			// The top mix and each nested mix get fresh LibraryIDs. GetLibraryMixes removes
			// duplicates by LibraryID, so these mixes stay apart from entries already in the
			// library.
			mix.LibraryID = Guid.NewGuid ().ToString ();  //new LibID
			List<ReagentMix> childMixes = mix.GetAllChildReagentMixes ();
			//Need to set each childmix with a new LibID
			foreach (ReagentMix childMix in childMixes) {
				childMix.LibraryID = Guid.NewGuid ().ToString ();  //new LibID
			}
			this.ReagentMixes.Add (mix);
			return mix;
		}

		public void WriteXmlFile(string path)
		{
			// A null path falls back to LibraryPath. An empty or blank path is not replaced and
			// throws.
			string writePath = path;
			if (writePath == null) {
				writePath = this.LibraryPath;
			}
			if (String.IsNullOrWhiteSpace (writePath)) 
			{
				throw new ArgumentNullException ("Library path");
			}
			XElement root = CreateXMLTemplate();
			File.WriteAllText (writePath, root.ToString (SaveOptions.None));
			// The extension test ignores case, so .xmx and .XMX both take the Cipher branch.
			if (Path.GetExtension (writePath).ToUpper () == ".XMX") 
			{
				Cipher.WriteEncodedFile(root.ToString (SaveOptions.None), writePath, Cipher.Scheme.TopazScheme);
			} 
			else 
			{
				File.WriteAllText (writePath, root.ToString (SaveOptions.None));
			}

		}

		/// <summary>
		/// Each candidate name is checked against every library mix, including nested ones. On a
		/// clash the name gets a numbered suffix, e.g. "Buffer" becomes "Buffer [1]", then "Buffer
		/// [2]" if that is taken too.
		/// </summary>
		protected void MakeMixNamesUnique(ReagentMix mix)
		{
			List<ReagentMix> mixes = GetLibraryMixes (ReagentMix.ReagentMixType.Undefined);

			List<ReagentMix> childMixes = mix.GetAllChildReagentMixes ();
			childMixes.Add (mix);
			foreach (ReagentMix childMix in childMixes) 
			{
				//testing the basic names
				string uniqueName = childMix.Name;
				int cnt = 1;
				while (mixes.Any (x => x.Name.ToUpper () == uniqueName.ToUpper ())) 
				{
					//add a suffix
					uniqueName = String.Format("{0} [{1}]", childMix.Name, cnt++);
				}
				childMix.Name = uniqueName;
			}
			// Components that wrap a nested mix take that mix's new name, so component names match
			// the renamed mixes.
			ReagentMix.SyncComponentNamesFromMixNames(mix);
		}

		/// <summary>
		/// Only mixes are merged: the other library's kits are not taken, and clear empties only
		/// this library's mixes. A null library does nothing.
		/// </summary>
		public void MergeLibrary (ReagentLibrary mergeMe, bool clear)
		{
			if (mergeMe == null) {
				return;
			}
			if (clear) 
			{
				this.ReagentMixes.Clear ();
			}
			foreach (ReagentMix reagentMix in mergeMe.ReagentMixes) 
			{
				ReagentMix mix = new ReagentMix (reagentMix);
				// Renaming runs against the mixes added so far, so later mixes from mergeMe are
				// checked against earlier ones as well.
				this.MakeMixNamesUnique (mix);
				this.ReagentMixes.Add (mix);
			}
		}

		/// <summary>
		/// Mixes read from the file are added without a copy, renaming or new LibraryIDs, and the
		/// file's kits are not taken.
		/// </summary>
		public void ImportXmlFile(string path)
		{
			if (String.IsNullOrWhiteSpace (path)) 
			{
				throw new ArgumentNullException ("Library path");
			}
			ReagentLibrary lib = ReadXmlFile (path);

			foreach (ReagentMix reagentMix in lib.ReagentMixes) 
			{
				this.ReagentMixes.Add (reagentMix);
			}

		}

		public static ReagentLibrary ReadXmlFile (string path)
		{
			if (String.IsNullOrWhiteSpace (path)) 
			{
				throw new ArgumentNullException ("Library path");
			}
			string fileContents = String.Empty;
			// Files ending in .XMX, in any case, go through Cipher with the same scheme
			// WriteXmlFile uses. All other files are read as plain text.
			if (Path.GetExtension (path).ToUpper () == ".XMX") 
			{
				fileContents = Cipher.ReadEncodedFile (path, Cipher.Scheme.TopazScheme);
			} 
			else 
			{
				fileContents = File.ReadAllText (path);
			}
			XElement rootElement = XElement.Parse(fileContents);
			ReagentLibrary lib = ReadXMLTemplate(rootElement);
			// Setting LibraryPath lets a later WriteXmlFile(null) save back to the same file.
			lib.LibraryPath = path;
			return lib;
		}


		static ReagentLibrary ReadXMLTemplate(XElement rootElement)
		{
			ReagentLibrary lib = new ReagentLibrary ();
            XElement reagentMixesElem = rootElement.Element("ReagentMixes");
            if (reagentMixesElem != null)
            {
                var reagentMixesElems = from elem in reagentMixesElem.Elements("ReagentMix")
                                 select elem;
                ReagentMix mix;
                foreach (XElement reagentMixElem in reagentMixesElems)
                {
                    // Mixes at this level that lack a valid MixType are read as Primary.
                    mix = ReagentMix.ReadXMLTemplate(reagentMixElem, ReagentMix.ReagentMixType.Primary);
                    if (mix != null)
                    {
                        lib.ReagentMixes.Add(mix);
                    }
                }
            }
            var reagentKitsElem = rootElement.Element("ReagentKits");
            if (reagentKitsElem != null)
            {
                var reagentKitElems = from elem in reagentKitsElem.Elements("ReagentKit")
                                      select elem;
                ReagentKit reagentKit;
                foreach (XElement reagentKitElem in reagentKitElems)
                {
                    reagentKit = ReagentKit.ReadXMLTemplate(reagentKitElem);
                    if (reagentKit != null)
                    {
                        lib.ReagentKits.Add(reagentKit);
                    }
                }
            }

			return lib;
		}

		public XElement CreateXMLTemplate()
		{
            XElement root = new XElement("ReagentLibrary");

            // Empty sections are left out. ReadXMLTemplate treats a missing section as empty, so a
            // save followed by a load gives the same lists.
            if (this.ReagentMixes.Count > 0)
            {
                XElement reagentMixes = new XElement("ReagentMixes");
                foreach (ReagentMix reagentMix in ReagentMixes)
                {
                    XElement reagentMixElem = reagentMix.CreateXMLTemplate();
                    reagentMixes.Add(reagentMixElem);
                }
                root.Add(reagentMixes);
            }

            if (this.ReagentKits.Count > 0)
            {
                XElement reagentKits = new XElement("ReagentKits");
                foreach (ReagentKit reagentKit in ReagentKits)
                {
                    XElement reagentKitElem = reagentKit.CreateXMLTemplate();
                    reagentKits.Add(reagentKitElem);
                }
                root.Add(reagentKits);
            }
			return root;
		}
	}
}
