using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// Sorts the reagent components a version uses into those that come in the system library's
	/// kits (FLDMKits, by kit priority) and those the user must buy elsewhere.
	/// </summary>
	public class ReagentKitAnalyzer
	{
		public class RequiredReagent
		{
			public string Name { get; set; }
			public string PartNumber { get; set; }
			public string StockConcentration { get; set; }
			public string Vendor { get; set; }
			public string VendorKitNumber { get; set; }
			public string VendorKitName { get; set; }
		}

		private readonly List<ReagentComponent> usedComponents;
		private readonly List<ReagentKit> usedKits;

		public ReagentKitAnalyzer(ControllerProject controllerProject, C1ProtocolVersion version)
		{
			usedComponents = new List<ReagentComponent>();
			foreach (C1ProtocolScript script in version.Scripts)
			{
				foreach (C1ProtocolReagent reagent in script.Reagents.Concat(script.Steps.Select(x => x.Reagent)))
				{
					if (reagent.ReagentMixComposition != null)
					{
						AddComponents(reagent.ReagentMixComposition);
					}
				}
			}
			usedComponents = usedComponents.GroupBy(x => x.GetFootprint()).Select(x => x.First()).ToList();

			List<ReagentKit> kits = (controllerProject != null && controllerProject.SystemReagentLibrary != null)
				? controllerProject.SystemReagentLibrary.ReagentKits : new List<ReagentKit>();
			usedKits = kits.Where(kit => usedComponents.Any(c => InKit(kit, c))).OrderBy(x => x.Priority).ToList();
		}

		private void AddComponents(ReagentMix mix)
		{
			foreach (ReagentComponent component in mix.ReagentComponents)
			{
				if (component.ReagentMixComposition != null)
				{
					AddComponents(component.ReagentMixComposition);
				}
				else
				{
					usedComponents.Add(component);
				}
			}
		}

		private static bool InKit(ReagentKit kit, ReagentComponent component)
		{
			return !string.IsNullOrWhiteSpace(component.PartNumber) && kit.ReagentComponents.Any(x => x.PartNumber == component.PartNumber);
		}

		/// <summary>
		/// (part number, name) of each kit the version uses.
		/// </summary>
		public Tuple<string, string>[] FLDMKits
		{
			get { return usedKits.Select(x => new Tuple<string, string>(x.PartNumber, x.Name)).ToArray(); }
		}

		/// <summary>
		/// One row per used component that some kit holds: name, part number, stock
		/// concentration, then one bool column per kit of FLDMKits.
		/// </summary>
		public DataTable GetPelmemexKitUsageDataTable()
		{
			DataTable table = new DataTable("KitUsage");
			table.Columns.Add("Name", typeof(string));
			table.Columns.Add("PartNumber", typeof(string));
			table.Columns.Add("StockConcentration", typeof(string));
			foreach (ReagentKit kit in usedKits)
			{
				table.Columns.Add(kit.PartNumber ?? kit.Name, typeof(bool));
			}
			foreach (ReagentComponent component in usedComponents.Where(c => usedKits.Any(k => InKit(k, c))))
			{
				List<object> values = new List<object> { component.Name, component.PartNumber, component.StockConcStringWithUnits };
				values.AddRange(usedKits.Select(k => (object)InKit(k, component)));
				table.Rows.Add(values.ToArray());
			}
			return table;
		}

		/// <summary>
		/// The used components no kit holds.
		/// </summary>
		public IEnumerable<RequiredReagent> GetNonPelmemexReagents()
		{
			return usedComponents.Where(c => !usedKits.Any(k => InKit(k, c))).Select(c => new RequiredReagent
			{
				Name = c.Name,
				PartNumber = c.PartNumber,
				StockConcentration = c.StockConcStringWithUnits,
				Vendor = c.Vendor,
				VendorKitNumber = c.KitPartNumber,
				VendorKitName = c.KitName,
			}).ToList();
		}
	}
}
