/*
 * Runs a modal dialog that edits a working copy of a load block's settings and reports how it was
 * left. EditBlock copies the block's values into the window's fields, binds the window to itself
 * and waits in ShowDialog. Each button handler opens a small editor, stores its result in a field
 * and raises PropertyChanged so the bound text refreshes. SaveButton_Click writes the fields back
 * to the block, while Delete only reports the choice and leaves any removal to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Gen2Core;
using Gen2StemCell;

namespace Gen2UI
{
    /// <summary>
    /// Edits a load block's name, start, repeats, frequency, mode and medium, and opens the mix
    /// editor for its mixes. The block changes only on Save; Delete is offered for a block that is
    /// already on the schedule (one with a control).
    /// </summary>
    public partial class LoadBlockPropertyEditorWindow : Window, INotifyPropertyChanged
    {
        Schedule schedule;
        LoadBlock block;
        EditorAction editorAction;
        string blockName;
        TimeSpan startTime;
        int repeats;
        TimeSpan frequency;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public LoadBlockPropertyEditorWindow()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }

        public static EditorAction EditBlock(LoadBlockControl blockControl, Schedule schedule, LoadBlock block)
        {
            LoadBlockPropertyEditorWindow window = new LoadBlockPropertyEditorWindow();
            window.schedule = schedule;
            window.block = block;
            window.CanDelete = blockControl != null;
            window.blockName = block.Name;
            window.startTime = block.StartTime;
            window.repeats = block.Repeats;
            window.frequency = block.Frequency;
            window.Mode = block.Mode;
            window.Medium = block.Medium;
            // Cancel is the default result, so closing the window by any route other than Save or
            // Delete returns Cancel.
            window.editorAction = EditorAction.Cancel;
            // The window is its own data context, so its XAML binds to the properties below.
            window.DataContext = window;
            window.ShowDialog();
            return window.editorAction;
        }

        public bool CanDelete { get; private set; }

        public string BlockName { get { return blockName; } }

        public TimeSpan StartTime { get { return startTime; } }

        public int Repeats { get { return repeats; } }

        public TimeSpan Frequency { get { return frequency; } }

        /// <summary>
        /// Mode and Medium are set directly by bindings and raise no change notice; like the other
        /// fields, they reach the block only on Save.
        /// </summary>
        public LoadBlockModes Mode { get; set; }

        public Reagent Medium { get; set; }

        public Array Modes
        {
            get { return Enum.GetValues(typeof(LoadBlockModes)); }
        }

        public List<Reagent> Mediums
        {
            get { return schedule.Mediums; }
        }

        /// <summary>
        /// Returns the block's own list, not a copy, so the mix editor is handed the block's mix
        /// objects.
        /// </summary>
        public List<LoadBlockReagentMix> Mixes
        {
            get { return block.Mixes; }
        }

        private DelegateCommand<LoadBlockReagentMix> editMixCommand;
        public DelegateCommand<LoadBlockReagentMix> EditMixCommand
        {
            get
            {
                // Built once on first use; each edit passes the window's current Medium, which may
                // not be saved yet, along with the mix's IsMultiple flag.
                if (editMixCommand == null)
                    editMixCommand = new DelegateCommand<LoadBlockReagentMix>(mix => ReagentMixEditorWindow.EditReagentMix(schedule, mix.Mix, Medium, block, false, mix.IsMultiple));
                return editMixCommand;
            }
        }

        private void NameButton_Click(object sender, RoutedEventArgs e)
        {
            blockName = StringEditorWindow.Edit("Edit Block Name", blockName);
            RaisePropertyChanged("BlockName");
        }

        private void StartTimeButton_Click(object sender, RoutedEventArgs e)
        {
            startTime = TimeSpanEditorWindow.Edit("Edit Start Time", startTime);
            RaisePropertyChanged("StartTime");
        }

        private void RepeatsButton_Click(object sender, RoutedEventArgs e)
        {
            // The keypad's value is truncated to an integer and held at 1 or more: 2.7 becomes 2,
            // and 0 or -3 becomes 1.
            repeats = Math.Max(1, (int)new NumericEditWindow().EditValue("Edit Repeats", repeats));
            RaisePropertyChanged("Repeats");
        }

        private void FrequencyButton_Click(object sender, RoutedEventArgs e)
        {
            frequency = TimeSpanEditorWindow.Edit("Edit Frequency", frequency);
            RaisePropertyChanged("Frequency");
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            block.Name = blockName;
            block.StartTime = startTime;
            block.Repeats = repeats;
            block.Frequency = frequency;
            block.Mode = Mode;
            block.Medium = Medium;
            editorAction = EditorAction.Save;
            Close();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Deletion needs a second confirmation; answering Cancel there leaves this dialog
            // open.
            if (MessageWindow.ShowMessage("Are you sure you want to delete this load block?", true))
            {
                editorAction = EditorAction.Delete;
                Close();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            editorAction = EditorAction.Cancel;
            Close();
        }
    }
}
