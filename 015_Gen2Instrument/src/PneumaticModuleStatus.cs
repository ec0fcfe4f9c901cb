/*
 * Holds one snapshot of pneumatic readings: tank and vacuum pressures, compressor and vacuum
 * flags, and fixed-size raw sensor arrays laid out for interop. GetNames and GetValueByName expose
 * the two named pressures, and the two getters pick single elements out of the raw arrays.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FirmwareInterface;

namespace Gen2Instrument
{
    public struct PneumaticModuleStatus
    {
        #region Fields
        public TimeSpan ElapsedTime;
        public double TankPressure;
        public double VacuumPressure;
        public bool IsCompressorRunning;
        public bool IsVacuumEnabled;
        public bool HasCompressorTimeout;
        #endregion

        /// <summary>
        /// Get the list of readable raw pressure name is available.
        /// </summary>
        public List<string> GetNames()
        {
            return new List<string>() 
            { 
                "Tank",
                "Vacuum"
            };
        }

        /// <summary>
        /// Get the raw pressure Reading by the name.
        /// </summary>
        public double GetValueByName(string name)
        {
            // Case-sensitive exact match on the names GetNames returns; any other name yields 0,
            // which looks the same as a real zero reading.
            if (name == "Tank")
            {
                return TankPressure;
            }
            if (name == "Vacuum")
            {
                return VacuumPressure;
            }
            return 0;
        }

        /// <summary>
        /// Four 8-byte doubles fill exactly the declared 32 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 32)]
        public unsafe struct PressureSensorsStruct
        {
            /// double[4]
            public fixed double elements[4];
        }

        /// <summary>
        /// Five 8-byte doubles fill exactly the declared 40 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 40)]
        public unsafe struct RegulatorSensorsStruct
        {
            /// double[5]
            public fixed double elements[5];
        }

        public PressureSensorsStruct PressureSensors;
        public RegulatorSensorsStruct RegulatorSensors;
        
        /// <summary>  
        /// Positive Clamp Pressure Value in kPa        
        /// </summary>
        public unsafe double GetERegulatorP0Pressure()
        {
            // Reads from a copy of the struct; indexing a fixed buffer has no bounds check, so
            // indices must stay below 4 and 5.
            PneumaticModuleStatus status = this;
            return status.PressureSensors.elements[0];
        }

        /// <summary>  
        /// Positive Clamp Pressure Reading in kPa        
        /// </summary>
        public unsafe double GetERegulatorP0Reading()
        {
            PneumaticModuleStatus status = this;
            // Takes element 1 of the regulator array, not element 0.
            return status.RegulatorSensors.elements[1];
        }
    }
}
