/*
 * FindForm hosts the search form "ShedulleFind", taken by name from FormManager. It hands that
 * form itself and the objects to search through a dynamic SetData call, and it passes the found
 * objects back to its owning ShedullerGraphicForm via ApplyFind. FormStorage restores the window
 * state on construction and saves it on close. SelectSheduleForm is a modal dialog that lists
 * schedule forms by tab caption and returns the chosen one.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using DevExpress.XtraPrinting;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Drawing;
using Calculation.BaseControls;
using Calculation.Controls;
using System.Collections.Generic;
using Calculation.Database;
using DevExpress.XtraEditors;
using Calculation.Controls.FormsDesigner.Controls;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraEditors.Drawing;
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using OfficeOpenXml;
using GanttChart;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public class FindForm : BaseControls.IxsafenForm
    {
        private FormUserControl control;
        private ShedullerGraphicForm form;
        private System.ComponentModel.IContainer components = null;

        public FindForm(ShedullerGraphicForm form, ObjectBaseList objects)
        {
            InitializeComponent();
            // The lookup may yield null; the window then stays empty, though its stored state is
            // still loaded.
            control = FormManager.Instance.GetFormByName("ShedulleFind");
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                this.TopMost = true;
                this.Controls.Add(control);
                ((dynamic)control).SetData(this, objects);
            }
            // The owner is stored after SetData, so an Apply triggered during SetData finds form
            // still null and does nothing.
            this.form = form;
            FormStorage.Load(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            FormStorage.Save(this);
            base.OnClosed(e);
        }

        public void Apply(DBObjectList objects)
        {
            // After Dispose clears form, late calls from the hosted control are silently ignored.
            if (form != null) form.ApplyFind(objects);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Both links are cut so that the hosted control and the owner form no longer reference
            // this window.
            form = null;
            if (control != null)
            {
                ((dynamic)control).SetData(null, null);
                control = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(947, 560);
            this.Name = "FindForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Поиск в составе";
            this.ResumeLayout(false);
        }
    }

    public class SelectSheduleForm : Calculation.BaseControls.OKCancelDialog
	{
        private IxsafenListBox ixsafenListBox1;
        private List<ShedullerGraphicForm> list = new List<ShedullerGraphicForm>();
        private System.ComponentModel.IContainer components = null;

        public SelectSheduleForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the selected schedule form on OK, or null on cancel or when nothing is selected.
        /// </summary>
        public static ShedullerGraphicForm Execute(List<ShedullerGraphicForm> list)
        {
            SelectSheduleForm dialog = new SelectSheduleForm();
            dialog.List = list;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                return dialog.Selected;
            }
            else return null;
        }

        public List<ShedullerGraphicForm> List
        {
            get { return list; }
            set
            {
                // Each assignment rebuilds the list box, captioning each item with the form's
                // TabText and storing the form itself as its value.
                list = value;
                ixsafenListBox1.Items.Clear();
                foreach (ShedullerGraphicForm c in list)
                {
                    ixsafenListBox1.Items.Add(new IxsafenListBoxItem(c.TabText, c));
                }
            }
        }

        public ShedullerGraphicForm Selected
        {
            // The as-cast yields null when nothing is selected or the value is not a schedule
            // form.
            get { return ixsafenListBox1.SelectedValue as ShedullerGraphicForm; }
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
            this.components = new System.ComponentModel.Container();
            this.ixsafenListBox1 = new Calculation.BaseControls.IxsafenListBox();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ixsafenListBox1);
            // 
            // ixsafenListBox1
            // 
            this.ixsafenListBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenListBox1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenListBox1.Name = "ixsafenListBox1";
            this.ixsafenListBox1.Size = new System.Drawing.Size(292, 217);
            this.ixsafenListBox1.TabIndex = 0;
            // 
            // SelectSheduleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "SelectSheduleForm";
            this.Text = "Выбор расписания";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenListBox1)).EndInit();
            this.ResumeLayout(false);
        }
	}
}
