// Stands in for DevExpress.XtraEditors.Drawing.EditorButtonObjectInfoArgs: an editor button to paint with its appearance.
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Drawing
{
    public class EditorButtonObjectInfoArgs : ObjectInfoArgs
    {
        public EditorButtonObjectInfoArgs(EditorButton button, AppearanceObject appearance)
        {
            Button = button;
            Appearance = appearance;
        }

        public EditorButton Button { get; }

        public AppearanceObject Appearance { get; }

        // The inner area the glyph is drawn in, set by the painter's CalcObjectBounds.
        public System.Drawing.Rectangle ContentBounds { get; set; }
    }
}
