/*
 * A single key of an on-screen keyboard, holding the character it types unshifted and shifted and
 * the captions it shows for each. When IsShifted changes, both captions swap roles. For example, a
 * key with KeyString "1" and AltKeyString "!" shows DisplayString "1" and AltDisplayString "!",
 * and shows "!" and "1" once shifted.
 */
using Gen2Core;

namespace Gen2UI
{
    public class KeyInfo : ObservableObject
    {
        private bool isShifted;
        public bool IsShifted
        {
            get { return isShifted; }
            set
            {
                if (isShifted != value)
                {
                    isShifted = value;
                    // Only IsShifted raises change notifications, so bound captions refresh when
                    // the shift state flips but not when the other properties are set.
                    RaisePropertyChanged("DisplayString");
                    RaisePropertyChanged("AltDisplayString");
                }
            }
        }
        private string keyString;
        public string KeyString
        {
            get { return keyString; }
            set { keyString = value; }
        }


        private string displayString;
        public string DisplayString
        {
            get { return isShifted ? altDisplayString ?? AltKeyString : displayString ?? keyString; }
            set { displayString = value; }
        }


        private string altKeyString;
        public string AltKeyString
        {
            // Falls back to KeyString, so a key with no shifted character types the same text
            // either way.
            get { return altKeyString ?? keyString; }
            set { altKeyString = value; }
        }

        private string altDisplayString;
        public string AltDisplayString
        {
            get { return isShifted ? displayString ?? keyString : altDisplayString ?? altKeyString; }
            set { altDisplayString = value; }
        }

        public bool HasAltKey
        {
            get { return altKeyString != null; }
        }

        public bool IsNotLetter
        {
            // True for a null or empty KeyString or a non-letter first character. For example, "1"
            // gives true and "q" gives false.
            get { return keyString == null || keyString.Length <= 0 || !char.IsLetter(keyString[0]); }
        }
    }
}
