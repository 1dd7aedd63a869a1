/*
 * Paints an editor cell by passing everything to the base painter. DrawEditors can also draw a set
 * of child editors inside one cell. For each editor it takes a repository item that matches the
 * editor's type and copies the editor's properties into it. It then builds view info holding the
 * editor's value, moves the editor's bounds into cell coordinates and draws through a new painter
 * for that item.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using System.Drawing;
using System.Collections.Generic;

namespace Calculation.Controls.DataGrid.Editor
{
    class CustomControlPainter : BaseEditPainter
    {
        public CustomControlPainter()
        {
        }

        public override void Draw(ControlGraphicsInfoArgs info)
        {
            base.Draw(info);

        }
        /// <summary>
        /// The cri argument supplies ControlRepositories, keyed by EditorTypeName, which holds one
        /// reusable repository item per editor type.
        /// </summary>
        void DrawEditors(List<BaseEdit> editors,ControlGraphicsInfoArgs info,PropertyGridEditorRepositoryItem cri)
        {
            foreach (BaseEdit edit in editors)
            {
                RepositoryItem ri = cri.ControlRepositories[edit.EditorTypeName];
                // Copying the live editor's properties means the drawn copy keeps the same look
                // and settings as the real control.
                ri.Assign(edit.Properties);
                DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo vInfo = ri.CreateViewInfo();
                vInfo.EditValue = edit.EditValue;
                Rectangle rec = edit.Bounds;
                // edit.Bounds is relative to its parent control, so the cell's origin is added: an
                // editor at (10,5) in a cell at (100,40) is drawn at (110,45).
                rec.X += info.ViewInfo.Bounds.X;
                rec.Y += info.ViewInfo.Bounds.Y;
                vInfo.CalcViewInfo(info.Graphics, System.Windows.Forms.MouseButtons.Left, new Point(0, 0), rec);
                DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs cgInfo =
                    new ControlGraphicsInfoArgs(vInfo, info.Cache, info.ViewInfo.Bounds);
                DevExpress.XtraEditors.Drawing.BaseEditPainter painter = ri.CreatePainter();
                // If one editor's painter throws, the exception is caught and the loop goes on to
                // the next editor.
                try
                {
                    painter.Draw(cgInfo);
                }
                catch { }
            }
        }
    }
}
