/*
 * Hosts one diagram designer docked to fill the control and keeps it read-only outside an explicit
 * edit session. DiagramBody persists the diagram as Base64 text of the designer's saved bytes,
 * while the zoom, zoom-button and auto-size settings are cached in fields and pushed straight to
 * the designer. Edit round-trips the diagram through a modal DiagramEditor using streams. The
 * selection and data-update events subscribe directly to the designer's own events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Alneza.DiagramNet;
using Calculation.Controls.FormsDesigner.Controls.Designers;
using Service;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormDiagram), "ToolBox.Diagram.png")]
    [Designer(typeof(DiagramDesigner))]
    public class FormDiagram : UserControl
    {
        #region .  Fields  .
        string diagramBody;
        Alneza.DiagramNet.Designer designer;
        float zoom = 1;
        bool autoSize = false;
        bool showZoomButton = true;
        #endregion

        #region .  ctor  .

        public FormDiagram()
        {
            InitializeComponent();
            // InitializeComponent must come first because it creates designer; the document then
            // starts in view mode.
            designer.Document.EditMode = false;
        }
        #endregion

        #region .  host  .

        protected override void OnSizeChanged(EventArgs e)
		{
            base.OnSizeChanged(e);
            // Passes the new size to the document whenever the control is resized, since the
            // designer fills the control.
            designer.Document.ControlSize = Size;
        }
        #endregion

		#region .  Properties  .

        [Browsable(false)]
        public string DiagramBody
        {
            get
            {
                // Each read serializes the current diagram afresh, so the result reflects edits
                // made since the last set rather than the cached diagramBody string.
                IxsafenStream ms = new IxsafenStream();
                designer.Save(ms);

                byte[] buf = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(buf, 0, (int)ms.Length);

                return Convert.ToBase64String(buf);
            }
            set
            {
                diagramBody = value;

                // FromBase64String throws on null or malformed text before Open runs, so the
                // displayed diagram stays as it was.
                byte[] buf = Convert.FromBase64String(diagramBody);

                IxsafenStream ms = new IxsafenStream(buf);

                designer.Open(ms);
                // EditMode is cleared after each Open, both here and in Edit, so the hosted view
                // is left read-only.
                designer.EditMode = false;
            }
        }

        [System.ComponentModel.TypeConverter(typeof(CustomBooleanConverter))]
        public bool ShowZoomButton
        {
            get { return showZoomButton; }
            set { showZoomButton = value; designer.ShowZoomButton = showZoomButton; }
        }

        [System.ComponentModel.TypeConverter(typeof(Calculation.Service.FloatConverter))]
        public float Zoom
        {
            get { return zoom; }
            set { zoom = value; designer.Zoom = zoom; }
        }

        public bool DiagramAutoSize
        {
            get { return autoSize; }
            set
            {
                autoSize = value;

                designer.AutoSize = value;
            }
        }
		#endregion

		#region .  Methods  .

        public void UpdateData()
        {
	        designer.UpdateData();
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Document Document
        {
            get { return designer.Document; }
        }

        #endregion

		#region .  Events .

        public event ElementSelectionEventHandler ElementSelection
        {
            add { designer.ElementSelection += value; }
            remove { designer.ElementSelection -= value; }
        }

        public event UpdateDataEventHandler UpdateElementData
        {
            add { designer.UpdateElementData += value; }
            remove { designer.UpdateElementData -= value; }
        }
        
        public void Edit()
        {
	        DiagramEditor diagramEditor = new DiagramEditor();
            IxsafenStream ms;

            ms = new IxsafenStream();
            designer.Save(ms);
            // Rewind so the editor reads the saved diagram from its start.
            ms.Position = 0;
		    diagramEditor.Designer.Open(ms);
		    diagramEditor.ShowDialog();

        	// A fresh stream captures the diagram as it stands when the dialog closes, whatever
        	// button closed it; only after that save is the editor disposed.
        	ms = new IxsafenStream();
		    diagramEditor.Designer.Save(ms);
		    diagramEditor.Dispose();
		    ms.Position = 0;
		    designer.Open(ms);
		    designer.EditMode = false;
        }
		#endregion

        #region .  Designer generated code .

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (designer != null)
                designer.Dispose();
            designer = null;
        }

        private void InitializeComponent()
        {
            this.designer = new Alneza.DiagramNet.Designer();
            this.SuspendLayout();
            // 
            // designer
            // 
            this.designer.AutoScroll = true;
            this.designer.BackColor = System.Drawing.SystemColors.Window;
            this.designer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.designer.Location = new System.Drawing.Point(0, 0);
            this.designer.Name = "designer";
            this.designer.Size = new System.Drawing.Size(397, 395);
            this.designer.TabIndex = 0;
            // 
            // FormDiagramItem
            // 
            this.Controls.Add(this.designer);
            this.Name = "FormDiagramItem";
            this.Size = new System.Drawing.Size(397, 395);
            this.ResumeLayout(false);

        }
		#endregion
	}
}
