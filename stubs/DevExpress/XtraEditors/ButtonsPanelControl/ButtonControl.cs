// Stands in for the DevExpress header button of a group control: caption and image, push or check style.
using System.Drawing;
using DevExpress.XtraBars.Docking2010;

namespace DevExpress.XtraEditors.ButtonsPanelControl
{
    public class ButtonControl
    {
        public ButtonControl(string caption, Image image)
        {
            Caption = caption;
            Image = image;
        }

        public string Caption { get; set; }

        public Image Image { get; set; }

        public bool UseCaption { get; set; } = true;

        public bool Checked { get; set; }

        public bool Enabled { get; set; } = true;

        public string ToolTip { get; set; }

        public object Tag { get; set; }

        public ButtonProperties Properties { get; } = new ButtonProperties();
    }
}
