using System.Windows.Forms;
using Calculation.BaseControls;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Dialog with a multi-line text box for a formula or a script.
	/// </summary>
	public class FormulaEditorDialog : OKCancelDialog
	{
		private TextBox textScript;

		public FormulaEditorDialog()
		{
			InitializeComponent();
		}

		public string Script
		{
			get { return textScript.Text; }
			set { textScript.Text = value; }
		}

		private void InitializeComponent()
		{
			this.textScript = new System.Windows.Forms.TextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.textScript);
			// 
			// textScript
			// 
			this.textScript.AcceptsReturn = true;
			this.textScript.AcceptsTab = true;
			this.textScript.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textScript.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F);
			this.textScript.Multiline = true;
			this.textScript.Name = "textScript";
			this.textScript.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textScript.TabIndex = 0;
			this.textScript.WordWrap = false;
			// 
			// FormulaEditorDialog
			// 
			this.ClientSize = new System.Drawing.Size(600, 400);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			this.Name = "FormulaEditorDialog";
			this.Text = "Формула";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
