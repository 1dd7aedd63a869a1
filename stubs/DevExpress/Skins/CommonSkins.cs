// Stands in for DevExpress.Skins.CommonSkins: element names of the common skin and the skin of a look and feel.
using System.Collections.Generic;
using DevExpress.LookAndFeel;

namespace DevExpress.Skins
{
    public class CommonSkins
    {
        public const string SkinSelection = "Selection";
        public const string SkinGroupPanel = "GroupPanel";

        private static readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        public static Skin GetSkin(UserLookAndFeel lookAndFeel)
        {
            string name = (lookAndFeel ?? UserLookAndFeel.Default).SkinName;
            Skin skin;
            if (!skins.TryGetValue(name, out skin))
            {
                skin = new Skin(name);
                skins[name] = skin;
            }
            return skin;
        }
    }
}
