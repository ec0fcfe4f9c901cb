/*
 * Presents timestamped carrier pressures and instrument module status as IMultiFloatItemConverter
 * items, each giving a name, a list of channel names and a float array of values. In each type,
 * GetNames and GetValues must keep the same order, so the name at index i labels the value at
 * index i. Tick is carried alongside but not read by these members.
 */
using System.Collections.Generic;
using Gen2Data;
using Gen2Instrument;

namespace Gen2Controller
{
    /// <summary>
    /// Channels come from CarrierPressures, one per key/value pair, so the array must be set before
    /// GetNames or GetValues is called.
    /// </summary>
    public class TimestampedCarrierStates : IMultiFloatItemConverter
    {
        public long Tick { get; set; }
        public KeyValuePair<string,PressureState>[] CarrierPressures;

        #region IMultiFloatItemConverter Members

        public string Name
        {
            get { return "CarrierState"; }
        }

        public List<string> GetNames()
        {
            List<string> res = new List<string>();
            foreach (var p in CarrierPressures)
                res.Add(p.Key);
            return res;
        }

        public float[] GetValues()
        {
            // Each pressure is narrowed to float at the same index as its key, e.g. two carriers
            // give names [k0, k1] and values [p0, p1].
            float[] res = new float[CarrierPressures.Length];
            for (int i = 0; i < res.Length; i++)
                res[i] = (float)CarrierPressures[i].Value.Pressure;
            return res;
        }

        #endregion
    }

    /// <summary>
    /// Gives a fixed set of 19 channels read from the thermocycler and pneumatic status, which must
    /// both be set before GetValues runs; LoaderStatus is not read here.
    /// </summary>
    public class TimestampedInstrumentStatus : IMultiFloatItemConverter
    {
        public long Tick { get; set; }
        public LoaderModuleStatus LoaderStatus;
        public ThermocyclerModuleStatus ThermocyclerStatus;
        public PneumaticModuleStatus PneumaticStatus;
        

        #region IMultiFloatItemConverter Members

        public List<string> GetNames()
        {
            // Builds a new list per call; adding or moving a name needs the same change at the
            // same index in GetValues.
            return new List<string>(){       
                "CornerTemp","CenterTemp","ShelfTemp","HeatsinkTemp",
                "TankPressure","VacuumPressure","P0Pressure",
                "TECCurrent","TECVoltage",
                "CornerHeaterDetectedVoltage","CornerHeaterControlVoltage",
                "EdgeHeaterDetectedVoltage","EdgeHeaterControlVoltage",
                "ShelfHeaterDetectedVoltage","ShelfHeaterControlVoltage",
                "CenterChipTemperature","AmbientTemperature","TECValue","P0RegulatorReading"

            };
        }

        public string Name
        {
            get { return "InstrumentState"; }
        }

        public float[] GetValues()
        {
            // Values are read at call time and narrowed to float in GetNames order; both P0
            // channels come from methods on the pneumatic status rather than fields.
            return new float[]{         
                (float)ThermocyclerStatus.CornerChuckTemperature,  
                (float)ThermocyclerStatus.CenterChuckTemperature, 
                (float)ThermocyclerStatus.ShelfChuckTemperature,
                (float)ThermocyclerStatus.HeatsinkTemperature,             
                (float)PneumaticStatus.TankPressure,
                (float)PneumaticStatus.VacuumPressure,
                (float)PneumaticStatus.GetERegulatorP0Pressure(),
                
                (float)ThermocyclerStatus.TECCurrent,
                (float)ThermocyclerStatus.TECVoltage,

                (float)ThermocyclerStatus.CornerHeaterDetectedVoltage,
                (float)ThermocyclerStatus.CornerHeaterControlVoltage,
                (float)ThermocyclerStatus.EdgeHeaterDetectedVoltage,
                (float)ThermocyclerStatus.EdgeHeaterControlVoltage,
                (float)ThermocyclerStatus.ShelfHeaterDetectedVoltage,
                (float)ThermocyclerStatus.ShelfHeaterControlVoltage,
                (float)ThermocyclerStatus.CenterChipTemperature,
                (float)ThermocyclerStatus.AmbientTemperature,

                (float)ThermocyclerStatus.TECValue,
                (float)PneumaticStatus.GetERegulatorP0Reading()
                
            };
        }

        #endregion
    }
}
