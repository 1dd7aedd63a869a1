/*
 * Paints a ButtonElement as a skinned DevExpress editor button inside this UI's Bounds, using the
 * default look and feel. The element's Left flag picks the arrow glyph, and the drawn state
 * follows whether the body currently reports this element as its active or pressed button.
 */
using System.Windows.Forms;
using System.Drawing;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.Utils;

namespace GanttChart
{
    public class ButtonElementUI : BaseUI
    {
        public override void Draw(Graphics g)
        {
            ButtonElement elem = Item as ButtonElement;
            ButtonPredefines buttonPredefines = ButtonPredefines.Right;
            // Left true keeps the Right glyph, so the glyph points opposite to the flag's name.
            if (!elem.Left) buttonPredefines = ButtonPredefines.Left;
            EditorButton button = new EditorButton(buttonPredefines);

            SkinEditorButtonPainter sp = new SkinEditorButtonPainter(DevExpress.LookAndFeel.UserLookAndFeel.Default);
            AppearanceObject obj = new AppearanceObject(AppearanceObject.ControlAppearance);
            obj.BackColor = Color.Red;
            EditorButtonObjectInfoArgs args = new EditorButtonObjectInfoArgs(button, obj);

            args.Graphics = g;
            ObjectState state = ObjectState.Normal;
            if (Body.ActiveButton == elem)
            {
                state = ObjectState.Hot;
            }
            // Tested after the hot check, so a button that is both active and pressed is drawn as
            // pressed.
            if (Body.PressedButton == elem) 
            {
                state = ObjectState.Pressed;
            }
            args.State = state;
            args.Bounds = Bounds;
            // The painter must lay out the button's inner parts from args.Bounds before DrawObject
            // can paint them.
            sp.CalcObjectBounds(args);
            sp.DrawObject(args);
        }
    }
}
