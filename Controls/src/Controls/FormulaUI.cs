/*
 * A user control that hosts a docked FormulaControlScript, filling the whole area, and a hidden
 * FormulaControl. The second constructor stores a Windows Forms editor service, the kind passed to
 * drop-down property editors. Whenever the control is placed directly on a Form, it subscribes to
 * that form's FormClosing event, whose handler does nothing.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;
using Calculation.Database;
using Calculation.Configurator.Controls;
using DevExpress.XtraGrid.Columns;

namespace Calculation.Controls
{
    public class FormulaUI : UserControl
    {
        public FormulaUI()
        {
            InitializeComponent();
            ParentChanged += new EventHandler(ScriptUI_ParentChanged);
        }

        void ScriptUI_ParentChanged(object sender, EventArgs e)
        {
            // Only a direct Form parent is handled; a control nested inside a panel is not hooked.
            if (Parent is Form)
                ((Parent as Form)).FormClosing += new FormClosingEventHandler(ScriptUI_FormClosing);
        }

        void ScriptUI_FormClosing(object sender, FormClosingEventArgs e)
        {
        }


        private string value;
        private IWindowsFormsEditorService edSvc;
        private OpenFileDialog openFileDialog;
        private SaveFileDialog saveFileDialog;

        public FormulaUI(IWindowsFormsEditorService edSvc)
            : this()
        {
            this.edSvc = edSvc;
        }

        private void alnezaButton1_Click(object sender, EventArgs e)
        {
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.FormulaControl = new FormulaControlScript();
            formulaControl1 = new FormulaControl();
            this.SuspendLayout();
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog1";
            this.openFileDialog.Filter = "Все файлы | *.*";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Все файлы | *.*";
            // 
            // FormulaControl
            // 
            this.FormulaControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FormulaControl.Location = new System.Drawing.Point(0, 0);
            this.FormulaControl.MultiName = false;
            this.FormulaControl.Name = "FormulaControl";
            this.FormulaControl.PropName = null;
            this.FormulaControl.Size = new System.Drawing.Size(273, 46);
            this.FormulaControl.TabIndex = 0;
            // 
            // formulaControl1
            // 
            formulaControl1.Location = new System.Drawing.Point(143, 5);
            formulaControl1.Name = "formulaControl1";
            formulaControl1.PropName = null;
            formulaControl1.Size = new System.Drawing.Size(272, 46);
            formulaControl1.TabIndex = 1;
            formulaControl1.Visible = false;
            // 
            // FormulaUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(formulaControl1);
            this.Controls.Add(this.FormulaControl);
            this.Name = "FormulaUI";
            this.Size = new System.Drawing.Size(273, 46);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Public so callers can reach the docked script control directly.
        /// </summary>
        public FormulaControlScript FormulaControl;
        /// <summary>
        /// Created hidden, at position 143,5.
        /// </summary>
        private FormulaControl formulaControl1;
        #endregion
    }
}
