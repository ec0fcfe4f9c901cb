/*
 * Edits a reagent mix on a working copy inside one shared modal window, so the original mix
 * changes only if the user saves. EditReagentMix resets the result to Cancel, and
 * EditReagentMixInternal copies the mix, builds one ReagentEditInfo row per schedule reagent and
 * recomputes totals before ShowDialog blocks. The mix stores each reagent as a fraction, while
 * rows show it as a percentage; each percentage command updates both the row and the copy, then
 * calls UpdateMix. UpdateMix gives the medium whatever percentage is left and sets an error text
 * above 100%, which disables Save. Saving writes the copy's name, volume and entries back into the
 * original mix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Gen2StemCell;
using Gen2Core;
using System.Collections.ObjectModel;

namespace Gen2UI
{
    public partial class ReagentMixEditorWindow : Window, INotifyPropertyChanged
    {
        #region Data

        Schedule schedule;
        /// <summary>
        /// The caller's mix; only SaveReagentMix writes to it.
        /// </summary>
        ReagentMix mix;
        Reagent medium;
        LoadBlock block;
        /// <summary>
        /// Working copy that all edits change; it is discarded on cancel or delete and rebuilt on
        /// the next edit.
        /// </summary>
        ReagentMix copy;
        ReagentEditInfo mediumInfo;
        /// <summary>
        /// Chamber volume multiplier mirrored into copy.Volume; EditVolume clamps entered values to
        /// 1..100.
        /// </summary>
        double volume;
        bool canDelete;
        bool isGroup;
        string deleteDescription;
        bool showVolume;
        /// <summary>
        /// Percentage left for the medium after all reagent rows, never below 0.
        /// </summary>
        double mediumVolume;
        /// <summary>
        /// One row per schedule reagent, with Volume held as a percentage, so 0.25 in the mix shows
        /// as 25.
        /// </summary>
        ObservableCollection<ReagentEditInfo> reagentEditInfos = new ObservableCollection<ReagentEditInfo>();
        /// <summary>
        /// Null while the mix is valid; any text disables SaveEditCommand.
        /// </summary>
        string mixErrorDescription;
        EditorAction editorAction;

        #endregion // Data

        #region TypeMembers

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion // TypeMembers

        #region Constructors

        public ReagentMixEditorWindow()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            // Inialize the XAML
            InitializeComponent();
        }

        #endregion // Constructors

        #region Public Properties

        /// <summary>
        /// Exposes the working copy, not the caller's mix, so bindings show unsaved edits.
        /// </summary>
        public ReagentMix Mix
        {
            get
            {
                return copy;
            }
        }

        public ReagentEditInfo MediumInfo
        {
            get
            {
                return mediumInfo;
            }
        }

        public Reagent Medium
        {
            get
            {
                return medium;
            }
        }

        public bool HasMedium
        {
            get
            {
                return (medium != null);
            }
        }

        public ObservableCollection<ReagentEditInfo> ReagentEditInfos
        {
            get
            {
                return reagentEditInfos;
            }
        }

        public double Volume
        {
            get
            {
                return volume;
            }
            set
            {
                if (volume != value)
                {
                    volume = value;
                    RaisePropertyChanged("Volume");
                }
            }
        }

        public bool CanDelete
        {
            get
            {
                return canDelete;
            }
            set
            {
                if (canDelete != value)
                {
                    canDelete = value;
                    RaisePropertyChanged("CanDelete");
                }
            }
        }

        public string DeleteDescription
        {
            get
            {
                return deleteDescription;
            }
            set
            {
                if (deleteDescription != value)
                {
                    deleteDescription = value;
                    RaisePropertyChanged("DeleteDescription");
                }
            }
        }

        public bool ShowVolume
        {
            get
            {
                return showVolume;
            }
            set
            {
                if (showVolume != value)
                {
                    showVolume = value;
                    RaisePropertyChanged("ShowVolume");
                }
            }
        }

        public double MediumVolume
        {
            get
            {
                return mediumVolume;
            }
            set
            {
                if (mediumVolume != value)
                {
                    mediumVolume = value;
                    RaisePropertyChanged("MediumVolume");
                }
            }
        }

        public string MixErrorDescription
        {
            get
            {
                return mixErrorDescription;
            }
            set
            {
                if (mixErrorDescription != value)
                {
                    mixErrorDescription = value;
                    RaisePropertyChanged("MixErrorDescription");
                    // Save's CanExecute reads this property, so the button state is refreshed
                    // whenever it changes.
                    SaveEditCommand.RaiseCanExecuteChanged();
                }
            }
        }

        #endregion // Public Properties

        #region Public Static Methods

        static ReagentMixEditorWindow editorWindow;

        public static EditorAction EditReagentMix(Schedule schedule, ReagentMix mix, Reagent medium, LoadBlock block, bool canDelete, bool isGroup)
        {
            if (editorWindow == null)
                editorWindow = new ReagentMixEditorWindow();
            // Reset so a result from an earlier edit in the reused window is not returned.
            editorWindow.editorAction = EditorAction.Cancel;
            editorWindow.EditReagentMixInternal(schedule, mix, medium, block, canDelete, isGroup);
            editorWindow.ShowDialog();
            return editorWindow.editorAction;
        }

        #endregion // Public Static Methods

        #region Public Methods

        public void EditReagentMixInternal(Schedule schedule, ReagentMix mix, Reagent medium, LoadBlock block, bool canDelete, bool isGroup)
        {
            // Setup Local Members
            this.schedule = schedule;
            this.mix = mix;
            this.medium = medium;
            this.block = block;
            this.isGroup = isGroup;
            // Entries are copied one by one so edits to copy.Mix leave the caller's dictionary
            // untouched.
            copy = new ReagentMix() { Name = mix.Name, Volume = mix.Volume };
            foreach (KeyValuePair<Reagent, double> kvp in mix.Mix)
                copy.Mix.Add(kvp.Key, kvp.Value);

            // The window is reused, so rows from the previous edit are cleared first.
            reagentEditInfos.Clear();
            ReagentEditInfo editInfo;
            foreach (Reagent reagent in schedule.Reagents)
            {
                // The brush color is unpacked from the reagent's 0xRRGGBB value.
                editInfo = new ReagentEditInfo()
                {
                    Reagent = reagent,
                    ReagentBrush = new SolidColorBrush(Color.FromRgb((byte)((reagent.Color >> 16) & 0xFF), (byte)((reagent.Color >> 8) & 0xFF), (byte)(reagent.Color & 0xFF)))
                };
                // Reagents absent from the mix still get a row at 0% so they can be added.
                editInfo.IsReagentAdded = copy.Mix.ContainsKey(reagent);
                // Fractions become percentages: 0.4 shows as 40.
                if (editInfo.IsReagentAdded)
                    editInfo.Volume = copy.Mix[reagent] * 100.0;
                else
                    editInfo.Volume = 0.0;
                reagentEditInfos.Add(editInfo);
            }
            Volume = copy.Volume;

            if (medium != null)
            {
                mediumInfo = new ReagentEditInfo()
                {
                    Reagent = medium,
                    ReagentBrush = new SolidColorBrush(Color.FromRgb((byte)((medium.Color >> 16) & 0xFF), (byte)((medium.Color >> 8) & 0xFF), (byte)(medium.Color & 0xFF)))
                };
            }
            else
                mediumInfo = null;

            // The volume field is shown only for batched load blocks.
            showVolume = (block.Mode == LoadBlockModes.Batched);
            this.canDelete = canDelete;
            deleteDescription = (isGroup) ? "Delete Group" : "Delete";
            this.DataContext = this;
            // Cleared through the setter so Save's enabled state refreshes; UpdateMix then sets
            // the real error.
            MixErrorDescription = null;
            // The fields above were set directly, so a null name refreshes every binding.
            RaisePropertyChanged(null);
            // Needs the rows built above to compute the medium share and the error.
            UpdateMix();
        }

        public void SaveReagentMix()
        {
            // Clear the Mix
            mix.Volume = copy.Volume;
            mix.Name = copy.Name;
            // Cleared and refilled from the copy, so reagents removed while editing are dropped
            // and the caller keeps the same mix object.
            mix.Mix.Clear();
            foreach (KeyValuePair<Reagent, double> kvp in copy.Mix)
                mix.Mix.Add(kvp.Key, kvp.Value);

            // Raised after all entries are written so listeners see the finished mix.
            mix.RaiseMixUpdate();

            editorAction = EditorAction.Save;
            Hide();
        }

        public void CancelEdit()
        {
            editorAction = EditorAction.Cancel;
            Hide();
        }

        public void DeleteMix()
        {
            // Only a confirmed prompt records Delete and hides the window; otherwise the editor
            // stays open.
            if (MessageWindow.ShowMessage((isGroup) ? "Are you sure you want to delete this reagent mix group?" : "Are you sure you want to delete this reagent mix?", true))
            {
                editorAction = EditorAction.Delete;
                Hide();
            }
        }

        #endregion // Public Methods

        #region Commands

        #region EditReagentInfoPercent

        private DelegateCommand<ReagentEditInfo> editReagentInfoPercentCommand;
        public DelegateCommand<ReagentEditInfo> EditReagentInfoPercentCommand
        {
            get
            {
                if (editReagentInfoPercentCommand == null)
                    editReagentInfoPercentCommand = new DelegateCommand<ReagentEditInfo>(EditReagentInfoPercent);
                return editReagentInfoPercentCommand;
            }
        }

        #endregion EditReagentInfoPercent

        #region ResetReagentInfoPercent

        private DelegateCommand<ReagentEditInfo> resetReagentInfoPercentCommand;
        public DelegateCommand<ReagentEditInfo> ResetReagentInfoPercentCommand
        {
            get
            {
                if (resetReagentInfoPercentCommand == null)
                    resetReagentInfoPercentCommand = new DelegateCommand<ReagentEditInfo>(ResetReagentInfoPercent);
                return resetReagentInfoPercentCommand;
            }
        }

        #endregion ResetReagentInfoPercent

        #region FillReagentInfoPercent

        private DelegateCommand<ReagentEditInfo> fillReagentInfoPercentCommand;
        public DelegateCommand<ReagentEditInfo> FillReagentInfoPercentCommand
        {
            get
            {
                if (fillReagentInfoPercentCommand == null)
                    fillReagentInfoPercentCommand = new DelegateCommand<ReagentEditInfo>(FillReagentInfoPercent);
                return fillReagentInfoPercentCommand;
            }
        }

        #endregion FillReagentInfoPercent

        #region EditVolume

        private DelegateCommand editVolumeCommand;
        public DelegateCommand EditVolumeCommand
        {
            get
            {
                if (editVolumeCommand == null)
                    editVolumeCommand = new DelegateCommand(EditVolume);
                return editVolumeCommand;
            }
        }

        #endregion EditVolume
        #region CancelEdit

        private DelegateCommand cancelEditCommand;
        public DelegateCommand CancelEditCommand
        {
            get
            {
                if (cancelEditCommand == null)
                    cancelEditCommand = new DelegateCommand(CancelEdit);
                return cancelEditCommand;
            }
        }

        #endregion CancelEdit

        #region SaveEdit

        private DelegateCommand saveEditCommand;
        public DelegateCommand SaveEditCommand
        {
            get
            {
                if (saveEditCommand == null)
                    saveEditCommand = new DelegateCommand(SaveReagentMix, () => {return MixErrorDescription == null; });
                return saveEditCommand;
            }
        }

        #endregion SaveEdit

        #region DeleteCommand

        private DelegateCommand deleteCommand;
        public DelegateCommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                    deleteCommand = new DelegateCommand(DeleteMix);
                return deleteCommand;
            }
        }

        #endregion DeleteCommand

        #region Command Actions

        /// <summary>
        /// Numeric dialog created on first use and shared by the percentage and volume edits.
        /// </summary>
        NumericEditWindow editWindow;

        public void EditReagentInfoPercent(ReagentEditInfo reagentInfo)
        {
            if (editWindow == null)
                editWindow = new NumericEditWindow();
            // The row keeps the entered percentage, and the mix gets it divided by 100, so 30
            // becomes 0.3. An entry of 0 stays in the mix at 0.0, unlike reset, which removes it.
            reagentInfo.Volume = editWindow.EditValue("Edit Reagent Mix Percentage", reagentInfo.Volume);

            if (copy.Mix.ContainsKey(reagentInfo.Reagent))
                copy.Mix[reagentInfo.Reagent] = reagentInfo.Volume / 100.0;
            else
                copy.Mix.Add(reagentInfo.Reagent, reagentInfo.Volume / 100.0);
            UpdateMix();
        }

        public void ResetReagentInfoPercent(ReagentEditInfo reagentInfo)
        {
            // Reset removes the reagent from the mix entirely rather than storing 0.
            reagentInfo.Volume = 0.0;
            if (copy.Mix.ContainsKey(reagentInfo.Reagent))
                copy.Mix.Remove(reagentInfo.Reagent);
            UpdateMix();
        }

        public void FillReagentInfoPercent(ReagentEditInfo reagentInfo)
        {
            // Fill sets this reagent to 100% (fraction 1.0) without changing other rows, so if any
            // other row is above 0 the total exceeds 100% and Save is disabled.
            reagentInfo.Volume = 100.0;
            if (copy.Mix.ContainsKey(reagentInfo.Reagent))
                copy.Mix[reagentInfo.Reagent] = 1.0;
            else
                copy.Mix.Add(reagentInfo.Reagent, 1.0);
            UpdateMix();
        }

        public void EditVolume()
        {
            if (editWindow == null)
                editWindow = new NumericEditWindow();
            // Clamps to 1..100: entering 0.5 gives 1 and entering 250 gives 100.
            Volume = Math.Min(100, Math.Max(1.0,editWindow.EditValue("Edit Chamber Volumne Multiplier", Volume)));
            // Volume is not part of the percentage total, so UpdateMix is not called here.
            copy.Volume = Volume;
        }

        void UpdateMix()
        {
            double mediumPercent = 0.0;
            // Sums the row percentages, not copy.Mix, so the commands must keep the rows and the
            // mix in step.
            foreach (ReagentEditInfo info in reagentEditInfos)
                mediumPercent += info.Volume;

            // The medium takes the remainder: rows of 30 and 45 leave 25, and rows totaling over
            // 100 leave 0 rather than a negative share.
            MediumVolume = Math.Max(0.0, 100.0 - mediumPercent);

            // Signals that the copy changed, since the commands edit its dictionary directly.
            copy.RaiseMixUpdate();

            // Exactly 100% is allowed; 100.5% sets the error and disables Save.
            if (mediumPercent > 100.0)
                MixErrorDescription = "Reagent Total Percentage must be less or equal to 100%";
            else
                MixErrorDescription = null;
        }
        #endregion // Command Actions

        #endregion // Commands
    }
}
