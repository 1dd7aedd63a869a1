using System;
using System.Collections;
using System.Windows.Forms;
using Calculation.BaseControls;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Dialog that lets the user pick one item of a list; a double click confirms.
	/// </summary>
	public class ListSelectDialog : OKCancelDialog
	{
		private ListBox listItems;

		public ListSelectDialog(ICollection values, object selected)
		{
			InitializeComponent();
			foreach (object item in values)
				if (item != null)
					listItems.Items.Add(item);
			listItems.SelectedItem = selected;
		}

		public object SelectedItem
		{
			get { return listItems.SelectedItem; }
		}

		private void listItems_DoubleClick(object sender, EventArgs e)
		{
			if (listItems.SelectedItem != null)
				DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.listItems = new System.Windows.Forms.ListBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.listItems);
			// 
			// listItems
			// 
			this.listItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listItems.Name = "listItems";
			this.listItems.TabIndex = 0;
			this.listItems.DoubleClick += new System.EventHandler(this.listItems_DoubleClick);
			// 
			// ListSelectDialog
			// 
			this.ClientSize = new System.Drawing.Size(292, 403);
			this.Name = "ListSelectDialog";
			this.Text = "Выбор";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
