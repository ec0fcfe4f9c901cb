/*
 * Models a loading schedule: reagents and mediums, load blocks that assign a mix to each chamber,
 * and the timed repeats of those blocks. Schedule holds the reagent and medium lists, the blocks,
 * and the block instances. Each LoadBlock keeps a fixed-size chamber array of LoadBlockReagentMix
 * entries, each wrapping a ReagentMix that maps reagents to amounts. A LoadBlockInstance is one
 * repeat of a block, and its start time is derived from its parent block. Dictionaries and lists
 * are edited in place without notification, so callers must raise the matching update afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace Gen2StemCell
{
    public class Reagent
    {
        private string name;
        private int index;
        private uint color;
        private double estimatedVolume;


        public string Name { get { return name; } set { name = value; } }
        public int Index { get { return index; } set { index = value; } }
        public uint Color { get { return color; } set { color = value; } }
        public double EstimatedVolume { get { return estimatedVolume; } set { estimatedVolume = value; } }
    }


    public class ReagentMix : Gen2Core.ObservableObject
    {
        private string name;
        private double volume = 1.0;
        /// <summary>
        /// Keys are matched by object reference, because Reagent does not override Equals or
        /// GetHashCode, so two Reagent objects with the same Name are separate entries.
        /// </summary>
        private Dictionary<Reagent, double> mix = new Dictionary<Reagent, double>();


        public string Name { get { return name; } set { if (name != value) { name = value; RaisePropertyChanged("Name"); } } }
        public double Volume { get { return volume; } set { if (volume != value) { volume = value; RaisePropertyChanged("Volume"); } } }
        public Dictionary<Reagent, double> Mix { get { return mix; } }


        /// <summary>
        /// Editing the Mix dictionary raises nothing, so call this after adding, removing or
        /// changing entries so that listeners bound to "Mix" refresh.
        /// </summary>
        public void RaiseMixUpdate()
        {
            RaisePropertyChanged("Mix");
        }
    }

    /// <summary>
    /// Batched has the same underlying value as PrepLoad, so the two cannot be told apart, and a
    /// stored Batched reads back as PrepLoad.
    /// </summary>
    public enum LoadBlockModes { PrepLoad, Direct, Batched = PrepLoad }

    public class LoadBlock : Gen2Core.ObservableObject
    {
        private string name;
        private LoadBlockModes mode;
        private TimeSpan computedDuration;
        private Dictionary<Reagent, double> computedVolumes = new Dictionary<Reagent, double>();
        private TimeSpan startTime;
        private int repeats = 1;
        private TimeSpan frequency;
        private LoadBlockReagentMix[] chambers;
        private List<LoadBlockReagentMix> mixes = new List<LoadBlockReagentMix>();
        private Reagent medium;


        public string Name { get { return name; } set { if (name != value) { name = value; RaisePropertyChanged("Name"); } } }
        public LoadBlockModes Mode { get { return mode; } set { if (mode != value) { mode = value; RaisePropertyChanged("Mode"); } } }
        public TimeSpan ComputedDuration { get { return computedDuration; } set { if (computedDuration != value) { computedDuration = value;  RaisePropertyChanged("ComputedDuration"); } } }
        public Dictionary<Reagent, double> ComputedVolumes { get { return computedVolumes; } }
        public TimeSpan StartTime { get { return startTime; } set { if (startTime != value) { startTime = value; RaisePropertyChanged("StartTime"); } } }
        public int Repeats { get { return repeats; } set { if (repeats != value) { repeats = value; RaisePropertyChanged("Repeats"); } } }
        public TimeSpan Frequency { get { return frequency; } set { if (frequency != value) { frequency = value; RaisePropertyChanged("Frequency"); } } }
        public LoadBlockReagentMix[] Chambers { get { return chambers; } }
        public List<LoadBlockReagentMix> Mixes { get { return mixes; } }


        /// <summary>
        /// Every chamber entry starts null, meaning no mix is assigned. The size is fixed here and
        /// follows Schedule.ChamberCount only if the caller passes that value.
        /// </summary>
        public LoadBlock(int chamberCount = 32)
        {
            chambers = new LoadBlockReagentMix[chamberCount];
        }


        /// <summary>
        /// Returns null for an empty chamber. An index outside 0 to chamberCount-1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public ReagentMix GetMix(int chamberIndex)
        {
            if(chambers[chamberIndex] == null)
                return null;

            return chambers[chamberIndex].Mix;
        }


        /// <summary>
        /// Numbers only the multiple mixes, in list order, and skips the single ones. For example,
        /// with mixes [A single, B multiple, C multiple], B gets 0 and C gets 1. A, null, or a mix
        /// not in the list by reference gets -1.
        /// </summary>
        public int GetGroupIndex(LoadBlockReagentMix rm)
        {
            int groupIndex = 0;

            if (rm == null || !rm.IsMultiple) return -1;

            foreach (var m in mixes)
            {
                if (rm == m) return groupIndex;
                if (m.IsMultiple) groupIndex++;
            }

            return -1;
        }


        /// <summary>
        /// The chamber must hold a mix, because a null entry here throws NullReferenceException
        /// instead of returning a value.
        /// </summary>
        public bool IsSingleMix(int chamberIndex)
        {
            return !chambers[chamberIndex].IsMultiple;
        }

    
        public Reagent Medium { get { return medium; } set { if (medium != value) { medium = value; RaisePropertyChanged("Medium"); } } }


        public void RaiseMixesUpdate()
        {
            RaisePropertyChanged("Mixes");
        }
        public void RaiseMediumUpdate()
        {
            RaisePropertyChanged("Medium");
        }
    }


    public class LoadBlockReagentMix
    {
        private ReagentMix mix;
        private bool isMultiple;


        public ReagentMix Mix { get { return mix; } set { mix = value; } }
        public bool IsMultiple { get { return isMultiple; } set { isMultiple = value; } }
    }


    public class LoadBlockInstance : Gen2Core.ObservableObject
    {
        private LoadBlock parentBlock;
        private bool isSuppressed;
        private int repeat;


        public LoadBlock ParentBlock { get { return parentBlock; } set { parentBlock = value; } }
        public bool IsSuppressed { get { return isSuppressed; } set { isSuppressed = value; } }
        /// <summary>
        /// RepeatRatio is derived from repeat, so its notification is raised together with
        /// Repeat's.
        /// </summary>
        public int Repeat { get { return repeat; } set { if (repeat != value) { repeat = value; RaisePropertyChanged("Repeat"); RaisePropertyChanged("RepeatRatio"); } } }
        /// <summary>
        /// Shown 1-based: repeat 0 of a parent with Repeats 3 gives "1/3". Without a parent it
        /// gives just "1".
        /// </summary>
        public string RepeatRatio { get { return parentBlock != null ? string.Format("{0}/{1}", repeat + 1, parentBlock.Repeats) : (repeat + 1).ToString(); } }


        /// <summary>
        /// Requires a parent block. For example, a parent StartTime of 1h with Frequency 30min
        /// gives repeat 2 a start of 1h + 2 × 30min = 2h.
        /// </summary>
        public TimeSpan StartTime { get { return parentBlock.StartTime + new TimeSpan(parentBlock.Frequency.Ticks * repeat); } }


        public void RaiseBlockChanged()
        {
            // Raising with a null name is the INotifyPropertyChanged convention for "all
            // properties changed". This lets derived values such as StartTime and RepeatRatio
            // refresh after the parent block is edited.
            RaisePropertyChanged(null);
        }
    }


    public class Schedule
    {
        private string name;
        private TimeSpan computedDuration;

        /// <summary>
        /// These counts have no setters, so they stay at their initial values. Nothing here sizes
        /// the reagent or medium lists from them.
        /// </summary>
        private int chamberCount = 32;
        public int ChamberCount { get { return chamberCount; } }

        private int reagentCount = 8;
        public int ReagentCount { get { return reagentCount; } }

        private int mediumCount = 2;
        public int MediumCount { get { return mediumCount; } }

        private List<Reagent> reagents = new List<Reagent>();
        private List<Reagent> mediums = new List<Reagent>();
        private List<LoadBlock> blocks = new List<LoadBlock>();
        /// <summary>
        /// An ObservableCollection, so adding or removing instances notifies listeners, unlike the
        /// plain lists above.
        /// </summary>
        private ObservableCollection<LoadBlockInstance> blockInstances = new ObservableCollection<LoadBlockInstance>();


        public string Name { get { return name; } set { name = value; } }
        public TimeSpan ComputedDuration { get { return computedDuration; } set { computedDuration = value; } }
        public List<Reagent> Reagents { get { return reagents; } }
        public List<Reagent> Mediums { get { return mediums; } }
        public List<LoadBlock> Blocks { get { return blocks; } }
        public ObservableCollection<LoadBlockInstance> BlockInstances { get { return blockInstances; } }
    }


    public interface IScheduleEstimator
    {
        void Estimate(Schedule schedule, LoadBlock block);
    }
}
