// Stands in for AxWMPLib.AxWindowsMediaPlayer (the Windows Media Player ActiveX control): keeps the media
// location it is given and shows it, as no player runs here.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        private string url = "";

        public AxWindowsMediaPlayer()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        // Location of the media to play; setting it loads the media.
        public string URL
        {
            get { return url; }
            set
            {
                url = value ?? "";
                Invalidate();
            }
        }

        // Saved state of the ActiveX control as the designer stores it.
        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, url, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.PathEllipsis);
        }
    }
}
