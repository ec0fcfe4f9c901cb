using System.Linq;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// Concentrations of a mix's components. In the tube: stock × component volume ÷ mix volume.
	/// In the chamber: the tube concentration divided by the mix's stock concentration (a 2X
	/// mix is diluted twofold on the chip). A value the user entered is taken as given.
	/// </summary>
	public class ReagentReactionConcentrationCalculation
	{
		private readonly C1ProtocolScriptStep step;
		private readonly ReagentMix mix;

		public ReagentReactionConcentrationCalculation(C1ProtocolScriptStep step, ReagentMix mix)
		{
			this.step = step;
			this.mix = mix;
		}

		public float? GetTubeConcentration(ReagentComponent component)
		{
			if (component.DesiredTubeConcentration.HasValue)
			{
				return component.DesiredTubeConcentration;
			}
			if (mix == null || !component.StockConcentration.HasValue || !component.MixVolume.HasValue)
			{
				return null;
			}
			float total = mix.ReagentComponents.Sum(x => x.MixVolumeOrDefault);
			return (total > 0) ? component.StockConcentration.Value * component.MixVolume.Value / total : (float?)null;
		}

		public float? GetFinalReactionConc(ReagentComponent component)
		{
			if (component.DesiredChamberConcentration.HasValue)
			{
				return component.DesiredChamberConcentration;
			}
			float? tube = GetTubeConcentration(component);
			if (tube == null || mix == null)
			{
				return null;
			}
			return tube.Value / mix.StockConcOrDefault;
		}
	}
}
