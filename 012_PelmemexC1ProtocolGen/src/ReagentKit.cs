/*
 * Holds a kit's descriptive fields and an ordered list of ReagentComponent entries, and converts
 * both to and from an XML element. The copy constructor builds each component through
 * ReagentComponent's copy constructor, so the kit's list is a new list.
 * ResetComponentAvailableVolume sets each component's available volume back to its kit total.
 * GetReagentComponentWithAvailableVolume then returns the first component of a part number that
 * still has enough volume, so the list order decides which component is picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.C1.ProtocolGen
{
	[Serializable]
	public class ReagentKit
	{
		/// <summary>
		/// Order matters here: volume lookups return the first match, and the XML methods write and
		/// read components in this order.
		/// </summary>
		public List<ReagentComponent> ReagentComponents = new List<ReagentComponent> ();

		public ReagentKit()
        {
		}

        public ReagentKit(ReagentKit src)
        {
            this.Name = src.Name;
            this.PartNumber = src.PartNumber;
            this.Description = src.Description;
            this.URL = src.URL;
            this.Priority = src.Priority;
            foreach (var mixComponent in src.ReagentComponents)
            {
                ReagentComponents.Add(new ReagentComponent(mixComponent));
            }
        }

		public void ResetComponentAvailableVolume()
		{
			foreach (ReagentComponent component in this.ReagentComponents) 
			{
				// Every component goes back to its full kit volume, whatever AvailableVolumeuL
				// held before.
				component.AvailableVolumeuL = component.KitTotalVolumeuL;
			}
		}

        public ReagentComponent GetReagentComponentWithAvailableVolume(string partNumber, int volume)
        {
            // Returns null when nothing matches. A component whose remaining volume equals the
            // request still qualifies, e.g. 50 available against a request of 50.
            return ReagentComponents.FirstOrDefault(x => x.PartNumber == partNumber && x.AvailableVolumeuL>=volume);
        }

        public string Name { get; set; }
        public string Description { get; set; }
		public string PartNumber { get; set; }
        public string URL { get; set; }
        public int Priority { get; set; }

		static public ReagentKit ReadXMLTemplate(XElement reagentKitElem)
		{
			ReagentKit kit = new ReagentKit ();
            kit.Name = (string)reagentKitElem.Element("Name");
            kit.Description = (string)reagentKitElem.Element("Description");
            kit.PartNumber = (string)reagentKitElem.Element("PartNumber");
            kit.URL = (string)reagentKitElem.Element("URL");
            // Priority is read only when the element exists, so a missing element leaves it at 0.
            // A present but non-numeric value makes the int cast throw.
            if (reagentKitElem.Element("Priority") != null)
            {
                kit.Priority = (int)reagentKitElem.Element("Priority");
            }
            var reagentComponentElems = from elem in reagentKitElem.Elements("ReagentComponent")
										select elem;
			foreach (XElement reagentComponentElem in reagentComponentElems) {
				ReagentComponent component = ReagentComponent.ReadXMLTemplate (reagentComponentElem);
				kit.ReagentComponents.Add (component);
			}
			return kit;
		}

		public XElement CreateXMLTemplate()
		{
			// Every field element is written even when its value is null. LINQ to XML then writes
			// an empty element, which ReadXMLTemplate reads back as an empty string rather than
			// null.
			XElement rootElem = new XElement(
				"ReagentKit", 
				new XElement("Name", this.Name),
                new XElement("Description", this.Description),
                new XElement("PartNumber", this.PartNumber),
                new XElement("URL", this.URL),
                new XElement("Priority", this.Priority)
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
