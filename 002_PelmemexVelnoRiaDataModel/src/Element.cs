// Written from its callers (ChipRun, ChipDefinition, Dye, Quencher, ProbeType, the containers):
// the identifying fields every data-model element carries.
using System;

namespace Pelmemex.VelnoRia.DataModel
{
	[Serializable]
	public class Element
	{
		public string Name;
		public string Description;
		public string Barcode;
		public string ReferenceID;
	}
}
