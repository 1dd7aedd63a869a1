// Stands in for DevExpress.XtraEditors.Drawing.CheckEditPainter: paints a check box for a boolean value.
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Drawing
{
    public class CheckEditPainter : BaseEditPainter
    {
        public override void Draw(ControlGraphicsInfoArgs info)
        {
            CheckEditViewInfo vi = info?.ViewInfo as CheckEditViewInfo;
            if (vi == null || info.Graphics == null) { base.Draw(info); return; }
            bool isChecked = vi.EditValue is bool && (bool)vi.EditValue;
            CheckBoxRenderer.DrawCheckBox(info.Graphics, vi.CheckMarkRect.Location, isChecked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
        }
    }
}
