using System;
using System.ComponentModel;
using System.Windows.Forms;

using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Forms;

namespace Calculation.Dialogs
{
	/// <summary>
	/// Puts the chapters checked in the list into the briefcase, with the part first.
	/// </summary>
	public class ExportChaptersDialog : Calculation.BaseControls.OKCancelDialog
	{
		private Config config;
		private IxsafenCheckedListbox chaptersList;

		public ExportChaptersDialog(Config config)
		{
			InitializeComponent();
			this.config = config;
			foreach (BaseChapter chap in config.AllChapters.GetAllChapters())
				chaptersList.Items.Add(chap);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
			{
				DBObjectList briefcase = new DBObjectList();
				briefcase.Add(config.Part);
				foreach (BaseChapter chap in chaptersList.CheckedItems)
					briefcase.Add(chap);
				BriefcaseManager.Instance.Add(briefcase);
			}
			base.OnClosing(e);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.chaptersList = new Calculation.BaseControls.IxsafenCheckedListbox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.chaptersList);
			this.panel1.Size = new System.Drawing.Size(400, 360);
			// 
			// okCancelBar
			// 
			this.okCancelBar.Size = new System.Drawing.Size(400, 49);
			// 
			// chaptersList
			// 
			this.chaptersList.CheckOnClick = true;
			this.chaptersList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chaptersList.Name = "chaptersList";
			this.chaptersList.TabIndex = 0;
			// 
			// ExportChaptersDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(400, 409);
			this.Name = "ExportChaptersDialog";
			this.Text = "Разделы в портфель";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
