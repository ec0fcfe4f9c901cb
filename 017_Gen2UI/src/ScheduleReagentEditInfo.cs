using System.Windows.Media;
using Gen2Core;
using Gen2StemCell;

namespace Gen2UI
{
    /// <summary>
    /// One reagent or medium position of a schedule, filled or empty (Reagent null).
    /// </summary>
    public class ScheduleReagentEditInfo : ObservableObject
    {
        private Reagent reagent;
        private double estimatedVolume;

        public Reagent Reagent
        {
            get { return reagent; }
            set
            {
                reagent = value;
                RaiseReagentUpdate();
            }
        }

        public int Index { get; set; }

        public string PositionName { get; set; }

        public Color DefaultColor { get; set; }

        public double EstimatedVolume
        {
            get { return estimatedVolume; }
            set
            {
                if (estimatedVolume != value)
                {
                    estimatedVolume = value;
                    RaisePropertyChanged("EstimatedVolume");
                }
            }
        }

        /// <summary>
        /// The reagent's colour as 0xRRGGBB, or the position's default colour when it is empty.
        /// </summary>
        public uint ReagentColor
        {
            get
            {
                if (reagent != null)
                    return reagent.Color;
                return ((uint)DefaultColor.R << 16) | ((uint)DefaultColor.G << 8) | DefaultColor.B;
            }
        }

        public void RaiseReagentUpdate()
        {
            RaisePropertyChanged("Reagent");
            RaisePropertyChanged("ReagentColor");
        }
    }
}
