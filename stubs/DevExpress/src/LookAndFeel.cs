// Stand-in for DevExpress.LookAndFeel and DevExpress.Skins. The stand-in controls draw in the
// plain WinForms style: skins and look-and-feel settings are kept but change nothing.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat = 0, UltraFlat = 1, Style3D = 2, Office2003 = 3, Skin = 4 }

    /// <summary>Look-and-feel settings of a control (kept, not drawn).</summary>
    public class UserLookAndFeel
    {
        public string SkinName { get; set; } = "Plain";
        public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Skin;
        public bool UseDefaultLookAndFeel { get; set; } = true;

        public void SetSkinStyle(string skinName) { SkinName = skinName; Style = LookAndFeelStyle.Skin; UseDefaultLookAndFeel = false; }
    }

    /// <summary>The application's default look and feel.</summary>
    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel() { }
        public DefaultLookAndFeel(IContainer container) : this() { container?.Add(this); }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }
}

namespace DevExpress.Skins
{
    using DevExpress.LookAndFeel;

    public class SkinContainer
    {
        public SkinContainer(string skinName) { SkinName = skinName; }
        public string SkinName { get; }
    }

    public class SkinManager
    {
        public static SkinManager Default { get; } = new SkinManager();

        /// <summary>The one plain skin the stand-in draws with.</summary>
        public List<SkinContainer> Skins { get; } = new List<SkinContainer> { new SkinContainer("Plain") };
    }

    public class Skin
    {
        /// <summary>The plain skin leaves system colours as they are.</summary>
        public Color TranslateColor(Color color) => color;
    }

    public static class CommonSkins
    {
        private static readonly Skin plain = new Skin();
        public static Skin GetSkin(UserLookAndFeel lookAndFeel) => plain;
    }
}
