/*
 * Wraps a reagent for editing and adds an added flag, a display brush, a volume and a position
 * label. IsReagentAdded and Volume raise change notifications through the ObservableObject base,
 * and only when the value actually changes. Reagent and ReagentBrush just store their values.
 */
using System;
using System.Windows.Media;
using Gen2Core;
using Gen2StemCell;

namespace Gen2UI
{
    /// <summary>
    /// This class wraps the reagent information to edit with add flags and brush and node position name    
    /// </summary>
    public class ReagentEditInfo : ObservableObject
    {
        private Reagent reagent;
        public Reagent Reagent
        {
            get
            {
                return reagent;
            }
            set
            {
                // Raises no notification, even though PositionName is derived from this value.
                reagent = value;
            }
        }

        private bool isReagentAdded;
        public bool IsReagentAdded
        {
            get
            {
                return isReagentAdded;
            }
            set
            {
                if (isReagentAdded != value)
                {
                    isReagentAdded = value;
                    RaisePropertyChanged("IsReagentAdded");
                }
            }
        }

        private Brush reagentBrush;
        public Brush ReagentBrush
        {
            get
            {
                return reagentBrush;
            }
            set
            {
                reagentBrush = value;
            }
        }

        public String PositionName
        {
            get
            {
                if (reagent != null)
                {
                    // Index is zero-based, so Index 0 shows as "Position: 1". With no reagent the
                    // label is null.
                    return String.Format("Position: {0}", reagent.Index + 1);
                }

                return null;
            }
        }

        private double volume;
        public double Volume
        {
            get
            {
                return volume;
            }
            set
            {
                // Exact comparison, so any difference, however small, counts as a change.
                if (volume != value)
                {
                    volume = value;
                    RaisePropertyChanged("Volume");
                }
            }
        }
    }
}
