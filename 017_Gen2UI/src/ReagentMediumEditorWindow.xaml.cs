/*
 * Edits the name and color of a single medium or reagent through one shared modal window, reached
 * by the static EditReagentMedium. That call resets the result to Cancel, loads the edit info into
 * fields, and blocks in ShowDialog until Save, CancelEdit or Delete records an EditorAction and
 * hides the window. Colors travel as packed 0xRRGGBB unsigned integers on the edit info and as WPF
 * Color values here; they are unpacked on load and repacked on save. The properties back XAML
 * bindings, and the color picker draws from a list built once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Gen2StemCell;
using Gen2Core;
using System.Windows.Media.Animation;

namespace Gen2UI
{
    public partial class ReagentMediumEditorWindow : Window, INotifyPropertyChanged
    {
        #region Data

        bool canDelete;
        bool isMedium;
        string reagentName;
        Color reagentColor;
        /// <summary>
        /// Picker choices in order: the 4 medium colors, the 12 reagent colors, then a generated
        /// grid; ReagentColorIndex is a position in this list.
        /// </summary>
        List<Color> reagentColors = new List<Color>();
        Color[] niceMediumColors;
        Color[] niceReagentColors;
        /// <summary>
        /// Outcome returned by EditReagentMedium; it starts as Cancel for each edit, and only Save,
        /// CancelEdit or Delete change it.
        /// </summary>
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

        public ReagentMediumEditorWindow()
        {
            // Merged before InitializeComponent so resources referenced by the XAML can be found
            // while it loads.
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);

            // Inialize the XAML
            InitializeComponent();

            // Setup Colors to use for pickers

            niceMediumColors = new Color[4];
            niceMediumColors[0] = Color.FromRgb(255, 178, 0);
            niceMediumColors[1] = Color.FromRgb(201, 223, 255);
            niceMediumColors[2] = Color.FromRgb(115, 156, 214);
            niceMediumColors[3] = Color.FromRgb(255, 127, 127);

            // Default reagent colors; an unsaved reagent at index i gets entry i % 12, so index 13
            // maps to entry 1.
            niceReagentColors = new Color[12];
            niceReagentColors[0] = Color.FromRgb(131, 181, 39);
            niceReagentColors[1] = Color.FromRgb(39, 181, 169);
            niceReagentColors[2] = Color.FromRgb(39, 39, 181);
            niceReagentColors[3] = Color.FromRgb(169, 39, 181);
            niceReagentColors[4] = Color.FromRgb(181, 39, 39);
            niceReagentColors[5] = Color.FromRgb(181, 131, 39);
            niceReagentColors[6] = Color.FromRgb(141, 181, 39);
            niceReagentColors[7] = Color.FromRgb(148, 181, 160);
            niceReagentColors[8] = Color.FromRgb(151, 148, 181);
            niceReagentColors[9] = Color.FromRgb(181, 148, 148);
            niceReagentColors[10] = Color.FromRgb(157, 181, 148);
            niceReagentColors[11] = Color.FromRgb(119, 133, 145);

            // Setup Colors

            for (int i = 0; i < niceMediumColors.Length; i++)
                reagentColors.Add(niceMediumColors[i]);
            for (int i = 0; i < niceReagentColors.Length; i++)
                reagentColors.Add(niceReagentColors[i]);

            // Each channel steps 15, 55, 95, 135, 175, 215 and stops at 255, giving 6 x 6 x 6 =
            // 216 extra colors and a list of 232 in all; the last step lands on exactly 255, so
            // the byte never wraps.
            for (byte r = 15; r < 255; r += 40)
            {
                for (byte g = 15; g < 255; g += 40)
                {
                    for (byte b = 15; b < 255; b += 40)
                        reagentColors.Add(Color.FromRgb(r, b, g));
                }
            }
        }

        #endregion // Constructors

        #region Public Properties

        public bool CanDelete
        {
            get
            {
                return canDelete;
            }
        }

        public bool IsMedium
        {
            get
            {
                return isMedium;
            }
            set
            {
                isMedium = value;
            }
        }

        public string ReagentName
        {
            get
            {
                // Shows a placeholder for a null or empty name; EditName and Save read the raw
                // field, so the placeholder is never stored.
                return (!String.IsNullOrEmpty(reagentName)) ? reagentName : "[No name]";
            }
            set
            {
                if (reagentName != value)
                {
                    reagentName = value;
                    RaisePropertyChanged("ReagentName");
                }
            }
        }

        public Color ReagentColor
        {
            get
            {
                return reagentColor;
            }
            set
            {
                if (reagentColor != value)
                {
                    reagentColor = value;
                    RaisePropertyChanged("ReagentColor");
                    // ReagentColorIndex is derived from the color, so bindings to it must refresh
                    // as well.
                    RaisePropertyChanged("ReagentColorIndex");
                }
            }
        }

        public int ReagentColorIndex
        {
            get
            {
                // Returns -1 when the color is not in the list, for example Transparent or a
                // stored color outside the palette.
                return reagentColors.IndexOf(reagentColor);
            }
            set
            {
                // A negative index, such as -1 from a picker with no selection, clears the color
                // to Transparent.
                if (value < 0)
                    ReagentColor = Colors.Transparent;
                else
                    ReagentColor = reagentColors[value];

                // Raised here too because the ReagentColor setter raises nothing when the color is
                // unchanged.
                RaisePropertyChanged("ReagentColorIndex");
            }
        }

        public List<Color> ReagentColors
        {
            get
            {
                return reagentColors;
            }
        }

        #endregion // Public Properties

        #region Public Static Methods

        /// <summary>
        /// One window reused for every edit; the actions hide it rather than close it, so
        /// ShowDialog can run again.
        /// </summary>
        static ReagentMediumEditorWindow editor;

        public static EditorAction EditReagentMedium(ScheduleReagentEditInfo info, bool isMedium)
        {
            if (editor == null)
                editor = new ReagentMediumEditorWindow();
            // Reset first so a Save or Delete from an earlier edit is not returned for this one.
            editor.editorAction = EditorAction.Cancel;
            editor.EditReagentMediumInternal(info, isMedium);
            // Blocks until one of the actions calls Hide.
            editor.ShowDialog();
            return editor.editorAction;
        }

        #endregion // Public Static Methods

        #region Public Methods

        public void EditReagentMediumInternal(ScheduleReagentEditInfo info, bool isMedium)
        {
            // Setup Local Members
            this.info = info;

            this.isMedium = isMedium;

            // Delete is offered only for an existing reagent; an empty slot has nothing to delete.
            canDelete = (info.Reagent != null);
            // Without a reagent, the default name is 1-based: Index 0 as a medium gives "Medium
            // 1".
            reagentName = (info.Reagent != null) ? info.Reagent.Name : (isMedium) ? String.Format("Medium {0}",info.Index + 1) : String.Format("Reagent {0}", info.Index + 1);
            uint rgb = info.ReagentColor;
            // Unpacks 0xRRGGBB: for 0xFF8000, R = 255, G = 128, B = 0; any top byte is ignored.
            reagentColor = Color.FromRgb((byte)((rgb >> 16) & 0xFF), (byte)((rgb >> 8) & 0xFF), (byte)(rgb & 0xFF));
            if (info.Reagent == null)
            {
                // An empty slot ignores the stored color and takes the palette color for its
                // index, e.g. medium index 5 gets niceMediumColors[5 % 4], entry 1.
                reagentColor = (isMedium) ? niceMediumColors[info.Index % niceMediumColors.Length] : niceReagentColors[info.Index % niceReagentColors.Length];
            }

            this.DataContext = this;
            // The fields were set directly, bypassing the setters, so a null name tells bindings
            // that every property changed.
            RaisePropertyChanged(null);
        }

        #endregion // Public Methods

        #region Commands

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
                    saveEditCommand = new DelegateCommand(Save);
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
                    deleteCommand = new DelegateCommand(Delete);
                return deleteCommand;
            }
        }

        #endregion DeleteCommand

        #region EditNameCommand

        private DelegateCommand editNameCommand;
        public DelegateCommand EditNameCommand
        {
            get
            {
                if (editNameCommand == null)
                    editNameCommand = new DelegateCommand(EditName);
                return editNameCommand;
            }
        }

        #endregion EditNameCommand

        #region Command Actions

        public void EditName()
        {
            // Passes the raw field rather than the placeholder text.
            ReagentName = StringEditorWindow.Edit((isMedium) ? "Edit Medium Name" : "Edit Reagent Name", reagentName);
        }

        ScheduleReagentEditInfo info;

        public void Save()
        {
            if (info.Reagent == null)
            {
                // The first save of an empty slot creates the reagent and gives it the slot's
                // Index.
                info.Reagent = new Reagent();
                info.Reagent.Index = info.Index;
            }
            info.Reagent.Name = reagentName;
            // Repacks as 0xRRGGBB, the inverse of the unpacking on load; alpha is dropped.
            info.Reagent.Color = ((uint)reagentColor.R << 16) | ((uint)reagentColor.G << 8) | (uint)reagentColor.B;

            // Notifies listeners on the edit info only after the reagent's name and color are
            // written.
            info.RaiseReagentUpdate();

            editorAction = EditorAction.Save;
            Hide();
        }

        public void CancelEdit()
        {
            editorAction = EditorAction.Cancel;
            Hide();
        }

        public void Delete()
        {
            // Only a confirmed prompt records Delete and hides the window; otherwise the editor
            // stays open. This method only records the choice.
            if (MessageWindow.ShowMessage((isMedium) ? "Are you sure you want to delete this medium?" : "Are you sure you want to delete this reagent?", true))
            {
                editorAction = EditorAction.Delete;
                Hide();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Restores the default palette color for this slot, the same one
            // EditReagentMediumInternal picks for an empty slot.
            if (isMedium)
                ReagentColor = niceMediumColors[info.Index % niceMediumColors.Length];
            else
                ReagentColor = niceReagentColors[info.Index % niceReagentColors.Length];
        }
        #endregion // Command Actions

        #endregion // Commands
    }
}
