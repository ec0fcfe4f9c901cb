/*
 * A WPF user control that draws a schedule's block instances on a scrolling timeline and lets the
 * user edit blocks, reagents, mediums and the schedule name. LoadSchedule must run before any
 * command, because every other member reads the schedule and estimator it stores. It builds one
 * row per reagent and medium position, re-estimates every block, creates one container per block
 * instance and sums the estimated volumes and the total duration. Each edit opens an editor
 * window, then updates the schedule's lists, the container map and the canvas, and finishes by
 * re-running UpdateVolumeAndDurations. The secondsToPixelRatio field links timeline seconds to
 * vertical pixels in both directions.
 */
using Gen2Core;
using Gen2StemCell;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Threading;

namespace Gen2UI
{
    /// <summary>
    /// Interaction logic for StemCellSchedulerControl.xaml
    /// </summary>
    public partial class StemCellSchedulerControl : UserControl, INotifyPropertyChanged
    {
        public StemCellSchedulerControl()
        {
            // The shared dictionary is merged before InitializeComponent so that resources
            // referenced from the XAML can already be resolved while it is loaded.
            this.Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }

        private Schedule schedule;
        private IScheduleEstimator estimator;
        /// <summary>
        /// Gives the container for each instance, so removals and bound updates can find it; every
        /// instance in schedule.BlockInstances needs an entry here, or the indexer in
        /// UpdateVolumeAndDurations throws.
        /// </summary>
        private Dictionary<LoadBlockInstance, LoadBlockContainer> containerMap = new Dictionary<LoadBlockInstance, LoadBlockContainer>();
        /// <summary>
        /// Every container created so far, used to broadcast medium and property refreshes to all
        /// of them at once.
        /// </summary>
        private List<LoadBlockContainer> blockContainers = new List<LoadBlockContainer>();
        /// <summary>
        /// The items host of TimeOverviewPanel, found lazily in the visual tree once it exists, and
        /// remeasured after timing changes.
        /// </summary>
        private TimeOverviewPanel panelHost;

        /// <summary>
        /// Pixels per second of schedule time: one hour is 3600 × 0.2 = 720 pixels. Multiplying
        /// gives canvas offsets, and dividing turns an offset back into seconds.
        /// </summary>
        private double secondsToPixelRatio = 0.2;

        /// <summary>
        /// Passed into each LoadBlockContainer when it is created, and read by every command's
        /// can-execute check through ReadOnly.
        /// </summary>
        private bool readOnly;


