// Stand-in for DevExpress.XtraEditors.Controls: editor buttons, list box items, the editor
// event arguments and enums that Script Builder uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph = 0, Ellipsis = 1, Combo = 2, Close = 3, Delete = 4, OK = 5, Plus = 6, Minus = 7 }

    public enum TextEditStyles { Standard = 0, HideTextEditor = 1, DisableTextEditor = 2 }

    public enum BorderStyles { Default = 0, NoBorder = 1, Simple = 2, Flat = 3, HotFlat = 4, UltraFlat = 5, Style3D = 6, Office2003 = 7 }

    public enum ProgressViewStyle { Broken = 0, Solid = 1 }

    /// <summary>A button at the right of a ButtonEdit.</summary>
    public class EditorButton
    {
        private bool enabled = true;
        internal Action Changed;

        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }

        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; } = string.Empty;
        public object Tag { get; set; }
        public bool Enabled { get => enabled; set { enabled = value; Changed?.Invoke(); } }

        internal string DisplayText
        {
            get
            {
                if (!string.IsNullOrEmpty(Caption)) return Caption;
                switch (Kind)
                {
                    case ButtonPredefines.Combo: return "\u25BE";
                    case ButtonPredefines.Close: case ButtonPredefines.Delete: return "\u00D7";
                    case ButtonPredefines.OK: return "OK";
                    case ButtonPredefines.Plus: return "+";
                    case ButtonPredefines.Minus: return "-";
                    default: return "...";
                }
            }
        }
    }

    public class EditorButtonCollection : List<EditorButton>
    {
        internal Action Changed;

        public new void Add(EditorButton button) { base.Add(button); Hook(button); }

        public new void AddRange(IEnumerable<EditorButton> buttons)
        {
            foreach (EditorButton b in buttons) { base.Add(b); b.Changed = Changed; }
            Changed?.Invoke();
        }

        private void Hook(EditorButton b) { b.Changed = Changed; Changed?.Invoke(); }
    }

    /// <summary>An item of an ImageListBoxControl: a value shown with an image of the control's ImageList.</summary>
    public class ImageListBoxItem
    {
        public ImageListBoxItem() { }
        public ImageListBoxItem(object value) : this(value, -1) { }
        public ImageListBoxItem(object value, int imageIndex) { Value = value; ImageIndex = imageIndex; }

        public object Value { get; set; }
        public int ImageIndex { get; set; } = -1;
        public string Description { get; set; }

        public override string ToString() => Description ?? Value?.ToString() ?? string.Empty;
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; set; }
    }

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);
}
