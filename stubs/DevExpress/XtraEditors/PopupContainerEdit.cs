// Stands in for DevExpress.XtraEditors.PopupContainerEdit: a popup editor whose popup is the PopupContainerControl of its settings.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class PopupContainerEdit : PopupBaseEdit
    {
        public PopupContainerEdit()
        {
            Properties.Buttons.Add(new EditorButton(ButtonPredefines.Combo));
            CloseUp += (s, e) => OnCloseUp();
        }

        public event CancelEventHandler QueryCloseUp;

        public event QueryResultValueEventHandler QueryResultValue;

        public event QueryDisplayTextEventHandler QueryDisplayText;

        public event QueryProcessKeyEventHandler QueryProcessKey;

        public new RepositoryItemPopupContainerEdit Properties
        {
            get { return (RepositoryItemPopupContainerEdit)base.Properties; }
        }

        public override void ClosePopup()
        {
            CancelEventArgs e = new CancelEventArgs();
            QueryCloseUp?.Invoke(this, e);
            if (e.Cancel) return;
            base.ClosePopup();
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemPopupContainerEdit();
        }

        protected override Control CreatePopupControl()
        {
            PopupContainerControl c = Properties.PopupControl;
            if (c == null) return null;
            c.OwnerEdit = this;
            c.Parent?.Controls.Remove(c);
            c.Visible = true;
            Size min = Properties.PopupFormMinSize;
            c.Size = new Size(System.Math.Max(System.Math.Max(Width, min.Width), c.Width), System.Math.Max(min.Height, c.Height));
            return c;
        }

        protected override void UpdateDisplay()
        {
            base.UpdateDisplay();
            if (QueryDisplayText == null) return;
            QueryDisplayTextEventArgs e = new QueryDisplayTextEventArgs(EditValue, Properties.GetDisplayText(EditValue));
            QueryDisplayText(this, e);
            if (MaskBox.Text != e.DisplayText) MaskBox.Text = e.DisplayText;
        }

        protected override void OnEditorKeyDown(KeyEventArgs e)
        {
            if (IsPopupOpen && QueryProcessKey != null)
            {
                QueryProcessKeyEventArgs q = new QueryProcessKeyEventArgs(e.KeyData);
                QueryProcessKey(this, q);
                if (q.IsNeededKey) return;
            }
            base.OnEditorKeyDown(e);
        }

        // The popup hands its result to EditValue through QueryResultValue.
        private void OnCloseUp()
        {
            if (QueryResultValue == null) return;
            QueryResultValueEventArgs e = new QueryResultValueEventArgs(EditValue);
            QueryResultValue(this, e);
            EditValue = e.Value;
        }
    }
}
