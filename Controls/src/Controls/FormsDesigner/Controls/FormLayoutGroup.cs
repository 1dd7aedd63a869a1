/*
 * Makes a layout group's own, tab page and caption backgrounds transparent as soon as it is built.
 * It presents Visibility as the boolean Hidded and counts BeginInit/EndInit nesting. Update resets
 * the group's resizer before the base update runs. FormResizeManager is a resize manager subclass
 * that hands its refresh to the base class.
 */
using System.Windows.Forms;
using DevExpress.XtraLayout;
using System.Drawing;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraLayout.ViewInfo;
using DevExpress.XtraEditors.ViewInfo;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public class FormLayoutGroup : LayoutControlGroup
    {
        private int initCount = 0;
        /// <summary>
        /// Both constructors call Init, so transparency is applied whether the group is built with
        /// a parent (as CreateLayoutGroup does) or without one.
        /// </summary>
        public FormLayoutGroup(LayoutGroup lg) : base(lg) { this.Init(); }

        protected override void UpdateVisibility()
        {
            base.UpdateVisibility();
        }

        public bool Hidded
        {
            // Any visibility other than Never reads as not hidden.
            get { return this.Visibility == LayoutVisibility.Never; }
            set {
                LayoutVisibility vis = LayoutVisibility.Always;
                if (!value) vis = LayoutVisibility.Always;
                else
                    vis = LayoutVisibility.Never;
                // Visibility is assigned only when it actually differs, which avoids a redundant
                // change on the group.
                if (this.Visibility != vis)
                { 
                    this.Visibility = vis;
                }
            }
        }

        public FormLayoutGroup() : base()
        {
            this.Init();
        }

        public void Init()
        {
            this.AppearanceGroup.BackColor = Color.Transparent;
            this.AppearanceGroup.BackColor2 = Color.Transparent;
            this.AppearanceTabPage.Header.BackColor = Color.Transparent;
            this.AppearanceTabPage.PageClient.BackColor = Color.Transparent;
            this.AppearanceItemCaption.BackColor = Color.Transparent;
            this.AppearanceItemCaption.BackColor2 = Color.Transparent;
        }

        public override void BeginInit()
        {
            base.BeginInit();
            initCount++;
        }

        public override void EndInit()
        {
            initCount--;
            base.EndInit();
        }

        public override void Update()
        {
            // The resizer is reset before base.Update, so the update starts from a fresh resize
            // state for this group.
            ResizeManager.ResetResizer(this);
            base.Update();
        }

        protected override BaseLayoutItemViewInfo CreateViewInfo() 
        {
            return base.CreateViewInfo();
        }
    }


    public class FormResizeManager : ResizeManager
    {
        public FormResizeManager(LayoutGroup owner) : base(owner) {}
        protected override void DoRefreshResizer()
        {
            base.DoRefreshResizer();
        }
    }
}