        /// <summary>
        /// Rebuilds all view state from the given schedule, so calling it again discards earlier
        /// containers and rows.
        /// </summary>
        public void LoadSchedule(Schedule schedule, IScheduleEstimator estimator)
        {
            Color[] volumeColors = new Color[]
                {
                    Color.FromRgb(0xFF, 0xB2, 0x00),
                    Color.FromRgb(0xC9, 0xDF, 0xFF),
                    Color.FromRgb(0x73, 0x9C, 0xD6),
                    Color.FromRgb(0xFF, 0x7F, 0x7F),
                };

            Color[] reagentColors = new Color[]
                {
                    Color.FromRgb(0x83, 0xB5, 0x27),
                    Color.FromRgb(0x27, 0xB5, 0xA9),
                    Color.FromRgb(0x27, 0x27, 0xB5),
                    Color.FromRgb(0xA9, 0x27, 0xB5),
                    Color.FromRgb(0xB5, 0x27, 0x27),
                    Color.FromRgb(0xB5, 0x83, 0x27),
                    Color.FromRgb(0x8D, 0xB5, 0x27),
                    Color.FromRgb(0x94, 0xB5, 0xA0),
                    Color.FromRgb(0x97, 0x94, 0xB5),
                    Color.FromRgb(0xB5, 0x94, 0x94),
                    Color.FromRgb(0x9D, 0xB5, 0x94),
                    Color.FromRgb(0x77, 0x85, 0x91),
                };

            // There is one row per position, from 0 to ReagentCount-1, even when no reagent
            // occupies that position.
            this.reagentInfos.Clear();
            this.mediumInfos.Clear();
            for (int i=0; i<schedule.ReagentCount; ++i)
            {
                // A position with no reagent of that Index gives a null Reagent; its row stays an
                // empty slot with zero volume.
                Reagent r = schedule.Reagents.FirstOrDefault(rg => rg.Index == i);
                // Colours repeat in a cycle: reagent position 13 uses reagentColors[13 % 12], the
                // second colour, and medium position 5 below uses volumeColors[5 % 4].
                Color colorReag = reagentColors[i%12];
                this.reagentInfos.Add(new ScheduleReagentEditInfo() { Reagent=r, 
                    Index=i, PositionName=(i+1).ToString(),
                    DefaultColor=colorReag});
            }

            for (int i = 0; i < schedule.MediumCount;  ++i)
            {
                Reagent r = schedule.Mediums.FirstOrDefault(rg => rg.Index == i);
                Color colorReag = volumeColors[i%4];
                this.mediumInfos.Add(new ScheduleReagentEditInfo()
                {
                    Reagent = r,
                    Index = i,
                    PositionName = (i + 1).ToString(),
                    DefaultColor = colorReag
                });
            }

            this.schedule = schedule;
            this.estimator = estimator;
            ScheduleCanvas.VirtualChildren.Clear();
            containerMap.Clear();
            blockContainers.Clear();

            TimeSpan longestTime = new TimeSpan();
            foreach (LoadBlock block in schedule.Blocks)
            {
                // Each block's volume map is reset to a zero entry for every reagent and medium
                // before the estimator runs. Dictionary.Add throws if the same Reagent object is
                // in both lists.
                block.ComputedVolumes.Clear();
                foreach (Reagent r in schedule.Reagents)
                {
                    block.ComputedVolumes.Add(r, 0);
                }
                foreach (Reagent r in schedule.Mediums)
                {
                    block.ComputedVolumes.Add(r, 0);
                }
                estimator.Estimate(schedule, block);
            }
            // Totals are zeroed before the instance loop, because that loop adds into them.
            foreach (Reagent r in schedule.Reagents)
            {
                r.EstimatedVolume = 0;
            }
            foreach (Reagent r in schedule.Mediums)
            {
                r.EstimatedVolume = 0;
            }
            // Each instance adds its parent block's volumes again, so a block with three repeats
            // counts three times toward each reagent's total.
            foreach (LoadBlockInstance instance in schedule.BlockInstances)
            {
                LoadBlockContainer container = new LoadBlockContainer(this, schedule, instance, readOnly);
                blockContainers.Add(container);
                container.UpdateBounds(this.secondsToPixelRatio);
                ScheduleCanvas.AddVirtualChild(container);
                containerMap.Add(instance, container);

                // The schedule's duration is the latest end time of any instance: an instance
                // starting at 2:00:00 with a 30-minute block ends at 2:30:00.
                if(instance.StartTime + instance.ParentBlock.ComputedDuration > longestTime)
                {
                    longestTime = instance.StartTime + instance.ParentBlock.ComputedDuration;
                }
                foreach (KeyValuePair<Reagent, double> pair in instance.ParentBlock.ComputedVolumes)
                {
                    // Keys that are in neither list are not summed.
                    if(schedule.Reagents.Contains(pair.Key))
                    {
                        pair.Key.EstimatedVolume += pair.Value;
                    }

                    if(schedule.Mediums.Contains(pair.Key))
                    {
                        pair.Key.EstimatedVolume += pair.Value;
                    }
                }
            }
            schedule.ComputedDuration = longestTime;

            // Rows copy the totals from their reagent; empty slots show zero.
            foreach(ScheduleReagentEditInfo info in this.reagentInfos)
            {
                info.EstimatedVolume = info.Reagent != null ? info.Reagent.EstimatedVolume : 0.0;
            }

            foreach (ScheduleReagentEditInfo info in this.mediumInfos)
            {
                info.EstimatedVolume = info.Reagent != null ? info.Reagent.EstimatedVolume : 0.0;
            }

            // First throws if the template has not produced an items host yet.
            if (panelHost == null)
            {
                panelHost = GetItemsPanel(TimeOverviewPanel) as TimeOverviewPanel;
            }
            TimeOverviewPanel.ItemsSource = schedule.BlockInstances;

            DataContext = this;
            // A null property name tells WPF bindings that every property on the DataContext has
            // changed.
            RaisePropertyChanged(null);
        }

