using System.Drawing;
using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// One page of the wizard: a banner with the title and subtitle above the page's own controls.
    /// </summary>
    public class WizardStep : Panel
    {
        private Image bindingImage;
        private string title = "";
        private string subtitle = "";

        public Image BindingImage
        {
            get { return bindingImage; }
            set { bindingImage = value; Invalidate(); }
        }

        public string Title
        {
            get { return title; }
            set { title = value; Invalidate(); }
        }

        public string Subtitle
        {
            get { return subtitle; }
            set { subtitle = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (bindingImage != null)
                e.Graphics.DrawImage(bindingImage, 0, 0);
            using (Font bold = new Font(Font, FontStyle.Bold))
                e.Graphics.DrawString(title, bold, Brushes.Black, 8, 4);
            e.Graphics.DrawString(subtitle, Font, Brushes.Black, 16, 20);
        }
    }

    /// <summary>
    /// The welcome page.
    /// </summary>
    public class StartStep : WizardStep
    {
        public Icon Icon { get; set; }
    }

    public class IntermediateStep : WizardStep
    {
        public ColorPair HeaderPair { get; set; }
    }

    public class FinishStep : WizardStep
    {
    }
}
