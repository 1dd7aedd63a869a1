// Stands in for DevExpress.XtraEditors.Container.EditorContainer: the base of controls that host in-place editors (grid, tree list), with their tool tip controller.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Container
{
    public class EditorContainer : Control, ISupportInitialize
    {
        private ToolTipController toolTipController;
        private int initCount;

        public ToolTipController ToolTipController
        {
            get { return toolTipController; }
            set
            {
                if (toolTipController == value) return;
                foreach (Control c in ToolTipClients()) toolTipController?.Detach(c);
                toolTipController = value;
                foreach (Control c in ToolTipClients()) toolTipController?.Attach(c);
            }
        }

        public bool IsInitializing
        {
            get { return initCount > 0; }
        }

        public virtual void BeginInit()
        {
            initCount++;
        }

        public virtual void EndInit()
        {
            if (initCount > 0) initCount--;
        }

        // The controls the mouse moves over: the inner view of the container.
        protected virtual Control[] ToolTipClients()
        {
            return Controls.Count > 0 ? new[] { Controls[0] } : new Control[] { this };
        }

        // True while a printing link reads the control's rows.
        public bool IsPrinting { get; internal set; }
    }
}