        private CancellationTokenSource cancellationTokenSource;
        private CancellationToken cancellationToken;
        private Task currentUpdateTask = null;

        /// <summary>
        /// With no block given, every block is re-estimated; with a block, only that one is, but
        /// totals and the overall duration are always summed over all instances. Each cancellation
        /// check returns at once and leaves the state partly updated.
        /// </summary>
        private void UpdateVolumeAndDurations(LoadBlock updatedBlock=null)
        {
            TimeSpan longestTime = new TimeSpan();
            foreach (LoadBlock block in schedule.Blocks)
            {
                if(cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                if (updatedBlock == null || block == updatedBlock)
                {
                    block.ComputedVolumes.Clear();
                    foreach (Reagent r in schedule.Reagents)
                    {
                        block.ComputedVolumes.Add(r, 0);
                    }
                    foreach (Reagent r in schedule.Mediums)
                    {
                        block.ComputedVolumes.Add(r, 0);
                    }
                    estimator.Estimate(schedule, block);
                    // Any estimate of zero or less is raised to one minute, so no block has a zero
                    // or negative duration when bounds and the schedule end are computed.
                    if (block.ComputedDuration.TotalSeconds <= 0)
                    {
                        block.ComputedDuration = TimeSpan.FromMinutes(1);
                    }
                }
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            foreach (Reagent r in schedule.Reagents)
            {
                r.EstimatedVolume = 0;
            }
            foreach (Reagent r in schedule.Mediums)
            {
                r.EstimatedVolume = 0;
            }
            foreach (LoadBlockInstance instance in schedule.BlockInstances)
            {
                if(cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                if (instance.StartTime + instance.ParentBlock.ComputedDuration > longestTime)
                {
                    longestTime = instance.StartTime + instance.ParentBlock.ComputedDuration;
                }
                // Each instance's container is moved and resized from its possibly new duration
                // during the same pass that sums volumes.
                containerMap[instance].UpdateBounds(this.secondsToPixelRatio);
                containerMap[instance].UpdateTimeBarHeight();
                foreach (KeyValuePair<Reagent, double> pair in instance.ParentBlock.ComputedVolumes)
                {
                    if (schedule.Reagents.Contains(pair.Key))
                    {
                        pair.Key.EstimatedVolume += pair.Value;
                    }

                    if (schedule.Mediums.Contains(pair.Key))
                    {
                        pair.Key.EstimatedVolume += pair.Value;
                    }
                }
            }
            if(cancellationToken.IsCancellationRequested)
            {
                return;
            }
            schedule.ComputedDuration = longestTime;

            foreach (ScheduleReagentEditInfo info in this.reagentInfos)
            {
                info.EstimatedVolume = info.Reagent != null ? info.Reagent.EstimatedVolume : 0.0;
            }

            foreach (ScheduleReagentEditInfo info in this.mediumInfos)
            {
                info.EstimatedVolume = info.Reagent != null ? info.Reagent.EstimatedVolume : 0.0;
            }

            if (panelHost != null)
            {
                // InvalidateMeasure is posted through the panel's Dispatcher, so it runs once this
                // update has finished.
                this.panelHost.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.panelHost.InvalidateMeasure();
                    }));
            }
        }

        public static Panel GetItemsPanel(ItemsControl control)
        {
            // Walks the visual tree depth-first and returns the first panel marked as an items
            // host.
            return GetChildren(control).First(d => d is Panel && (d as Panel).IsItemsHost) as Panel;
        }

