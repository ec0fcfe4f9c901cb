// Immuno matrix containers (sample rows and reagent columns), written from their callers in
// ChipRun and ImmunoAppData.
using System;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>The immuno component solutions of a container, one per well.</summary>
	[Serializable]
	public abstract class ImmunoContainerBase : ContainerBase
	{
		protected ImmunoComponentSolutionMix[] components;
		protected VelnoRiaApplications applicationType;

		protected ImmunoContainerBase(ContainerBase chipContainer, VelnoRiaApplications app) : base(chipContainer)
		{
			applicationType = app;
			InitComponents();
		}

		protected ImmunoContainerBase(eContainerFormat format, VelnoRiaApplications app) : base(format)
		{
			applicationType = app;
			InitComponents();
		}

		private void InitComponents()
		{
			components = new ImmunoComponentSolutionMix[iNumberOfWells];
			for (int i = 0; i < iNumberOfWells; i++)
				components[i] = new ImmunoComponentSolutionMix();
		}

		/// <summary>The component in the well with this 0-based array index; null when outside.</summary>
		public ImmunoComponentSolutionMix this[int index]
		{
			get { return (components != null && index >= 0 && index < components.Length) ? components[index] : null; }
		}

		public bool IsContentDefined()
		{
			return components != null && components.Length > 0;
		}

		/// <summary>The component at (column, row), both 1-based; null when outside.</summary>
		public ImmunoComponentSolutionMix GetImmunoComponentSolutionMix(int col, int row)
		{
			return this[WellArrayIndex(col, row)];
		}
	}

	[Serializable]
	public class ImmunoRowsContainer : ImmunoContainerBase
	{
		public ImmunoRowsContainer(ContainerBase chipContainer, VelnoRiaApplications app) : base(chipContainer, app) { }
		public ImmunoRowsContainer(eContainerFormat format, VelnoRiaApplications app) : base(format, app) { }
	}

	[Serializable]
	public class ImmunoColumnsContainer : ImmunoContainerBase
	{
		public ImmunoColumnsContainer(ContainerBase chipContainer, VelnoRiaApplications app) : base(chipContainer, app) { }
		public ImmunoColumnsContainer(eContainerFormat format, VelnoRiaApplications app) : base(format, app) { }
	}
}
