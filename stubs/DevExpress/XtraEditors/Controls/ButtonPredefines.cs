// Stands in for DevExpress.XtraEditors.Controls.ButtonPredefines: the kind (and glyph) of an editor button.
namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines
    {
        Glyph,
        Close,
        Right,
        Left,
        Up,
        Down,
        OK,
        Plus,
        Minus,
        Delete,
        DropDown,
        Ellipsis,
        Combo,
        PanDown
    }
}
