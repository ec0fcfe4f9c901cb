// Stand-in for DevExpress.XtraEditors.Repository: the Properties objects of the editors.
// Each tells its editor when a setting changes so the plain control inside can follow it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : ISupportInitialize
    {
        internal Action Changed;

        public RepositoryItem()
        {
            Appearance = new AppearanceObject(OnChanged);
        }

        protected void OnChanged() { Changed?.Invoke(); }

        public AppearanceObject Appearance { get; }
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        private BorderStyles borderStyle;
        public BorderStyles BorderStyle { get => borderStyle; set { borderStyle = value; OnChanged(); } }

        private bool readOnly;
        public bool ReadOnly { get => readOnly; set { readOnly = value; OnChanged(); } }

        public void BeginInit() { }
        public void EndInit() { OnChanged(); }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int maxLength;
        public int MaxLength { get => maxLength; set { maxLength = value; OnChanged(); } }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit { }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit()
        {
            Buttons = new EditorButtonCollection { Changed = OnChanged };
        }

        public EditorButtonCollection Buttons { get; }

        private TextEditStyles textEditStyle;
        public TextEditStyles TextEditStyle { get => textEditStyle; set { textEditStyle = value; OnChanged(); } }
    }

    /// <summary>The items of a ComboBoxEdit's list.</summary>
    public class ComboBoxItemCollection : List<object>
    {
        internal Action Changed;

        public new void Add(object item) { base.Add(item); Changed?.Invoke(); }
        public new void AddRange(IEnumerable<object> items) { base.AddRange(items); Changed?.Invoke(); }
        public new void Clear() { base.Clear(); Changed?.Invoke(); }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public RepositoryItemComboBox() { Items = new ComboBoxItemCollection { Changed = OnChanged }; }
        public ComboBoxItemCollection Items { get; }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        private decimal minValue, maxValue, increment = 1m;
        private bool isFloatValue = true;

        /// <summary>
        /// MinValue and MaxValue both 0 mean no limits. Callers pass decimals and the untyped
        /// bounds of protocol parameters, so any number is taken and kept as a decimal.
        /// </summary>
        public object MinValue { get => minValue; set { minValue = ToDecimal(value); OnChanged(); } }
        public object MaxValue { get => maxValue; set { maxValue = ToDecimal(value); OnChanged(); } }

        internal decimal Min => minValue;
        internal decimal Max => maxValue;

        private static decimal ToDecimal(object value) => value == null || value is DBNull ? 0m : Convert.ToDecimal(value);
        public decimal Increment { get => increment; set { increment = value; OnChanged(); } }
        public bool IsFloatValue { get => isFloatValue; set { isFloatValue = value; OnChanged(); } }
    }

    public class RepositoryItemColorEdit : RepositoryItemButtonEdit
    {
        public bool ShowSystemColors { get; set; } = true;
        public bool ShowWebColors { get; set; } = true;
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string caption = "Check";
        public string Caption { get => caption; set { caption = value; OnChanged(); } }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        private int minimum, maximum = 100, step = 10;
        private Color startColor = Color.Empty, endColor = Color.Empty;

        public int Minimum { get => minimum; set { minimum = value; OnChanged(); } }
        public int Maximum { get => maximum; set { maximum = value; OnChanged(); } }
        public int Step { get => step; set { step = value; OnChanged(); } }
        public Color StartColor { get => startColor; set { startColor = value; OnChanged(); } }
        public Color EndColor { get => endColor; set { endColor = value; OnChanged(); } }
        public ProgressViewStyle ProgressViewStyle { get; set; }
    }
}
