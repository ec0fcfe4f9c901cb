/*
 * Holds three editor ribbon commands, for increasing the font, decreasing the font and toggling
 * space visibility, as static properties. Each property builds its command on the first read and
 * keeps it in a private static field, so every later read returns the same instance.
 */
using System.Windows;
using Unity;

namespace Gen2Controller {
    public class EditorCommands {
        #region Ribbon Editor Commands

        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand increaseFont;
        /// <summary>
        /// Gets the IncreaseFont Command.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand IncreaseFont {
            get {
                // The null check makes creation lazy. The first get builds the command, names it
                // after the property and gives it the Ribbon type as owner, and later gets return
                // the stored object.
                if (increaseFont == null)
                    increaseFont = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("IncreaseFont", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));
                return increaseFont;
            }
        }

        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand decreaseFont;
        /// <summary>
        /// Gets the DecreaseFont Command.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand DecreaseFont {
            get {
                // Follows the same pattern as IncreaseFont; only the command name differs.
                if (decreaseFont == null)
                    decreaseFont = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("DecreaseFont", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));
                return decreaseFont;
            }
        }

        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand toggleSpaceVisibility;
        /// <summary>
        /// Gets the ToggleSpaceVisibility Command.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ToggleSpaceVisibility {
            get {
                if (toggleSpaceVisibility == null)
                    toggleSpaceVisibility = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ToggleSpaceVisibility", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));
                return toggleSpaceVisibility;
            }
        }
        #endregion

    }

}
