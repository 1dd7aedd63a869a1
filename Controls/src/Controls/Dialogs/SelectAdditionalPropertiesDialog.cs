/*
 * OK/Cancel dialog that lets the user pick additional properties of a row with the same editor,
 * this time with its grid read-only. The editor sits inside panel1, which the base dialog supplies
 * along with okCancelBar; InitializeComponent only resizes and positions those two. Execute
 * configures the editor, shows the form modally and turns the user's choice into the return value.
 */
namespace Calculation.Controls.Dialogs
{
    using Calculation.BaseControls;
    using Calculation.Controls.FormsDesigner.SystemControls;
    using Calculation.Database;
    using DevExpress.XtraEditors;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Диалог добавления дополнительных свойств.
    /// </summary>
    public class SelectAdditionalPropertiesDialog : OKCancelDialog
    {
        private System.ComponentModel.IContainer components = null;
        private AdditionalPropertiesEditor additionalPropertiesEditor1;
        public SelectAdditionalPropertiesDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Выполнить.
        /// </summary>
        /// <param name="row">Строка.</param>
        /// <returns>Список свойств.</returns>
        public BasePropertyList Execute(Row row)
        {
            // Read-only is set on every call and overrides the designer's false, so the grid is
            // used for picking rather than editing.
            additionalPropertiesEditor1.ReadOnlyGrid = true;
            additionalPropertiesEditor1.Row = row;
            // Only OK yields the editor's Selection. Cancel or closing the window returns null, so
            // callers must treat null as nothing chosen.
            if (ShowDialog() == DialogResult.OK)
            {
                return additionalPropertiesEditor1.Selection;
            }
            return null;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.additionalPropertiesEditor1 = new AdditionalPropertiesEditor();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.additionalPropertiesEditor1);
            this.panel1.Size = new System.Drawing.Size(606, 401);
            // 
            // okCancelBar
            // 
            this.okCancelBar.Location = new System.Drawing.Point(0, 401);
            this.okCancelBar.Size = new System.Drawing.Size(606, 49);
            // 
            // additionalPropertiesEditor1
            // 
            this.additionalPropertiesEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.additionalPropertiesEditor1.Location = new System.Drawing.Point(0, 0);
            this.additionalPropertiesEditor1.Name = "additionalPropertiesEditor1";
            this.additionalPropertiesEditor1.ReadOnlyGrid = false;
            this.additionalPropertiesEditor1.Row = null;
            this.additionalPropertiesEditor1.Selected = null;
            this.additionalPropertiesEditor1.Size = new System.Drawing.Size(606, 401);
            this.additionalPropertiesEditor1.TabIndex = 0;
            // 
            // SelectAdditionalPropertiesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(606, 450);
            this.MinimumSize = new System.Drawing.Size(622, 489);
            this.Name = "SelectAdditionalPropertiesDialog";
            this.Text = "Выбор свойств";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
