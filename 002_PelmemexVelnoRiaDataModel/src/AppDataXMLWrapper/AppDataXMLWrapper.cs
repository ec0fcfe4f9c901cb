// Writes the merged chemistry (dyes, quenchers, probe types) back into the application data
// file, in the element layout AppDataCollection reads: Dyes/Dye1..n, Quenchers/Quencher1..n,
// ProbeTypes/ProbeType1..n under the root. Written from its caller AppDataCollection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;

namespace AppDataXMLWrapper
{
	/// <summary>
	/// Holds the dye, quencher and probe definitions to be written, plus one cached XmlDocument of
	/// the application data file. The lists are filled through the Clear and Add methods and
	/// written by SaveXMLFile.
	/// </summary>
	public class AppDataXMLWrapper
	{
		private XmlDocument doc;
		private readonly List<DyeDefinition> dyes = new List<DyeDefinition>();
		private readonly List<QuencherDefinition> quenchers = new List<QuencherDefinition>();
		private readonly List<ProbeDefinition> probes = new List<ProbeDefinition>();

		/// <summary>
		/// Loads the file only the first time. Later calls, including every Load* method, reuse the
		/// same document, so changes made to the file after that are not seen.
		/// </summary>
		private void LoadDocument()
		{
			if (doc != null)
				return;
			doc = new XmlDocument();
			doc.Load(XML_FILE_PATH.strAppDataXmlfile);
		}

		public void LoadFilterDefinitions() { LoadDocument(); }
		public void LoadDyeDefinitions() { LoadDocument(); }
		public void LoadProbeDefinitions() { LoadDocument(); }
		public void LoadQuencherDefinitions() { LoadDocument(); }

		public void ClearDyes() { dyes.Clear(); }
		public void ClearQuenchers() { quenchers.Clear(); }
		public void ClearProbes() { probes.Clear(); }

		public void AddDye(DyeDefinition d) { dyes.Add(d); }
		public void AddQuencher(QuencherDefinition q) { quenchers.Add(q); }
		public void AddProbe(ProbeDefinition p) { probes.Add(p); }

		/// <summary>Replaces the three sections of the loaded file with the current lists and saves it.</summary>
		public void SaveXMLFile()
		{
			// This works even if no Load* method was called, since LoadDocument loads on demand.
			LoadDocument();
			XmlElement root = doc.DocumentElement;
			// All old sections are removed before any are appended, so the removal cannot catch
			// the new elements.
			RemoveSection(root, "Dyes", "Dye");
			RemoveSection(root, "Quenchers", "Quencher");
			RemoveSection(root, "ProbeTypes", "ProbeType");

			AppendSection(root, "Dyes", "iNumOfDyes", "Dye", dyes);
			AppendSection(root, "Quenchers", "iNumOfQuenchers", "Quencher", quenchers);
			AppendSection(root, "ProbeTypes", "iNumOfProbeTypes", "ProbeType", probes);

			doc.Save(XML_FILE_PATH.strAppDataXmlfile);
		}

		/// <summary>
		/// Writes the section element holding only the count attribute, then appends each
		/// definition after it as a sibling under root. Each is named item plus a 1-based number:
		/// with two dyes this gives Dyes with iNumOfDyes="2", then Dye1 and Dye2. An empty list
		/// still writes the section with a count of 0. A List&lt;DyeDefinition&gt; is accepted here
		/// because IReadOnlyList is covariant.
		/// </summary>
		private static void AppendSection(XmlElement root, string section, string countAttribute, string item, IReadOnlyList<ElementDefinition> definitions)
		{
			XmlElement e = root.OwnerDocument.CreateElement(section);
			e.SetAttribute(countAttribute, definitions.Count.ToString());
			root.AppendChild(e);
			for (int i = 0; i < definitions.Count; i++)
				root.AppendChild(definitions[i].ToElement(root.OwnerDocument, item + (i + 1)));
		}

		/// <summary>
		/// Removes the section element and every root child whose name is item followed by an
		/// integer. With item Dye, Dye1 and Dye12 are removed, Dyes is removed only because it
		/// equals section, and DyeColor stays. Nodes are collected first because removing children
		/// while iterating ChildNodes would disturb the enumeration.
		/// </summary>
		private static void RemoveSection(XmlElement root, string section, string item)
		{
			List<XmlNode> remove = new List<XmlNode>();
			foreach (XmlNode n in root.ChildNodes)
			{
				int dummy;
				if (n.Name == section || (n.Name.StartsWith(item) && int.TryParse(n.Name.Substring(item.Length), out dummy)))
					remove.Add(n);
			}
			foreach (XmlNode n in remove)
				root.RemoveChild(n);
		}

		/// <summary>
		/// Invariant culture keeps a '.' decimal point whatever the machine's locale, so 520.5 is
		/// written rather than 520,5.
		/// </summary>
		internal static string Num(double d) { return d.ToString(CultureInfo.InvariantCulture); }
	}

