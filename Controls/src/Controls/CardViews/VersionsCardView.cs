/*
 * Presents a card tab that lists the stored versions of one object in a grid, newest first. The
 * view shows only for a single non-deleted, non-cached object. ShowView then loads the containers
 * that share that object's product and part and binds them to the grid. The VersionOpenCard
 * command is offered and enabled only while exactly one grid row is selected, and running it opens
 * that row in a new CardForm.
 */
using Calculation.Controls.Dialogs;
using Calculation.Controls.Service;
using Calculation.Database;
using Calculation.Interfaces;
using DevExpress.XtraTab;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Calculation.Controls.CardViews
{
	public class VersionsCardView : BaseCardView
	{

		private IxsafenDataGridView Grid;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Paint styles are set and InitializeComponent runs, creating Grid, only when init is
		/// true; Order is set in both cases.
		/// </summary>
		public VersionsCardView(Card card, ObjectBaseList obj, bool init) : base(card, obj, init)
		{
			if (init)
			{

				this.SetStyle(ControlStyles.UserPaint, true);
				this.SetStyle(ControlStyles.DoubleBuffer, true);
				this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				this.SetStyle(ControlStyles.UserPaint, true);
				InitializeComponent();

			}

			Order = 60;
		}


		public VersionsCardView()
		{
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		/// <summary>
		/// Returns true only for exactly one object that is not deleted and not served from the
		/// card's cache; a null list, an empty list or several objects hide the view.
		/// </summary>
		protected override bool CanShowView()
		{
			if (card.UseCachedObject) return false;

			if (Objects == null || Objects.Count > 1)
				return false;

			if (Objects.Count == 1 && Objects[0].Deleted == false)
				return true;

			return false;
		}

		public override void ShowView()
		{
			base.ShowView();


			List<FieldCondition> fieldList = new List<FieldCondition>();
			// Versions are rows whose ParentId equals the object's ProductId and whose PartId
			// equals its part's id; the first condition takes LogicalOperators.None because
			// nothing precedes it.
			fieldList.Add(new FieldCondition(Fields.ParentId, LogicalOperators.None, RelationalOperators.EqualTo, Objects[0].ProductId));
			fieldList.Add(new FieldCondition(Fields.PartId, LogicalOperators.And, RelationalOperators.EqualTo, Objects[0].Part.Id));

			List<PropertyCondition> propertyList = new List<PropertyCondition>();

			List<SortCondition> sortList = new List<SortCondition>();
			sortList.Add(new SortCondition(Fields.CreationTime, SortOrders.Descending));

			Query query = new Query(fieldList.ToArray(), propertyList.ToArray(), sortList.ToArray(), ObjectType.Container);
			// Chapter guid and part id are taken from the object's chapter, not from the object
			// itself.
			query.ChapterGuid = Objects[0].Chapter.IChapter.ProductId;
			query.PartId = Objects[0].Chapter.IChapter.PartId;
			ObjectBaseList objects = DatabaseHelper.Connector.LoadRows(query);
			Grid.RowSource = objects;

		}

		public override string ToString()
		{
			return "Версии";
		}

		public override bool CanShowInContextMenu(ICommand sender)
		{
			string command = sender.CommandName;

			switch (command)
			{
				case "VersionOpenCard":
					return Grid.Selected.Count == 1;

				default: return false;
			}
		}

		public override bool Status(ICommand sender)
		{
			string command = sender.CommandName;
			switch (command)
			{
				case "VersionOpenCard":
					sender.Enabled = Grid.Selected.Count == 1;
					return true;
			}

			return false;
		}

		public override bool Execute(ICommand sender)
		{
			string command = sender.CommandName;

			switch (command)
			{
				case "VersionOpenCard":
					// Status and CanShowInContextMenu allow this command only with a single
					// selection, so index 0 is the selected row.
					DBObject item = Grid.Selected[0];
					CardForm card = new CardForm();
					card.CurrentObject = item;
					card.Show();
					return true;
			}

			return false;
		}

		private void Grid_SelectionChanged(object sender, EventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.Grid = new IxsafenDataGridView();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
			this.SuspendLayout();
			// 
			// Grid
			// 
			this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Grid.Location = new System.Drawing.Point(0, 0);
			this.Grid.MultiSelect = false;
			this.Grid.Name = "Grid";
			this.Grid.Size = new System.Drawing.Size(644, 350);
			this.Grid.TabIndex = 4;
			this.Grid.SelectionChanged += new System.EventHandler(this.Grid_SelectionChanged);
			// 
			// ApplicabilityCardView
			// 
			this.Controls.Add(this.Grid);
			this.Name = "ApplicabilityCardView";
			this.Size = new System.Drawing.Size(644, 350);
			((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
