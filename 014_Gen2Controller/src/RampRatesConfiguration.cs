/*
 * Holds a serializable list of ramp rates and supplies a default set of four.
 */
using System;
using ProtocolEditor;
using System.Collections.Generic;

namespace Gen2Controller {
	[Serializable]
	public class RampRatesConfiguration {
		public static RampRatesConfiguration CreateDefaultConfiguration() {
			// The collection initializer adds to the list the field initializer already created.
			// Each entry pairs a stored value with an actual rate; for example, stored 10 maps to
			// 2.0.
			return new RampRatesConfiguration() { 
				rates = { 
									new ProtocolRampRate() { StoredRampRate = 5, ActualRampRate = 1.0, Name = "Slow 1C/s" }, 
									new ProtocolRampRate() { StoredRampRate = 10, ActualRampRate = 2.0, Name = "Normal 2C/s" }, 
									new ProtocolRampRate() { StoredRampRate = 20, ActualRampRate = 4.0, Name = "Medium 4C/s" }, 
									new ProtocolRampRate() { StoredRampRate = 30, ActualRampRate = 5.5, Name = "Fast 5.5C/s" }
								} 
			};
		}

		private List<ProtocolRampRate> rates = new List<ProtocolRampRate>();
		public List<ProtocolRampRate> Rates {
			set { rates = value; }
			get { return rates; }
		}
	}
}