	/// <summary>A chemistry element as one element of the file: its name, reference, description and barcode, then its own attributes.</summary>
	public abstract class ElementDefinition
	{
		private readonly Element element;
		protected ElementDefinition(Element element) { this.element = element; }

		/// <summary>
		/// Writes the four shared attributes first, then lets the subclass add its own to the same
		/// element.
		/// </summary>
		internal XmlElement ToElement(XmlDocument doc, string name)
		{
			XmlElement e = doc.CreateElement(name);
			e.SetAttribute("Name", element.Name);
			e.SetAttribute("ReferenceID", element.ReferenceID);
			e.SetAttribute("Description", element.Description);
			e.SetAttribute("Barcode", element.Barcode);
			SetAttributes(e);
			return e;
		}

		protected abstract void SetAttributes(XmlElement e);
	}

	public class DyeDefinition : ElementDefinition
	{
		private readonly Dye dye;
		public DyeDefinition(Dye d) : base(d) { dye = d; }

		protected override void SetAttributes(XmlElement e)
		{
			// Some attribute names differ from the field names: dEmissionFilterWaveBandwidth is
			// written as EmissionFilterBandwidth and d60To20ExposureRatio as ExposureRatio60To20.
			// Renaming one changes the file layout.
			e.SetAttribute("EmissionWaveLength", AppDataXMLWrapper.Num(dye.dEmissionWaveLength));
			e.SetAttribute("ExcitationWaveLength", AppDataXMLWrapper.Num(dye.dExcitationWaveLength));
			e.SetAttribute("EmissionFilterWaveLength", AppDataXMLWrapper.Num(dye.dEmissionFilterWaveLength));
			e.SetAttribute("ExcitationFilterWaveLength", AppDataXMLWrapper.Num(dye.dExcitationFilterWaveLength));
			e.SetAttribute("EmissionFilterBandwidth", AppDataXMLWrapper.Num(dye.dEmissionFilterWaveBandwidth));
			e.SetAttribute("ExcitationFilterBandwidth", AppDataXMLWrapper.Num(dye.dExcitationFilterWaveBandwidth));
			// bool.ToString writes True or False.
			e.SetAttribute("bCanBeUsedAsPassiveReference", dye.bCanBeUsedAsPassiveReference.ToString());
			e.SetAttribute("ExposureRatio60To20", AppDataXMLWrapper.Num(dye.d60To20ExposureRatio));
		}
	}

	public class QuencherDefinition : ElementDefinition
	{
		private readonly Quencher quencher;
		public QuencherDefinition(Quencher q) : base(q) { quencher = q; }

		protected override void SetAttributes(XmlElement e)
		{
			e.SetAttribute("bEmissionType", quencher.bEmissionType.ToString());
			e.SetAttribute("EmissionWaveLength", AppDataXMLWrapper.Num(quencher.dEmissionWaveLength));
			e.SetAttribute("ExcitationWaveLength", AppDataXMLWrapper.Num(quencher.dExcitationWaveLength));
			e.SetAttribute("EmissionFilterWaveLength", AppDataXMLWrapper.Num(quencher.dEmissionFilterWaveLength));
			e.SetAttribute("ExcitationFilterWaveLength", AppDataXMLWrapper.Num(quencher.dExcitationFilterWaveLength));
			e.SetAttribute("EmissionFilterBandwidth", AppDataXMLWrapper.Num(quencher.dEmissionFilterWaveBandwidth));
			e.SetAttribute("ExcitationFilterBandwidth", AppDataXMLWrapper.Num(quencher.dExcitationFilterWaveBandwidth));
		}
	}

	public class ProbeDefinition : ElementDefinition
	{
		private readonly ProbeType probe;
		public ProbeDefinition(ProbeType p) : base(p) { probe = p; }

		protected override void SetAttributes(XmlElement e)
		{
			e.SetAttribute("dDefaultExposureTime", AppDataXMLWrapper.Num(probe.dDefaultExposureTime));
			e.SetAttribute("dTargetInitialUpperIntensity", AppDataXMLWrapper.Num(probe.dTargetInitialUpperIntensity));
			e.SetAttribute("dTargetInitialDesiredIntensity", AppDataXMLWrapper.Num(probe.dTargetInitialDesiredIntensity));
			e.SetAttribute("dTargetInitialLowerIntensity", AppDataXMLWrapper.Num(probe.dTargetInitialLowerIntensity));
			// The reporter dye and quencher are written by name, or as an empty string when not
			// set.
			e.SetAttribute("ReporterDye", probe.ReporterDye == null ? "" : probe.ReporterDye.Name);
			e.SetAttribute("Quencher", probe.quencher == null ? "" : probe.quencher.Name);
		}
	}
}
