/*
 * Modal form that shows the additional-property editor for one database row with its grid
 * editable. The editor fills the form above a bottom panel whose single Close button ends the
 * dialog with OK. Execute hands the row to the editor and blocks until the form closes; nothing is
 * read back from the editor here.
 */
namespace Calculation.Controls.Dialogs
{
	using Calculation.BaseControls;
	using Controls.FormsDesigner.SystemControls;
	using Database;

	/// <summary>
	/// Диалог выбора свойств.
	/// </summary>
	public class AdditionalPropertiesDialog : BaseIxsafenForm
	{
		private System.ComponentModel.IContainer components = null;
		private AdditionalPropertiesEditor additionalPropertyEditor1;
		private IxsafenPanel ixsafenPanel1;
		private Calculation.BaseControls.IxsafenButton ixsafenButton1;

		public AdditionalPropertiesDialog()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Выполняет.
		/// </summary>
		/// <param name="row">Строка.</param>
		public void Execute(Row row)
		{
			// Set on every call so the shared editor is editable again even if it was switched to
			// read-only since the designer set it.
			additionalPropertyEditor1.ReadOnlyGrid = false;
			additionalPropertyEditor1.Row = row;
			// The dialog result is ignored; the Close button's OK result only ends the modal loop.
			ShowDialog();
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
			this.additionalPropertyEditor1 = new Calculation.Controls.FormsDesigner.SystemControls.AdditionalPropertiesEditor();
			this.ixsafenPanel1 = new IxsafenPanel();
			this.ixsafenButton1 = new Calculation.BaseControls.IxsafenButton();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
			this.ixsafenPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// additionalPropertyEditor1
			// 
			this.additionalPropertyEditor1.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
			this.additionalPropertyEditor1.Appearance.Options.UseBackColor = true;
			this.additionalPropertyEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.additionalPropertyEditor1.Location = new System.Drawing.Point(0, 0);
			this.additionalPropertyEditor1.Name = "additionalPropertyEditor1";
			this.additionalPropertyEditor1.ReadOnlyGrid = false;
			this.additionalPropertyEditor1.Row = null;
			this.additionalPropertyEditor1.Selected = null;
			this.additionalPropertyEditor1.Size = new System.Drawing.Size(1043, 415);
			this.additionalPropertyEditor1.TabIndex = 0;
			// 
			// ixsafenPanel1
			// 
			this.ixsafenPanel1.Controls.Add(this.ixsafenButton1);
			this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ixsafenPanel1.Location = new System.Drawing.Point(0, 415);
			this.ixsafenPanel1.Name = "ixsafenPanel1";
			this.ixsafenPanel1.Size = new System.Drawing.Size(1043, 54);
			this.ixsafenPanel1.TabIndex = 1;
			// 
			// ixsafenButton1
			// 
			this.ixsafenButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ixsafenButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ixsafenButton1.Location = new System.Drawing.Point(956, 19);
			this.ixsafenButton1.Name = "ixsafenButton1";
			this.ixsafenButton1.Size = new System.Drawing.Size(75, 23);
			this.ixsafenButton1.TabIndex = 0;
			this.ixsafenButton1.Text = "Закрыть";
			// 
			// AdditionalPropertiesDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1043, 469);
			this.Controls.Add(this.additionalPropertyEditor1);
			this.Controls.Add(this.ixsafenPanel1);
			this.MinimumSize = new System.Drawing.Size(622, 489);
			this.Name = "AdditionalPropertiesDialog";
			this.Text = "Редактор свойств";
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
			this.ixsafenPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
