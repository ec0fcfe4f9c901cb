/*
 * Defines thermal error types, a value snapshot of thermocycler temperatures and of TEC and heater
 * readings, and a serializable set of thresholds. The two fuse exceptions fix their code and
 * message and pass them through ThermalException to Gen2Exception. ThermocyclerModuleStatus pairs
 * GetNames with GetValueByName so a caller can walk a fixed subset of its readings by string key.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Security.Cryptography;

using Gen2Core;

namespace Gen2Instrument
{
    public class ThermalException : Gen2Exception
    {
        /// <summary>
        /// Passes the code and optional message to Gen2Exception unchanged; the subclasses below
        /// fix both.
        /// </summary>
        public ThermalException(int code, string message = null)
            : base(code, message)
        {
        }
    }

    public class HeaterFuseBlowException : ThermalException
    {
        /// <summary>
        /// Fixed code 18; a catch for ThermalException also catches this.
        /// </summary>
        public HeaterFuseBlowException()
            : base(18, "Heater fuse has blown out")
        {
        }
    }

    public class TECFuseBlowException : ThermalException
    {
        /// <summary>
        /// Fixed code 19, the TEC counterpart of the heater fuse error.
        /// </summary>
        public TECFuseBlowException()
            : base(19, "TEC fuse has blown out.")
        {
        }
    }

    public struct ThermocyclerModuleStatus
    {
        /// <summary>
        /// The elapsed time since the last frame read
        /// </summary>
        public TimeSpan ElapsedTime;

        public double CenterChuckTemperature;
        public double CornerChuckTemperature;
        public double ShelfChuckTemperature;
        public double HeatsinkTemperature;
        public double AmbientTemperature;

        public double TECVoltage;
        public double TECCurrent;

        public double CornerHeaterControlVoltage;
        public double EdgeHeaterControlVoltage;
        public double ShelfHeaterControlVoltage;

        public double CornerHeaterDetectedVoltage;
        public double EdgeHeaterDetectedVoltage;
        public double ShelfHeaterDetectedVoltage;

        public double CenterChipTemperature;
        public double TECValue;

        /// <summary>
        /// Lists the seven readings that GetValueByName handles. The voltage and current fields are
        /// not included, so looping over these names never reaches them.
        /// </summary>
        public List<string> GetNames()
        {
            return new List<string> { "CenterChuck", "CornerChuck", "ShelfChuck", "Heatsink", "Ambient", "CenterChip", "TECValue" };
        }

        public double GetValueByName(string name)
        {
            // Matching is exact and case-sensitive. The cases are ordered differently from
            // GetNames, but every listed name has a case.
            switch (name)
            {
                case "CenterChuck":
                    return CenterChuckTemperature;
                case "CornerChuck":
                    return CornerChuckTemperature;
                case "ShelfChuck":
                    return ShelfChuckTemperature;
                case "Heatsink":
                    return HeatsinkTemperature;
                case "CenterChip":
                    return CenterChipTemperature;
                case "Ambient":
                    return AmbientTemperature;
                case "TECValue":
                    return TECValue;
            }

            // Any other name, including null, returns 0.0, which cannot be told apart from a real
            // zero reading.
            return 0.0;
        }
    }

    /// <summary>
    /// Thermal Settings.
    /// </summary>
    [Serializable()]
    public class ThermalSettings
    {
        #region public Properties

        /// <summary>
        /// These thresholds are only stored here; this class applies none of them.
        /// </summary>
        public double CornnerHeaterControlThre
        {
            get;
            set;
        }

        public double EdgeHeaterControlThre
        {
            get;
            set;
        }

        public double ShelfHeaterControlThre
        {
            get;
            set;
        }

        public double CornnerHeaterDetectedVoltageThre
        {
            get;
            set;
        }

        public double EdgeHeaterDetectedVoltageThre
        {
            get;
            set;
        }

        public double ShelfHeaterDetectedVoltageThre
        {
            get;
            set;
        }

        public double TECControlThre
        {
            get;
            set;
        }

        public double TECCurrentThre
        {
            get;
            set;
        }

        /// <summary>
        /// The error thresholds are integers, unlike the double-valued thresholds above.
        /// </summary>
        public int CornnerHeaterErrorThre
        {
            get;
            set;
        }

        public int EdgeHeaterErrorThre
        {
            get;
            set;
        }

        public int ShelfHeaterErrorThre
        {
            get;
            set;
        }

        public int TECErrorThre
        {
            get;
            set;
        }
        #endregion
    }
}
