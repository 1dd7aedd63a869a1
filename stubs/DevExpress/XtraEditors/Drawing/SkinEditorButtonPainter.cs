// Stands in for DevExpress.XtraEditors.Drawing.SkinEditorButtonPainter: the editor button painter of a look and feel.
using DevExpress.LookAndFeel;

namespace DevExpress.XtraEditors.Drawing
{
    public class SkinEditorButtonPainter : EditorButtonPainter
    {
        public SkinEditorButtonPainter(UserLookAndFeel lookAndFeel)
        {
            LookAndFeel = lookAndFeel;
        }

        public UserLookAndFeel LookAndFeel { get; }
    }
}
