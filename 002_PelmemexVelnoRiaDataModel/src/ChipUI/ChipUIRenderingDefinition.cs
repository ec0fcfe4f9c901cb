// What a chip looks like on screen (wells and outline graphics), written from its caller
// ChipDefinition.GenerateRenderingDefinition; a dispense recording keeps one as its target.
using System;
using System.Collections;
using System.Drawing;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
	[Serializable]
	public class ChipUIRenderingDefinition
	{
		public string Name;
		public string ChipDefGUID;
		public string SampleReagentWellLayoutID;
		public eContainerFormat format;
		public ArrayList Wells = new ArrayList();
		public ArrayList Graphics = new ArrayList();
	}

	[Serializable]
	public class ChipUIRenderingDefinitionWell
	{
		public enum WellType
		{
			Sample,
			Reagent
		}

		public int index;
		public WellType type;
		public int sbsColIndex;
		public string sbsRowIndex;
		public string sbsLabel;
		public bool bIsAvailableForUse = true;
		public int blockIndex;
		public int blockXIndex;
		public int blockYIndex;
		public Color blockColor;
		public string blockTitle;
		public ChipDefinition.ChamberInfo.eBlockUsage Usage;
		public DateTime LastUseDateTime;
	}

	[Serializable]
	public class ChipUIRenderingDefinitionGraphic
	{
		public enum GraphicType
		{
			Rectangle,
			FilledRectangle
		}

		public RectangleF rect;
		public GraphicType type;
	}

	/// <summary>A map from an int key to the list of values added under it.</summary>
	[Serializable]
	public class MultiMap
	{
		private Hashtable table = new Hashtable();

		public void Add(int key, int value)
		{
			ArrayList list = table[key] as ArrayList;
			if (list == null)
			{
				list = new ArrayList();
				table[key] = list;
			}
			list.Add(value);
		}

		/// <summary>The values under the key, or null.</summary>
		public ArrayList this[int key]
		{
			get { return table[key] as ArrayList; }
		}
	}
}
