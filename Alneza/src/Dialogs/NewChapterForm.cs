using System;
using System.ComponentModel;
using System.Windows.Forms;

using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Dialogs
{
	/// <summary>
	/// Asks for the name and caption of a new folder of the configuration.
	/// </summary>
	public class NewChapterForm : Calculation.BaseControls.OKCancelDialog
	{
		private IxsafenLabel lType;
		private IxsafenLabel lCaption;
		private IxsafenTextBox tType;
		private IxsafenTextBox tCaption;

		public NewChapterForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The folder made from the entered values; valid after OK.
		/// </summary>
		public BaseChapter NewChapter
		{
			get { return new FolderChapter(null, tType.Text, tCaption.Text); }
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (DialogResult == DialogResult.OK && (tType.Text == "" || tCaption.Text == ""))
			{
				global::Service.IxsafenMessage.ShowError("Не задано имя или заголовок");
				e.Cancel = true;
				return;
			}
			base.OnClosing(e);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.lType = new Calculation.BaseControls.IxsafenLabel();
			this.lCaption = new Calculation.BaseControls.IxsafenLabel();
			this.tType = new Calculation.BaseControls.IxsafenTextBox();
			this.tCaption = new Calculation.BaseControls.IxsafenTextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.tCaption);
			this.panel1.Controls.Add(this.lCaption);
			this.panel1.Controls.Add(this.tType);
			this.panel1.Controls.Add(this.lType);
			this.panel1.Size = new System.Drawing.Size(300, 80);
			// 
			// okCancelBar
			// 
			this.okCancelBar.SetDefaultButtons = true;
			this.okCancelBar.Size = new System.Drawing.Size(300, 49);
			// 
			// lType
			// 
			this.lType.Location = new System.Drawing.Point(12, 15);
			this.lType.Name = "lType";
			this.lType.Size = new System.Drawing.Size(90, 20);
			this.lType.Text = "Имя";
			// 
			// tType
			// 
			this.tType.Location = new System.Drawing.Point(108, 12);
			this.tType.Name = "tType";
			this.tType.Size = new System.Drawing.Size(180, 20);
			this.tType.TabIndex = 0;
			// 
			// lCaption
			// 
			this.lCaption.Location = new System.Drawing.Point(12, 45);
			this.lCaption.Name = "lCaption";
			this.lCaption.Size = new System.Drawing.Size(90, 20);
			this.lCaption.Text = "Заголовок";
			// 
			// tCaption
			// 
			this.tCaption.Location = new System.Drawing.Point(108, 42);
			this.tCaption.Name = "tCaption";
			this.tCaption.Size = new System.Drawing.Size(180, 20);
			this.tCaption.TabIndex = 1;
			// 
			// NewChapterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(300, 129);
			this.Name = "NewChapterForm";
			this.Text = "Новая папка";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
