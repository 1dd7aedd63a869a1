/*
 * A card view that shows a single row's applicabilities (Входимость) in a child dialog control
 * that fills the whole view. It admits only an administrator, a card not using a cached object,
 * and exactly one object that is a Row. On ShowView the base save prompt runs first, then that row
 * goes to the child control, which fills itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;
using Service;

using Calculation.Interfaces;
using Calculation.Controls;
using Calculation.BaseControls;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Service;

using Service;

using DevExpress.XtraBars;


namespace Calculation.Controls.CardViews
{
    public class ApplicabilityCardView : BaseCardView
	{
        private ShowApplicabilitiesDialogControl showApplicabilitiesDialogControl1;
        private System.ComponentModel.IContainer components = null;

        #region .ctor
        /// <summary>
        /// Paint styles and the child control are set up only when init is true. Order is set to 80
        /// either way, and the base getter adds ViewIndex, so a view at index 2 sorts at 82.
        /// </summary>
        public ApplicabilityCardView(Card card, ObjectBaseList obj, bool init): base(card, obj, init)
		{
            if (init)
            {
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.DoubleBuffer, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(ControlStyles.UserPaint, true);
                InitializeComponent();
            }
			this.Order = 80;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Builds the layout every time, while card and the object list stay unset.
        /// </summary>
        public ApplicabilityCardView()
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            InitializeComponent();
        }
        #endregion .ctor

        #region Implementation

        /// <summary>
        /// Проверить, можно ли показать вью
        /// </summary>
        /// <returns></returns>
        protected override bool CanShowView()
        {
            // The checks run in order: not admin, cached card, no list or more than one object, or
            // a single object that is not a Row. An empty list falls through to the base check,
            // which needs a count above zero, so only exactly one Row passes.
            if (!User.CurrentUser.IsAdmin)
                return false;
            else
                if (card.UseCachedObject)
                    return false;
                else
                    if (Objects == null || Objects.Count > 1)
                        return false;
                    else
                        if (Objects.Count == 1 && !(Objects[0] is Row))
                            return false;

            return base.CanShowView();
        }

        /// <summary>
        /// Показать вью
        /// </summary>
        public override void ShowView()
        {
            base.ShowView();
            
            // CanShowView lets through only a single Row, so this cast yields that row for a view
            // that passed the check.
            showApplicabilitiesDialogControl1.RowObject = Objects[0] as Row;
            showApplicabilitiesDialogControl1.Fill();
        }

        public override string ToString()
        {
            // The static BaseCardView.CanShowView returns this text as the view's caption.
            return "Входимость";
        }
        #endregion Implementation


        #region Methods

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
        }

        #endregion Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Uses popupMenu and barManagerBase created by the base constructor's layout. Those exist
        /// only when that layout ran before this method.
        /// </summary>
        private void InitializeComponent()
        {
            this.showApplicabilitiesDialogControl1 = new ShowApplicabilitiesDialogControl();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // showApplicabilitiesDialogControl1
            // 
            this.showApplicabilitiesDialogControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.showApplicabilitiesDialogControl1.Location = new System.Drawing.Point(0, 0);
            this.showApplicabilitiesDialogControl1.Name = "showApplicabilitiesDialogControl1";
            this.showApplicabilitiesDialogControl1.RowObject = null;
            this.showApplicabilitiesDialogControl1.Size = new System.Drawing.Size(644, 350);
            this.showApplicabilitiesDialogControl1.TabIndex = 4;
            // 
            // ApplicabilityCardView
            // 
            this.Controls.Add(this.showApplicabilitiesDialogControl1);
            this.Name = "ApplicabilityCardView";
            this.barManagerBase.SetPopupContextMenu(this, this.popupMenu);
            this.Size = new System.Drawing.Size(644, 350);
            this.Controls.SetChildIndex(this.showApplicabilitiesDialogControl1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
