// Stands in for DevExpress.LookAndFeel.UserLookAndFeel: the skin name and style controls paint with.
using System;

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static readonly UserLookAndFeel Default = new UserLookAndFeel();

        private string skinName = "Default";
        private LookAndFeelStyle style = LookAndFeelStyle.Skin;

        public event EventHandler StyleChanged;

        public string SkinName
        {
            get { return skinName; }
            set { skinName = value; StyleChanged?.Invoke(this, EventArgs.Empty); }
        }

        public LookAndFeelStyle Style
        {
            get { return style; }
            set { style = value; StyleChanged?.Invoke(this, EventArgs.Empty); }
        }

        public bool UseDefaultLookAndFeel { get; set; } = true;

        public bool UseWindowsXPTheme { get; set; }

        public void SetSkinStyle(string skinName)
        {
            Style = LookAndFeelStyle.Skin;
            SkinName = skinName;
        }
    }
}
