using System.Collections.Generic;
using System.Linq;
using FirmwareInterface;

namespace Gen2Instrument
{
    /// <summary>
    /// Pneumatic module that drives real hardware through an IGen2Device: valves by their board
    /// index, the block's variable regulators P0..P3 as board regulators 1..4.
    /// </summary>
    public class Gen2PneumaticModule : Gen2PneumaticModuleBase
    {
        IGen2Device board;

        public Gen2PneumaticModule(IGen2Device board)
        {
            this.board = board;
        }

        /// <summary>
        /// Closes every valve, drops the regulators to 0 and starts the pump unless there is none.
        /// </summary>
        public override void TryBoot(BootModuleActivity activity)
        {
            board.CloseAllValves();
            InternalSetRegulators(VariableRegulators(), 0.0);
            board.SetPump(!Nopump);
            activity.Progress = 100;
            activity.Title = "Pneumatics Initialized";
        }

        public override void TryShutdown()
        {
            board.CloseAllValves();
            InternalSetRegulators(VariableRegulators(), 0.0);
            board.SetPump(false);
        }

        public override void CloseAllValves()
        {
            board.CloseAllValves();
        }

        protected override void InternalSetValves(List<ThreeWayValve> vs, bool isActive)
        {
            board.SetValves(vs.Select(v => int.Parse(v.Index)).ToArray(), isActive);
        }

        protected override void InternalSetValves(List<IsolationValve> vs, bool isActive)
        {
            board.SetValves(vs.Select(v => int.Parse(v.Index)).ToArray(), isActive);
        }

        protected override void InternalSetValvePump(PumpState pumpState, bool isActive)
        {
            board.StartValves(pumpState.elements.Values.Select(e => new ValveSetup(int.Parse(e.Valve.Index), e.Period, e.Start, e.End, e.MaxCycles)).ToArray());
        }

        protected override void InternalSetRegulators(List<PressureRegulator> regs, double pressure)
        {
            List<PressureRegulator> all = VariableRegulators();
            foreach (PressureRegulator r in regs)
                board.SetRegulator(all.IndexOf(r) + 1, pressure);
        }

        /// <summary>
        /// The board sets a regulator at once; it has no ramp.
        /// </summary>
        protected override void InternalSetRegulators(List<PressureRegulator> regs, double pressure, double rampRate)
        {
            InternalSetRegulators(regs, pressure);
        }

        List<PressureRegulator> VariableRegulators()
        {
            return PneumaticBlock.RootPressureSources.SelectMany(p => p.VariableRegulators).ToList();
        }
    }

    /// <summary>
    /// Pneumatic module without hardware: boot takes about 2 s, then every call only updates the
    /// simulated states.
    /// </summary>
    public class Gen2PneumaticModuleSimulation : Gen2PneumaticModuleBase
    {
        public override void TryBoot(BootModuleActivity activity)
        {
            for (int i = 0; i <= 100; i += 10)
            {
                System.Threading.Thread.Sleep(200);
                activity.Progress = i;
            }
            activity.Progress = 100;
            activity.Title = "Pneumatics Initialized";
        }
    }

    /// <summary>
    /// Pneumatic module with no hardware and no delays; boot does nothing.
    /// </summary>
    public class Gen2TimelessPneumaticModule : Gen2PneumaticModuleBase
    {
        public override void TryBoot(BootModuleActivity activity)
        {
        }
    }

    /// <summary>
    /// TimeSpeed is only stored here, and boot does nothing.
    /// </summary>
    public class Gen2VariableSpeedPneumaticModule : Gen2PneumaticModuleBase
    {
        double timeSpeed;
        public double TimeSpeed
        {
            get { return timeSpeed; }
            set { timeSpeed = value; }
        }

        public override void TryBoot(BootModuleActivity activity)
        {
        }
    }
}
