/*
 * Drives a real thermocycler through an IGen2Device board by filling in the hooks of
 * Gen2ThermocyclerModuleBase. The base class's public operations call these hooks inside its own
 * error handling. Set points go through a piecewise-linear stack calibration before they reach the
 * board. Temperature differences are measured against that same calibrated value. Boards for
 * silicon IHS skip the calibration, and they report the chuck center rather than the chip center
 * as the controlled temperature.
 */
using System;
using FirmwareInterface;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Gen2Core;

namespace Gen2Instrument
{
    public class Gen2ThermocyclerModule : Gen2ThermocyclerModuleBase
    {
        IGen2Device board;
        public Gen2ThermocyclerModule(IGen2Device board)
        {
            this.board = board;
        }

        /// <summary>
        /// Thermal settings load first, so the fuse thresholds are in place before monitoring
        /// starts. SetMode and SetTemperature here are the base wrappers. A failing board call
        /// inside them is handled and reported by that wrapper and does not stop the rest of this
        /// sequence.
        /// </summary>
        public override void TryBoot(BootModuleActivity activity)
        {
            LoadSettings();
            if (this.NoThermal == false)
            {
                board.LoadStackCalibration();
                board.SetCompensation(true);

                this.SetMode(ThermocyclerModes.Off);

                board.SetChipIHS((int)ChipIHSMode.CoolRoom);
                activity.Progress = 50;
                // Gives the board a second after the IHS mode change before the 25 °C set point is
                // sent.
                Thread.Sleep(1000);

                this.SetTemperature(25);
                activity.Progress = 100;
                activity.Title = "Thermocycler Initialized";
            }
            else
            {
                this.SetMode(ThermocyclerModes.Off);
                activity.Progress = 50;
                Thread.Sleep(1000);
                activity.Progress = 100;
                activity.Title = "Skipped Thermocycler";
            }
        }

        public override void TryIdle()
        {
            SetMode(ThermocyclerModes.Off);
            SetTemperature(25);
        }



        /// <summary>
        /// Adds an offset taken from five calibration points anchored at 10, 20, 50, 70 and 95 °C
        /// (indices 0–4). Between anchors it interpolates linearly, and outside them it uses the
        /// nearest end point. For example, t = 35 gives 35 + 0.5·cal[2] + 0.5·cal[1], since 35 is
        /// 15/30 of the way from 20 to 50.
        /// </summary>
        public double GetCalibratedTemp(double t)
        {
            if (board.IsForSiliconIHS())
                return t;
            if (t <= 10.0) return t + board.LastStackCalibration[0];
            else if (t <= 20.0) return t + (t - 10.0) / 10.0 * board.LastStackCalibration[1] + (20.0 - t) / 10.0 * board.LastStackCalibration[0];
            else if (t <= 50.0) return t + (t - 20.0) / 30.0 * board.LastStackCalibration[2] + (50.0 - t) / 30.0 * board.LastStackCalibration[1];
            else if (t <= 70.0) return t + (t - 50.0) / 20.0 * board.LastStackCalibration[3] + (70.0 - t) / 20.0 * board.LastStackCalibration[2];
            else if (t <= 95.0) return t + (t - 70.0) / 25.0 * board.LastStackCalibration[4] + (95.0 - t) / 25.0 * board.LastStackCalibration[3];
            else return t + board.LastStackCalibration[4];
        }

        /// <summary>
        /// A positive result means the board reading is below the calibrated target.
        /// </summary>
        public override double TryGetTempDifference(double target)
        {
            double temp = board.ReadTemp();
            return GetCalibratedTemp(target) - temp;
        }

        /// <summary>
        /// Matches the sensor to the calibration choice: silicon IHS boards control on the chuck
        /// center, all others on the chip center.
        /// </summary>
        public override double GetControledTemperatureFromStatus()
        {
            if (board.IsForSiliconIHS())
            {
                return lastStatus.CenterChuckTemperature;
            }
            else
            {
                return lastStatus.CenterChipTemperature;
            }
        }

        public override bool IsChuckTemperatureRamping()
        {
            return board.IsChuckTemperatureRamping();
        }

        /// <summary>
        /// The calibrated value returned here becomes the base's lastActualSetTemp, which the
        /// status monitor compares against the measured temperature.
        /// </summary>
        public override double TrySetTemperature(double temp)
        {
            double tempToSet = GetCalibratedTemp(temp);

            board.SetTargetTemp(tempToSet);

            return tempToSet;
        }

        public override void TrySetRampRate(double rampRate)
        {

            board.SetRampRate(rampRate);

        }

        /// <summary>
        /// Full drives both the TEC and the heater with code 2. Every other mode sends 0 to both.
        /// </summary>
        public override void TrySetMode(ThermocyclerModes mode)
        {
            board.SetTECMode(mode == ThermocyclerModes.Full ? 2 : 0);
            board.SetHeaterMode(mode == ThermocyclerModes.Full ? 2 : 0);
        }
    }
}