        public static Panel GetItemsPanel2(ItemsControl control)
        {
            // Reads ItemsControl's non-public ItemsHost property by reflection instead of walking
            // the tree.
            PropertyInfo info = typeof(ItemsControl).GetProperty("ItemsHost", BindingFlags.Instance | BindingFlags.NonPublic);
            return (Panel)info.GetValue(control, null);
        }

        /// <summary>
        /// Yields lazily in pre-order: each child comes before its own descendants, and one nested
        /// iterator is used for each level of depth.
        /// </summary>
        public static IEnumerable<DependencyObject> GetChildren(DependencyObject root)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                yield return child;

                foreach (var subChild in GetChildren(child))
                    yield return subChild;
            }
        }

        /// <summary>
        /// Setting this does not update containers that already exist.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                this.readOnly = value;
            }
        }

        #region AddBlockCommand

        private DelegateCommand addBlockCommand;

        public DelegateCommand AddBlockCommand
        {
            get
            {
                if (addBlockCommand == null)
                {
                    // The can-execute check reads ReadOnly each time it is evaluated.
                    addBlockCommand = new DelegateCommand(AddBlock, () => !ReadOnly);
                }
                return addBlockCommand;
            }
        }

        /// <summary>
        /// Builds a new block with the schedule's chamber count, lets the user edit it, and adds it
        /// only if the editor returns Save.
        /// </summary>
        public void AddBlock()
        {
            LoadBlock block = new LoadBlock(schedule.ChamberCount);
            block.Name = "New Block";
            // The start snaps to the nearest half hour at the current scroll position: an offset
            // of 500 px is 500 / 0.2 = 2500 s, and 2500 / 1800 ≈ 1.39 rounds to 1, giving 1800 s.
            // Math.Round rounds exact midpoints to even.
            block.StartTime = TimeSpan.FromSeconds(1800 * Math.Round((ScheduleCanvas.VerticalOffset / secondsToPixelRatio) / 1800));
            // A new block gets the first medium by default when any medium exists.
            if(schedule.Mediums.Count > 0)
            {
                block.Medium = schedule.Mediums[0];
            }
            EditorAction action = LoadBlockPropertyEditorWindow.EditBlock(null, schedule, block);

            if (action == EditorAction.Save)
            {
                schedule.Blocks.Add(block);

                // Creates one instance per repeat, numbered 0 to Repeats-1, each with a container
                // and map entry; a block with zero repeats gets no instance.
                for (int r = 0; r < block.Repeats; ++r)
                {
                    LoadBlockInstance instance = new LoadBlockInstance() { ParentBlock = block, Repeat = r, IsSuppressed = false};
                    LoadBlockContainer container = new LoadBlockContainer(this, schedule, instance, readOnly);
                    blockContainers.Add(container);
                    container.UpdateBounds(this.secondsToPixelRatio);
                    ScheduleCanvas.AddVirtualChild(container);
                    containerMap.Add(instance, container);
                    schedule.BlockInstances.Add(instance);
                }
                // Only the new block is re-estimated, then totals are summed over all instances.
                UpdateVolumeAndDurations(block);
                this.ScrollToTime(block.StartTime);
                
            }
        }

        /// <summary>
        /// Waits on a worker thread, for at most 1000 ms, until the canvas reports IsDone, then
        /// sets the offset on the canvas's dispatcher thread. The offset is still set if the wait
        /// times out. 1800 s becomes 360 px.
        /// </summary>
        private void ScrollToTime(TimeSpan span)
        {
            Task.Factory.StartNew(() =>
            {
                SpinWait.SpinUntil(() => ScheduleCanvas.IsDone, 1000);
                ScheduleCanvas.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ScheduleCanvas.SetVerticalOffset(span.TotalSeconds*this.secondsToPixelRatio);
                }));
            });
        }

        private void DeleteBlock(LoadBlock block)
        {
            // ToList takes a snapshot first, so removing from BlockInstances does not change the
            // sequence being enumerated. Each instance loses its canvas child and map entry before
            // the block itself is removed.
            schedule.BlockInstances.Where(instance => instance.ParentBlock == block).ToList().ForEach(
                instance =>
                {
                    schedule.BlockInstances.Remove(instance);
                    ScheduleCanvas.VirtualChildren.Remove(containerMap[instance]);
                    containerMap.Remove(instance);
                    return;
                });

            schedule.Blocks.Remove(block);
        }

        #endregion

        #region EditScheduleReagentCommand

        private DelegateCommand<ScheduleReagentEditInfo> editScheduleReagentCommand;

        public DelegateCommand<ScheduleReagentEditInfo> EditScheduleReagentCommand
        {
            get
            {
                if (editScheduleReagentCommand == null)
                {
                    editScheduleReagentCommand = new DelegateCommand<ScheduleReagentEditInfo>(EditScheduleReagent, (r) => !ReadOnly);
                }
                return editScheduleReagentCommand;
            }
        }

        /// <summary>
        /// Save refreshes every block and the mixes that use this reagent, adds the reagent if it
        /// is new, and keeps Reagents sorted by Index. Delete strips it from every mix before
        /// clearing the row.
        /// </summary>
        public void EditScheduleReagent(ScheduleReagentEditInfo info)
        {
            EditorAction result = ReagentMediumEditorWindow.EditReagentMedium(info, false);

            if (result == EditorAction.Save)
            {

                foreach (LoadBlock block in schedule.Blocks)
                {
                    block.RaiseMixesUpdate();
                    block.Mixes.ForEach(mix =>
                    {
                        // Only mixes whose Mix dictionary contains the reagent are notified.
                        if(mix.Mix.Mix.ContainsKey(info.Reagent))
                        {
                            mix.Mix.RaiseMixUpdate();
                        }
                    });
                }

                if (!schedule.Reagents.Contains(info.Reagent))
                {
                    schedule.Reagents.Add(info.Reagent);
                }
                // Sorting by Index keeps the list in position order after an insert.
                schedule.Reagents.Sort((ra, rb) => ra.Index.CompareTo(rb.Index));
            }
            else if(result == EditorAction.Delete)
            {
                schedule.Reagents.Remove(info.Reagent);

                foreach (LoadBlock block in schedule.Blocks)
                {
                    block.Mixes.ForEach(mix =>
                    {
                        if (mix.Mix.Mix.ContainsKey(info.Reagent))
                        {
                            // The key is removed before RaiseMixUpdate, so listeners see the mix
                            // without the reagent.
                            mix.Mix.Mix.Remove(info.Reagent);
                            mix.Mix.RaiseMixUpdate();
                        }
                    });
                    block.RaiseMixesUpdate();
                }
                // Clearing the row's reagent turns it back into an empty position slot.
                info.Reagent = null;
            }
        }
        #endregion
        #region EditScheduleMediumCommand

        private DelegateCommand<ScheduleReagentEditInfo> editScheduleMediumCommand;

        public DelegateCommand<ScheduleReagentEditInfo> EditScheduleMediumCommand
        {
            get
            {
                if (editScheduleMediumCommand == null)
                {
                    editScheduleMediumCommand = new DelegateCommand<ScheduleReagentEditInfo>(EditScheduleMedium, (r) => !ReadOnly);
                }
                return editScheduleMediumCommand;
            }
        }

        /// <summary>
        /// Works like EditScheduleReagent, but a changed medium affects every block's medium
        /// display, so all mixes and all containers are refreshed rather than only those that use
        /// it.
        /// </summary>
        public void EditScheduleMedium(ScheduleReagentEditInfo info)
        {
            EditorAction result = ReagentMediumEditorWindow.EditReagentMedium(info, true);

            if (result == EditorAction.Save)
            {
                foreach (LoadBlock block in schedule.Blocks)
                {
                    block.RaiseMixesUpdate();
                    block.RaiseMediumUpdate();
                    block.Mixes.ForEach(mix => mix.Mix.RaiseMixUpdate());
                }
                blockContainers.ForEach(container => container.UpdateBlockMedium());

                if (!schedule.Mediums.Contains(info.Reagent))
                {
                    schedule.Mediums.Add(info.Reagent);
                }
                schedule.Mediums.Sort((ra, rb) => ra.Index.CompareTo(rb.Index));
            }
            else if(result == EditorAction.Delete)
            {
                schedule.Mediums.Remove(info.Reagent);

                foreach (LoadBlock block in schedule.Blocks)
                {
                    // Blocks that used the deleted medium are left with no medium.
                    if(block.Medium == info.Reagent)
                    {
                        block.Medium = null;
                    }
                    block.Mixes.ForEach(mix => mix.Mix.RaiseMixUpdate());
                    block.RaiseMixesUpdate();
                }
                blockContainers.ForEach(container => container.UpdateBlockProperties());
                info.Reagent = null;
            }
        }
        #endregion

        #region EditBlockCommand

        private DelegateCommand<LoadBlockControl> editBlockCommand;

        public DelegateCommand<LoadBlockControl> EditBlockCommand
        {
            get
            {
                if (editBlockCommand == null)
                {
                    editBlockCommand = new DelegateCommand<LoadBlockControl>(EditBlockProperties, (b) =>  !ReadOnly);
                }
                return editBlockCommand;
            }
        }

        /// <summary>
        /// Only controls for a parent block open the editor; other controls return without doing
        /// anything.
        /// </summary>
        public void EditBlockProperties(LoadBlockControl blockControl)
        {
            if(!blockControl.IsParentBlock)
            {
                return;
            }

            LoadBlock block = blockControl.Block;

            // The old repeat count and start are kept so that only instances whose count or timing
            // changed are rebuilt afterwards.
            int oldRepeats = block.Repeats;
            TimeSpan oldStart = block.StartTime;

            EditorAction action = LoadBlockPropertyEditorWindow.EditBlock(blockControl, schedule, block);

            if(action == EditorAction.Delete)
            {
                this.DeleteBlock(blockControl.Block);
                // After a delete, every block is re-estimated, because the null argument selects
                // all blocks.
                this.UpdateVolumeAndDurations();
            }
            else if (action == EditorAction.Save)
            {
                blockControl.UpdateBlockProperties();
                if(blockControl.BlockInstance != null)
                {
                    blockControl.BlockInstance.RaiseBlockChanged();
                }
                if(blockControl.Block != null)
                {
                    blockControl.Block.RaiseMixesUpdate();
                }

                // The snapshot is taken before instances are added or removed below.
                List<LoadBlockInstance> instances = schedule.BlockInstances.Where(instance => instance.ParentBlock == block).ToList();

                if (block.Repeats != oldRepeats)
                {
                    if (oldRepeats > block.Repeats)
                    {
                        // Shrinking drops the highest repeats: going from 4 to 2 removes repeats 2
                        // and 3 together with their containers and map entries.
                        List<LoadBlockInstance> removeInstances = instances.FindAll(instance => instance.Repeat >= block.Repeats);
                        removeInstances.ForEach(
                            instance =>
                            {
                                schedule.BlockInstances.Remove(instance);
                                ScheduleCanvas.VirtualChildren.Remove(containerMap[instance]);
                                containerMap.Remove(instance);
                                return;
                            });
                    }
                    else if (oldRepeats < block.Repeats)
                    {
                        // Growing appends from the current count: going from 2 to 5 adds repeats
                        // 2, 3 and 4, each with its container already sized.
                        for (int r = instances.Count; r < block.Repeats; ++r)
                        {
                            LoadBlockInstance instance = new LoadBlockInstance() { Repeat = r, ParentBlock = block };
                            schedule.BlockInstances.Add(instance);
                            LoadBlockContainer container = new LoadBlockContainer(this, schedule, instance, readOnly);
                            blockContainers.Add(container);
                            container.UpdateBounds(this.secondsToPixelRatio);

                            ScheduleCanvas.AddVirtualChild(container);
                            containerMap.Add(instance, container);
                        }
                    }
                }

                if (block.Repeats != oldRepeats || block.StartTime != oldStart)
                {
                    foreach (LoadBlockInstance instance in instances)
                    {
                        // Instances removed above are still in the snapshot but no longer in the
                        // map, so the check skips them.
                        if (containerMap.ContainsKey(instance))
                        {
                            containerMap[instance].UpdateBounds(this.secondsToPixelRatio);
                        }
                    }
                    // The canvas rebuilds its visuals and scroll extent, and the overview panel is
                    // remeasured after positions change.
                    ScheduleCanvas.RebuildVisuals();
                    ScheduleCanvas.InvalidateScrollInfo();
                    if (panelHost == null)
                    {
                        panelHost = GetItemsPanel(TimeOverviewPanel) as TimeOverviewPanel;
                    }
                    panelHost.InvalidateMeasure();
                }
                // Runs after the structural changes, so the new instances' durations and volumes
                // are included in the totals.
                this.UpdateVolumeAndDurations(block);
            }
        }

        #endregion

        /// <summary>
        /// The token source is created on first use. The update runs on the calling thread, as it
        /// moves the block containers, which only their own (UI) thread may do.
        /// </summary>
        public void StartUpdate(LoadBlock block, LoadBlockInstance instance)
        {
            
            // The source is created on first use, so the token checked inside
            // UpdateVolumeAndDurations is valid from the first call.
            if(cancellationTokenSource == null)
            {
                cancellationTokenSource = new CancellationTokenSource();
                this.cancellationToken = this.cancellationTokenSource.Token;
            }

            // A running update is cancelled and waited for. A fresh source replaces the cancelled
            // one, because a cancelled token source cannot be reset.
            if (currentUpdateTask != null && currentUpdateTask.Status == TaskStatus.Running)
            {
                cancellationTokenSource.Cancel();
                
                currentUpdateTask.Wait();

                cancellationTokenSource = new CancellationTokenSource();
                this.cancellationToken = this.cancellationTokenSource.Token;
            }

            UpdateVolumeAndDurations(block);

            
        }

        /// <summary>
        /// These rows are rebuilt in place by LoadSchedule, so bound lists see the Clear and Add
        /// changes through the ObservableCollection.
        /// </summary>
        public ObservableCollection<ScheduleReagentEditInfo> ReagentInfos
        {
            get
            {
                return reagentInfos;
            }
        }

        public ObservableCollection<ScheduleReagentEditInfo> MediumInfos
        {
            get
            {
                return this.mediumInfos;
            }
        }

        
        ObservableCollection<ScheduleReagentEditInfo> reagentInfos = new ObservableCollection<ScheduleReagentEditInfo>();
        ObservableCollection<ScheduleReagentEditInfo> mediumInfos = new ObservableCollection<ScheduleReagentEditInfo>();

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Shows a placeholder when there is no schedule or the name is empty; setting it does
        /// nothing without a schedule.
        /// </summary>
        public string ScheduleName
        {
            get
            {
                if (schedule == null || string.IsNullOrEmpty(schedule.Name))
                {
                    return "[No name]";
                }
                return schedule.Name;
            }
            set
            {

                if (schedule != null)
                {
                    if (schedule.Name != value)
                    {
                        // The name is stored trimmed and a null value is kept as null. The check
                        // compares the untrimmed value, so entering " A" over "A" stores "A" again
                        // and raises the change.
                        schedule.Name = value == null ? value : value.Trim();
                        RaisePropertyChanged("ScheduleName");
                    }
                }
            }
        }

        #region EditScheduleNameCommand
        private DelegateCommand editScheduleNameCommand;
        public DelegateCommand EditScheduleNameCommand
        {
            get
            {
                if (editScheduleNameCommand == null)
                {
                    editScheduleNameCommand = new DelegateCommand(
                        () =>
                        {
                            // The edited text goes through the ScheduleName setter, so it is
                            // trimmed and raises the change notification.
                            ScheduleName = StringEditorWindow.Edit("Edit Schedule Name", schedule != null ? schedule.Name : "");
                        },
                        () => !ReadOnly);
                }
                return editScheduleNameCommand;
            }
        }
        #endregion

    }
}
