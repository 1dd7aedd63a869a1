/*
 * Shows a report Document in a docked QuadeDor PreviewControl that is created on the first
 * OpenDocument call and reused afterwards. Each call copies the document's stored content into a
 * stream, parses it as a DocumentItem and gives the preview both the parsed item and the source
 * Document.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QuadeDor.Items;

using Calculation.Database;

namespace Reports.Plugin
{
    public class ReportViewControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;

        public ReportViewControl()
        {
            InitializeComponent();
        }

        public void OpenDocument(Document doc)
        {
            global::QuadeDor.PreviewControl view = null;
            // An existing preview is reused only when it is the first child control.
            if (Controls.Count > 0)
                view = Controls[0] as global::QuadeDor.PreviewControl;
            else
            {
                view = new global::QuadeDor.PreviewControl();
                view.Dock = DockStyle.Fill;

                Controls.Add(view);
            }

            // The Document's content is copied into a stream so it can be parsed into the item
            // tree the preview displays.
            Service.IxsafenStream stream = new Service.IxsafenStream();
            doc.CopyToStream(stream);
            DocumentItem di = DocumentItem.Load(stream);
            view.Document = di;
            view.DocumentObject = doc;
        }       

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ReportViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ReportViewControl";
            this.Size = new System.Drawing.Size(487, 277);
            this.ResumeLayout(false);

        }

        #endregion


    }

   
}
