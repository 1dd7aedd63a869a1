/*
 * Card view that, when shown, takes the form registered under the name "OperForm" from the shared
 * FormManager and hosts it as a child that fills the whole view. It handles no data of its own;
 * the base class supplies the card, the object list and the popup menu wiring.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using System.Drawing.Design;
using Calculation.Controls.CardViews;
using DevExpress.XtraGrid.Views.Grid;
using Calculation.Database;
using Calculation.Controls.FormsDesigner.Controls;

namespace Calculation.Controls
{
    public class FormCardViewNew : BaseCardView
    {
        private System.ComponentModel.IContainer components = null;
        #region Конструкторы
        public FormCardViewNew()
        {
            InitializeComponent();
        }

        public FormCardViewNew(Card card, ObjectBaseList obj, bool init)
            : base(card, obj, init)
        {
            // Designer controls are built only when init is true, while ViewCount and Order are
            // set either way.
            if (init)
            {
                InitializeComponent();
            }

            ViewCount = 3;

            Order = 5;
        }

        #endregion

        #region Дизайнер компонент

        protected override bool CanShowView()
        {
            return true;
        }

        public override void ShowView()
        {
            var c = FormManager.Instance.GetFormByName("OperForm");
            // Fill docking plus BringToFront puts the hosted form above any child controls already
            // in the view.
            c.Dock = DockStyle.Fill;
            Controls.Add(c);
            c.BringToFront();
            
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            SuspendLayout();
            // 
            // FormCardViewNew
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "FormCardViewNew";
            barManagerBase.SetPopupContextMenu(this, popupMenu);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            ResumeLayout(false);

        }

        #endregion

       

    }
}
