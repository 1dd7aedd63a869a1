// Stands in for DevExpress.XtraEditors.PopupBaseEdit: a ButtonEdit whose drop-down button opens a popup control under the editor.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class PopupBaseEdit : ButtonEdit
    {
        private ToolStripDropDown dropDown;

        public event CancelEventHandler QueryPopUp;

        public event System.EventHandler Popup;

        public event System.EventHandler CloseUp;

        public new RepositoryItemPopupBase Properties
        {
            get { return (RepositoryItemPopupBase)base.Properties; }
        }

        public bool IsPopupOpen
        {
            get { return dropDown != null && dropDown.Visible; }
        }

        public virtual void ShowPopup()
        {
            if (Properties.ReadOnly || IsPopupOpen) return;
            CancelEventArgs e = new CancelEventArgs();
            QueryPopUp?.Invoke(this, e);
            if (e.Cancel) return;
            Control content = CreatePopupControl();
            if (content == null) return;
            dropDown = new ToolStripDropDown();
            // The drop-down's font, which its host hands on, taken first, so that the host is as large as the control with it
            content.Font = dropDown.Font;
            dropDown.Items.Add(new ToolStripControlHost(content) { AutoSize = false, Size = content.Size });
            dropDown.Closed += (s, a) => CloseUp?.Invoke(this, System.EventArgs.Empty);
            dropDown.Show(this, 0, Height);
            Popup?.Invoke(this, System.EventArgs.Empty);
        }

        public virtual void ClosePopup()
        {
            if (dropDown != null)
            {
                dropDown.Close();
                // Mono's message loop keeps a shown drop-down as its keyboard capture, also when closed, until its Dismiss (a click
                // outside it): dismissed here, so that the loop does not ask the disposed drop-down for its handle at the next click
                typeof(ToolStrip).GetMethod("Dismiss", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, System.Type.EmptyTypes, null)?.Invoke(dropDown, null);
                dropDown.Dispose();
                dropDown = null;
            }
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemPopupBase();
        }

        // The control shown in the popup; null shows none.
        protected virtual Control CreatePopupControl()
        {
            return null;
        }

        protected override void OnClickButton(EditorButton button)
        {
            base.OnClickButton(button);
            if (button.Kind == ButtonPredefines.Combo || button.Kind == ButtonPredefines.DropDown) ShowPopup();
        }
    }
}
