// Stands in for DevExpress.XtraEditors.Drawing.EditorButtonPainter: paints an editor button as a WinForms button with its glyph.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Drawing
{
    public class EditorButtonPainter : ObjectPainter
    {
        public override Rectangle CalcObjectBounds(ObjectInfoArgs e)
        {
            Rectangle r = e.Bounds;
            r.Inflate(-2, -2);
            EditorButtonObjectInfoArgs args = e as EditorButtonObjectInfoArgs;
            if (args != null) args.ContentBounds = r;
            return r;
        }

        public override void DrawObject(ObjectInfoArgs e)
        {
            EditorButtonObjectInfoArgs args = (EditorButtonObjectInfoArgs)e;
            if (e.Bounds.Width <= 0 || e.Bounds.Height <= 0) return;
            ButtonState state = ButtonState.Normal;
            if ((e.State & ObjectState.Pressed) != 0) state = ButtonState.Pushed;
            if ((e.State & ObjectState.Disabled) != 0) state = ButtonState.Inactive;
            ScrollButton? arrow = GetArrow(args.Button.Kind);
            if (arrow.HasValue)
            {
                ControlPaint.DrawScrollButton(e.Graphics, e.Bounds, arrow.Value, state);
            }
            else
            {
                ControlPaint.DrawButton(e.Graphics, e.Bounds, state);
                Color foreColor = args.Appearance != null && !args.Appearance.ForeColor.IsEmpty ? args.Appearance.ForeColor : SystemColors.ControlText;
                TextRenderer.DrawText(e.Graphics, args.Button.GetDisplayText(), SystemFonts.DefaultFont, e.Bounds, foreColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            if ((e.State & ObjectState.Hot) != 0 && state == ButtonState.Normal)
                ControlPaint.DrawFocusRectangle(e.Graphics, args.ContentBounds.IsEmpty ? e.Bounds : args.ContentBounds);
        }

        private static ScrollButton? GetArrow(ButtonPredefines kind)
        {
            switch (kind)
            {
                case ButtonPredefines.Left: return ScrollButton.Left;
                case ButtonPredefines.Right: return ScrollButton.Right;
                case ButtonPredefines.Up: return ScrollButton.Up;
                case ButtonPredefines.Down:
                case ButtonPredefines.Combo:
                case ButtonPredefines.DropDown: return ScrollButton.Down;
                default: return null;
            }
        }
    }
}
