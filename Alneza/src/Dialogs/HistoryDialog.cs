/*
 * Shows the change history of one object. A grid lists the calculation and normative rows loaded
 * for the object's product, part and chapter, and a card below it shows the selected rows. The
 * constructor builds the controls and, outside design mode, stores the object and calls InitDialog
 * to load and sort the rows. After that, the grid's SelectionChanged handler passes the selection
 * to the card.
 */
using Calculation.Controls;
using Calculation.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;


namespace Calculation.Dialogs
{
    /// <summary>
    /// Окно просмотра истории изменений объекта
    /// </summary>
    public class HistoryDialog : BaseForm
    {
		private ObjectBase Object;
        private IxsafenPanel ixsafenPanel1;
        private IxsafenPanel ixsafenPanel2;
        private IxsafenDataGridView ixsafenDataGridView;
        private IxsafenPanel ixsafenPanel3;
        private ObjectBaseList rows;

		private System.ComponentModel.IContainer components = null;

		private Card card;

        public HistoryDialog(ObjectBase obj)
        {
            InitializeComponent();
            if (!DesignMode)
            {
                Object = obj;
                InitDialog();
            }
        }


        private void InitDialog()
        {
            ixsafenDataGridView.ShowToolbar = false;
            ixsafenDataGridView.NeedCreateGridRowSource = false;
            ixsafenDataGridView.PlainGrid = true;

			rows = new ObjectBaseList();

			// Both loads pass the same product, part and chapter with Guid.Empty and 0 and differ
			// only in object type; Object.Part is dereferenced here, so it must not be null.
			ObjectBaseList l1 = DatabaseHelper.Connector.LoadRows(Object.ProductId,
				Guid.Empty,
				Object.Part.Id,
				0,
				ObjectType.Calculation, Object.Chapter);
			ObjectBaseList l2 = DatabaseHelper.Connector.LoadRows(Object.ProductId,
				Guid.Empty,
				Object.Part.Id,
				0,
				ObjectType.Normative, Object.Chapter);
			// Normative rows are appended after calculation rows, and the sort by change time then
			// interleaves both kinds in ascending order.
			l1.AddRange(l2);
			l1.Sort(new global::Database.Comparers.ChangedTimeComparer(ListSortDirection.Ascending));

			// The grid's comparer also orders ascending by ChangedTime, matching the order of the
			// list it is given.
			ixsafenDataGridView.Comparer = new ObjectsGridViewComparer(ListSortDirection.Ascending, Fields.ChangedTime.ToString(), false);
			ixsafenDataGridView.RowSource = l1;
        }

        private void ixsafenDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Exactly one selected row becomes the card's current object; zero or several rows are
            // wrapped in a new ObjectBaseList instead.
            if (ixsafenDataGridView.Selected.Count == 1)
                card.CurrentObj = ixsafenDataGridView.Selected[0] as ObjectBase;
            else
                card.CurrentObjects = new ObjectBaseList(ixsafenDataGridView.Selected);
        }

    
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
				{
                    components.Dispose();
                }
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryDialog));
			this.ixsafenPanel3 = new Calculation.Controls.IxsafenPanel();
			this.card = new Calculation.Controls.Card();
			this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
			this.ixsafenDataGridView = new Calculation.Controls.IxsafenDataGridView();
			this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
			this.ixsafenPanel3.BeginInit();
			this.ixsafenPanel3.SuspendLayout();
			this.ixsafenPanel2.BeginInit();
			this.ixsafenPanel2.SuspendLayout();
			this.ixsafenDataGridView.BeginInit();
			this.ixsafenPanel1.BeginInit();
			this.SuspendLayout();
			// 
			// ixsafenPanel3
			// 
			this.ixsafenPanel3.Controls.Add(this.card);
			this.ixsafenPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenPanel3.Location = new System.Drawing.Point(0, 181);
			this.ixsafenPanel3.Name = "ixsafenPanel3";
			this.ixsafenPanel3.Size = new System.Drawing.Size(687, 266);
			this.ixsafenPanel3.TabIndex = 2;
			// 
			// card
			// 
			this.card.Dock = System.Windows.Forms.DockStyle.Fill;
			this.card.Location = new System.Drawing.Point(0, 0);
			this.card.Name = "card";
			this.card.Size = new System.Drawing.Size(687, 266);
			this.card.TabIndex = 0;
			// 
			// ixsafenPanel2
			// 
			this.ixsafenPanel2.Controls.Add(this.ixsafenDataGridView);
			this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPanel2.Name = "ixsafenPanel2";
			this.ixsafenPanel2.Size = new System.Drawing.Size(687, 181);
			this.ixsafenPanel2.TabIndex = 1;
			// 
			// ixsafenDataGridView
			// 
			this.ixsafenDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenDataGridView.Location = new System.Drawing.Point(0, 0);
			this.ixsafenDataGridView.Name = "ixsafenDataGridView";
			this.ixsafenDataGridView.RowSource = null;
			this.ixsafenDataGridView.PlainGrid = true;
			this.ixsafenDataGridView.Size = new System.Drawing.Size(687, 181);
			this.ixsafenDataGridView.TabIndex = 0;
			this.ixsafenDataGridView.SelectionChanged += new System.EventHandler(this.ixsafenDataGridView_SelectionChanged);
			// 
			// ixsafenPanel1
			// 
			this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ixsafenPanel1.Location = new System.Drawing.Point(0, 447);
			this.ixsafenPanel1.Name = "ixsafenPanel1";
			this.ixsafenPanel1.Size = new System.Drawing.Size(687, 38);
			this.ixsafenPanel1.TabIndex = 0;
			// 
			// HistoryDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(687, 485);
			this.Controls.Add(this.ixsafenPanel3);
			this.Controls.Add(this.ixsafenPanel2);
			this.Controls.Add(this.ixsafenPanel1);
			this.Name = "HistoryDialog";
			this.Text = "История изменений";
			this.ixsafenPanel3.EndInit();
			this.ixsafenPanel3.ResumeLayout(false);
			this.ixsafenPanel2.EndInit();
			this.ixsafenPanel2.ResumeLayout(false);
			this.ixsafenDataGridView.EndInit();
			this.ixsafenPanel1.EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
