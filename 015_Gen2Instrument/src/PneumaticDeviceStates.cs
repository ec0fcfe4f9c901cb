/*
 * Holds the settable state of each kind of pneumatic device, and lets one state object take over
 * another's values through CopyState. Each override first calls the base CopyState, so the fields
 * of the base classes are copied before the type's own. It then reads the source through an
 * as-cast to its own type, so callers pass a source of the same concrete type as the target.
 */
namespace Gen2Instrument
{
    public class PressureSourceState : PneumaticDeviceState
    {
        protected double pressure;
        public double Pressure
        {
            get { return pressure; }
            set { pressure = value; }
        }

        /// <summary>
        /// Copies the source's pressure after the base fields; src is expected to be a
        /// PressureSourceState.
        /// </summary>
        public override void CopyState(PneumaticDeviceState src)
        {
            base.CopyState(src);
            this.pressure = (src as PressureSourceState).pressure;
        }
    }

    /// <summary>
    /// The set point of a regulator.
    /// </summary>
    public class PressureRegulatorState : SingleInputMultipleOutputPneumaticDeviceState
    {
        protected double pressure;
        public double Pressure
        {
            get { return pressure; }
            set { pressure = value; }
        }

        public override void CopyState(PneumaticDeviceState src)
        {
            base.CopyState(src);
            this.pressure = (src as PressureRegulatorState).pressure;
        }
    }

    /// <summary>
    /// Open or closed, and the pulse timing while pumped (Period 0 when not pumped).
    /// </summary>
    public class ThreeWayValveState : SingleInputMultipleOutputPneumaticDeviceState
    {
        public bool IsActive { get; set; }
        public double Period { get; set; }
        public double Start { get; set; }
        public double End { get; set; }

        /// <summary>
        /// Copies the open flag together with all three timing values, so a pumped valve's pulse
        /// timing carries over with it.
        /// </summary>
        public override void CopyState(PneumaticDeviceState src)
        {
            base.CopyState(src);
            ThreeWayValveState s = src as ThreeWayValveState;
            IsActive = s.IsActive;
            Period = s.Period;
            Start = s.Start;
            End = s.End;
        }
    }

    /// <summary>
    /// Isolating or not, and the pressure held while isolating.
    /// </summary>
    public class IsolationValveState : SingleInputMultipleOutputPneumaticDeviceState
    {
        public bool IsActive { get; set; }
        public PressureState IsolatedPressureState { get; set; }

        /// <summary>
        /// Takes over both the isolating flag and the held pressure state from a source of the same
        /// type.
        /// </summary>
        public override void CopyState(PneumaticDeviceState src)
        {
            base.CopyState(src);
            IsolationValveState s = src as IsolationValveState;
            IsActive = s.IsActive;
            IsolatedPressureState = s.IsolatedPressureState;
        }
    }

    /// <summary>
    /// Whether the actuator holds the check valve open.
    /// </summary>
    public class CheckValveActuatorPneumaticOutputState : PneumaticOutputState
    {
        public bool IsActive { get; set; }

        /// <summary>
        /// Copies only the actuator flag, after the output-state fields handled by the base class.
        /// </summary>
        public override void CopyState(PneumaticDeviceState src)
        {
            base.CopyState(src);
            IsActive = (src as CheckValveActuatorPneumaticOutputState).IsActive;
        }
    }
}
