// Stands in for DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo: the value, text and bounds of an editor about to be painted.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
    public class BaseEditViewInfo
    {
        private object editValue;

        public BaseEditViewInfo(RepositoryItem item)
        {
            Item = item;
        }

        public RepositoryItem Item { get; }

        public Rectangle Bounds { get; set; }

        public bool IsReady { get; private set; }

        public virtual object EditValue
        {
            get { return editValue; }
            set { editValue = value; }
        }

        public virtual string DisplayText
        {
            get { return Item == null ? System.Convert.ToString(editValue) : Item.GetDisplayText(editValue); }
        }

        public void CalcViewInfo(Graphics g)
        {
            CalcViewInfo(g, MouseButtons.None, Point.Empty, Bounds);
        }

        public virtual void CalcViewInfo(Graphics g, MouseButtons buttons, Point mousePosition, Rectangle bounds)
        {
            Bounds = bounds;
            IsReady = true;
        }
    }
}
