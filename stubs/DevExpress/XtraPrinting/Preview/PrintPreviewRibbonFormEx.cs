// Stands in for DevExpress.XtraPrinting.Preview.PrintPreviewRibbonFormEx: a window showing the pages of a printing system's document, with a print button.
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting.Preview
{
    public class PrintPreviewRibbonFormEx : Form
    {
        private readonly FlowLayoutPanel pages = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, BackColor = SystemColors.AppWorkspace };
        private PrintingSystem printingSystem;

        public PrintPreviewRibbonFormEx()
        {
            Text = "Предварительный просмотр";
            Size = new Size(900, 700);
            ToolStrip tools = new ToolStrip();
            tools.Items.Add("Печать", null, (s, e) => Print());
            Controls.Add(pages);
            Controls.Add(tools);
        }

        public PrintingSystem PrintingSystem
        {
            get { return printingSystem; }
            set
            {
                printingSystem = value;
                pages.Controls.Clear();
                if (value == null) return;
                foreach (Bitmap page in value.RenderPages())
                    pages.Controls.Add(new PictureBox { Image = page, SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(10) });
            }
        }

        private void Print()
        {
            if (printingSystem == null) return;
            PrintDocument doc = printingSystem.CreatePrintDocument();
            if (!doc.PrinterSettings.IsValid)
            {
                MessageBox.Show(this, "Принтер не установлен.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            using (PrintDialog dialog = new PrintDialog { Document = doc, UseEXDialog = true })
                if (dialog.ShowDialog(this) == DialogResult.OK) doc.Print();
        }
    }
}
