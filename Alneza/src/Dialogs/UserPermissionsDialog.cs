/*
 * Shows, in a read-only dialog, which configuration chapters and fields a given user is restricted
 * on. The constructor sorts every chapter of the config into the tree's available and
 * not-available lists, using the user's chapter and field permissions. It also builds a
 * four-column row schema. Selecting a tree node binds five read-only checkboxes to that chapter's
 * permission object. It then fills the grid with one row per field that denies the user editing,
 * manual editing or viewing. currentuser and chapterFields carry state from the constructor to the
 * selection handler, and the parameterless constructor alone leaves both null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Database.Filters;

namespace Calculation.Dialogs
{
	public class UserPermissionsDialog : OKCancelDialog
	{
		private User currentuser;
		/// <summary>
		/// Schema-only chapter with no parent or part; its CreateObject yields the dynamic rows
		/// shown in the grid.
		/// </summary>
		ChapterElement chapterFields;
		private ConfigTree configTree1;
		private IxsafenPanel ixsafenPanel1;
		private Calculation.BaseControls.PropertyCheckBox propertyCheckBox3;
		private Calculation.BaseControls.PropertyCheckBox propertyCheckBox2;
		private Calculation.BaseControls.PropertyCheckBox propertyCheckBox1;
		private IxsafenGroupControl ixsafenGroupControl1;
		private IxsafenDataGridView ixsafenDataGridView1;
		private Calculation.BaseControls.PropertyCheckBox propertyCheckBox5;
		private Calculation.BaseControls.PropertyCheckBox propertyCheckBox4;
		
		#region Constructor, Destructor, Dispose
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public UserPermissionsDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();


		}

		public UserPermissionsDialog(Config config, User user)
			: this()
		{
			currentuser = user;

			BaseChapterList allChap = config.AllChapters.GetAllChapters();

			BaseChapterList allowChap = new BaseChapterList();
			BaseChapterList notAllowChap = new BaseChapterList();

			foreach (BaseChapter bc in allChap)
			{
				var perm = bc.GetPermission(currentuser);
				// allow starts true when at least one of the five chapter flags is denied; for
				// example, View, Select, Edit and Commit true with Delete false gives true.
				var allow = !(perm.View && perm.Select && perm.Edit && perm.Delete && perm.Commit);
				if (allow)
				{
					// Chapters that are not ChapterElement always end in the not-available list,
					// since the field scan below runs only for elements.
					var chapterElement = bc as ChapterElement;
					if (chapterElement != null)
					{
						// A restricted element without a Context goes back to the not-available
						// list when it has no permission entries or a single entry with no user.
						if (chapterElement.Context == null)
						{
							if (bc.Permissions.Count == 1 && bc.Permissions[0].User == null)
								allow = false;
							if (bc.Permissions.Count == 0)
								allow = false;
						}
					}
					else
						allow = false;
				}

				if (bc is ChapterElement)
				{

					var ce = (ChapterElement)bc;
					PropertyTemplateList allProps = new PropertyTemplateList();
					allProps.AddRange(ce.Properties);

					// Any field of the element or of its linked templates that denies Edit,
					// ManualEdit or View sets allow to true, overriding the chapter-level result
					// above; the text is built only to test whether it is empty.
					foreach (var pt in allProps.OrderBy(x => x.Caption))
					{
						var perm1 = pt.GetPermission(currentuser);
						string permissions = "";
						if (!perm1.Edit)
							permissions += "Редактирование; ";
						if (!perm1.ManualEdit)
							permissions += "Ручное редактирование; ";
						if (!perm1.View)
							permissions += "Просмотр; ";
						if (permissions != "")
						{
							allow = true;
						}
					}

					foreach (LinkTemplate lt in ce.ConsistedChapters)
					{
						allProps = new PropertyTemplateList();
						allProps.AddRange(lt.Properties);

						foreach (var pt in allProps.OrderBy(x => x.Caption))
						{
							var perm1 = pt.GetPermission(currentuser);
							string permissions = "";
							if (!perm1.Edit)
								permissions += "Редактирование; ";
							if (!perm1.ManualEdit)
								permissions += "Ручное редактирование; ";
							if (!perm1.View)
								permissions += "Просмотр; ";
							if (permissions != "")
							{
								allow = true;
							}
						}
					}

				}

				if (allow)
				{
					allowChap.Add(bc);
				}
				else
					notAllowChap.Add(bc);
			}

			configTree1.AvailableChapters = allowChap;
			configTree1.NotAvailableChapters = notAllowChap;

			configTree1.Config = config;

			configTree1.ExpandAll();



			// The row schema is built once here and reused for every selection, so each handler
			// call only creates objects from it.
			chapterFields = new ChapterElement();
			chapterFields.ViewIndex = 0;
			chapterFields.ObjectId = Guid.NewGuid();
			chapterFields.SetFlag(ObjectFlags.Verified);
			chapterFields.ParentChapter = null;
			chapterFields.Part = null;

			chapterFields.Properties.Add(new PropertyTemplate("ChildChapter", "Раздел") { Type = PropertyType.String });
			chapterFields.Properties.Add(new PropertyTemplate("PropertyName", "Наименование") { Type = PropertyType.String });
			chapterFields.Properties.Add(new PropertyTemplate("PropertyCaption", "Заголовок") { Type = PropertyType.String });
			chapterFields.Properties.Add(new PropertyTemplate("ObjectPermissions", "Запреты") { Type = PropertyType.String });

			chapterFields.Filter.VisibleFields.Add(new Prop("ChildChapter") { Width = 60 });
			chapterFields.Filter.VisibleFields.Add(new Prop("PropertyName") { Width = 60 });
			chapterFields.Filter.VisibleFields.Add(new Prop("PropertyCaption") { Width = 100 });
			// Column widths are fixed here; the grid shows only these four fields.
			chapterFields.Filter.VisibleFields.Add(new Prop("ObjectPermissions") { Width = 1 });

		}

		protected override void OnClosing(CancelEventArgs e)
		{
		}

		#endregion

		private void bCheckAll_Click(object sender, EventArgs e)
		{
			// Sets Checked on every node listed in AllNodes, whether available or not.
			foreach (IxsafenTreeNode node in configTree1.AllNodes)
			{
					node.Checked = true;
			}
		}

		private void bUncheckAll_Click(object sender, EventArgs e)
		{

		}

		private void configTree1_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
		{
			// Each checkbox reads the flag named by its PropName (View, Select, Edit, Delete,
			// Commit) from this permission object and cannot change it.
			var perm = configTree1.SelectedChapter.GetPermission(currentuser);
			this.propertyCheckBox1.SetObject(perm);
			this.propertyCheckBox2.SetObject(perm);
			this.propertyCheckBox3.SetObject(perm);
			this.propertyCheckBox4.SetObject(perm);
			this.propertyCheckBox5.SetObject(perm);
			ObjectBaseList list = new ObjectBaseList();
			if (configTree1.SelectedChapter is ChapterElement)
			{
				var element = (ChapterElement)configTree1.SelectedChapter;
				PropertyTemplateList allProps = new PropertyTemplateList();
				allProps.AddRange(element.Properties);

				foreach (var pt in allProps.OrderBy(x => x.Caption))
				{
					var perm1 = pt.GetPermission(currentuser);
					// Flags append in the order Edit, ManualEdit, View; a field denying Edit and
					// View gives "Редактирование; Просмотр; ", with a trailing separator.
					string permissions = "";
					if (!perm1.Edit)
						permissions += "Редактирование; ";
					if (!perm1.ManualEdit)
						permissions += "Ручное редактирование; ";
					if (!perm1.View)
						permissions += "Просмотр; ";
					if (permissions != "")
					{
						dynamic obj = chapterFields.CreateObject();
						// ChildChapter is empty for rows from both own and linked-template fields,
						// so only name and caption tell them apart; fields are sorted by caption
						// within each group.
						obj.ChildChapter = "";
						obj.PropertyName = pt.Name;
						obj.PropertyCaption = pt.Caption;
						obj.ObjectPermissions = permissions;
						list.Add(obj);
					}
				}

				foreach (LinkTemplate lt in element.ConsistedChapters)
				{
					allProps = new PropertyTemplateList();
					allProps.AddRange(lt.Properties);

					foreach (var pt in allProps.OrderBy(x => x.Caption))
					{
						var perm1 = pt.GetPermission(currentuser);
						string permissions = "";
						if (!perm1.Edit)
							permissions += "Редактирование; ";
						if (!perm1.ManualEdit)
							permissions += "Ручное редактирование; ";
						if (!perm1.View)
							permissions += "Просмотр; ";
						if (permissions != "")
						{
							dynamic obj = chapterFields.CreateObject();
							obj.ChildChapter = "";
							obj.PropertyName = pt.Name;
							obj.PropertyCaption = pt.Caption;
							obj.ObjectPermissions = permissions;
							list.Add(obj);
						}
					}
				}
			}

			// Assigned even when empty, so selecting a non-element chapter clears the previous
			// rows.
			ixsafenDataGridView1.RowSource = list;

		}

		#region Windows Form Designer generated code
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
		/// <summary>
		/// panel1 and okCancelBar come from the base dialog. The tree fills the space left of the
		/// 690-pixel group docked right, below the 36-pixel top panel. The grid sits beneath the
		/// five checkboxes.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.configTree1 = new Calculation.Controls.ConfigTree();
			this.ixsafenGroupControl1 = new Calculation.BaseControls.IxsafenGroupControl();
			this.ixsafenDataGridView1 = new Calculation.Controls.IxsafenDataGridView();
			this.propertyCheckBox5 = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBox4 = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBox1 = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBox2 = new Calculation.BaseControls.PropertyCheckBox();
			this.propertyCheckBox3 = new Calculation.BaseControls.PropertyCheckBox();
			this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
			((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl1)).BeginInit();
			this.ixsafenGroupControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenDataGridView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox5.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox4.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox1.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox2.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox3.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.configTree1);
			this.panel1.Controls.Add(this.ixsafenGroupControl1);
			this.panel1.Controls.Add(this.ixsafenPanel1);
			this.panel1.Size = new System.Drawing.Size(1100, 712);
			// 
			// okCancelBar
			// 
			this.okCancelBar.Location = new System.Drawing.Point(0, 712);
			this.okCancelBar.Size = new System.Drawing.Size(1100, 49);
			// 
			// configTree1
			// 
			this.configTree1.AutoScroll = true;
			this.configTree1.AvailableChapters = null;
			this.configTree1.CheckChild = false;
			this.configTree1.Config = null;
			this.configTree1.CreateSubchapters = true;
			this.configTree1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.configTree1.EnableDragDrop = false;
			this.configTree1.HotTracking = true;
			this.configTree1.ImageIndex = 0;
			this.configTree1.ImageKey = "";
			this.configTree1.Indent = 19;
			this.configTree1.LineColor = System.Drawing.Color.Black;
			this.configTree1.Location = new System.Drawing.Point(0, 36);
			this.configTree1.MultiSelect = false;
			this.configTree1.Name = "configTree1";
			this.configTree1.NotAvailableChapters = null;
			this.configTree1.SelectedChapter = null;
			this.configTree1.ShowChapterName = false;
			this.configTree1.ShowCheckBoxes = true;
			this.configTree1.ShowChildChapterElements = true;
			this.configTree1.ShowLines = true;
			this.configTree1.ShowNodeToolTips = true;
			this.configTree1.ShowPlusMinus = true;
			this.configTree1.ShowSelections = true;
			this.configTree1.Size = new System.Drawing.Size(410, 676);
			this.configTree1.TabIndex = 0;
			this.configTree1.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.configTree1_AfterSelect);
			// 
			// ixsafenGroupControl1
			// 
			this.ixsafenGroupControl1.Controls.Add(this.ixsafenDataGridView1);
			this.ixsafenGroupControl1.Controls.Add(this.propertyCheckBox5);
			this.ixsafenGroupControl1.Controls.Add(this.propertyCheckBox4);
			this.ixsafenGroupControl1.Controls.Add(this.propertyCheckBox1);
			this.ixsafenGroupControl1.Controls.Add(this.propertyCheckBox2);
			this.ixsafenGroupControl1.Controls.Add(this.propertyCheckBox3);
			this.ixsafenGroupControl1.Dock = System.Windows.Forms.DockStyle.Right;
			this.ixsafenGroupControl1.Location = new System.Drawing.Point(410, 36);
			this.ixsafenGroupControl1.Name = "ixsafenGroupControl1";
			this.ixsafenGroupControl1.Size = new System.Drawing.Size(690, 676);
			this.ixsafenGroupControl1.TabIndex = 5;
			this.ixsafenGroupControl1.Text = "Разрешения";
			// 
			// ixsafenDataGridView1
			// 
			this.ixsafenDataGridView1.AddMode = false;
			this.ixsafenDataGridView1.CanFilterRows = true;
			this.ixsafenDataGridView1.Chapter = null;
			this.ixsafenDataGridView1.EnableEditing = false;
			this.ixsafenDataGridView1.Location = new System.Drawing.Point(5, 224);
			this.ixsafenDataGridView1.MultiSelect = true;
			this.ixsafenDataGridView1.Name = "ixsafenDataGridView1";
			this.ixsafenDataGridView1.NeedCreateGridRowSource = false;
			this.ixsafenDataGridView1.OpenCardForAllSelected = false;
			this.ixsafenDataGridView1.OpenCardModal = true;
			this.ixsafenDataGridView1.PlainGrid = false;
			this.ixsafenDataGridView1.ShowActualVersions = false;
			this.ixsafenDataGridView1.ShowBaseVersions = false;
			this.ixsafenDataGridView1.ShowCheckBoxes = false;
			this.ixsafenDataGridView1.ShowCreateDialog = true;
			this.ixsafenDataGridView1.ShowHaveParent = false;
			this.ixsafenDataGridView1.ShowNonActualVersions = true;
			this.ixsafenDataGridView1.ShowStatus = true;
			this.ixsafenDataGridView1.ShowToolbar = false;
			this.ixsafenDataGridView1.Size = new System.Drawing.Size(682, 446);
			this.ixsafenDataGridView1.TabIndex = 5;
			this.ixsafenDataGridView1.UseCachedObject = false;
			this.ixsafenDataGridView1.UseCachedRows = true;
			this.ixsafenDataGridView1.VisibleCommands = Calculation.Controls.VisibleDataControlCommandEnum.None;
			this.ixsafenDataGridView1.СompareChapters = Calculation.Controls.CompareChaptersEnum.None;
			// 
			// propertyCheckBox5
			// 
			this.propertyCheckBox5.Location = new System.Drawing.Point(5, 123);
			this.propertyCheckBox5.Name = "propertyCheckBox5";
			this.propertyCheckBox5.PropCaption = null;
			this.propertyCheckBox5.Properties.Caption = "propertyCheckBox4";
			this.propertyCheckBox5.Properties.ReadOnly = true;
			this.propertyCheckBox5.PropName = "Commit";
			this.propertyCheckBox5.Size = new System.Drawing.Size(286, 19);
			this.propertyCheckBox5.TabIndex = 4;
			// 
			// propertyCheckBox4
			// 
			this.propertyCheckBox4.Location = new System.Drawing.Point(6, 98);
			this.propertyCheckBox4.Name = "propertyCheckBox4";
			this.propertyCheckBox4.PropCaption = null;
			this.propertyCheckBox4.Properties.Caption = "propertyCheckBox4";
			this.propertyCheckBox4.Properties.ReadOnly = true;
			this.propertyCheckBox4.PropName = "Delete";
			this.propertyCheckBox4.Size = new System.Drawing.Size(286, 19);
			this.propertyCheckBox4.TabIndex = 4;
			// 
			// propertyCheckBox1
			// 
			this.propertyCheckBox1.Location = new System.Drawing.Point(5, 23);
			this.propertyCheckBox1.Name = "propertyCheckBox1";
			this.propertyCheckBox1.PropCaption = null;
			this.propertyCheckBox1.Properties.Caption = "propertyCheckBox1";
			this.propertyCheckBox1.Properties.ReadOnly = true;
			this.propertyCheckBox1.PropName = "View";
			this.propertyCheckBox1.Size = new System.Drawing.Size(286, 19);
			this.propertyCheckBox1.TabIndex = 1;
			// 
			// propertyCheckBox2
			// 
			this.propertyCheckBox2.Location = new System.Drawing.Point(5, 48);
			this.propertyCheckBox2.Name = "propertyCheckBox2";
			this.propertyCheckBox2.PropCaption = null;
			this.propertyCheckBox2.Properties.Caption = "propertyCheckBox2";
			this.propertyCheckBox2.Properties.ReadOnly = true;
			this.propertyCheckBox2.PropName = "Select";
			this.propertyCheckBox2.Size = new System.Drawing.Size(286, 19);
			this.propertyCheckBox2.TabIndex = 2;
			// 
			// propertyCheckBox3
			// 
			this.propertyCheckBox3.Location = new System.Drawing.Point(5, 73);
			this.propertyCheckBox3.Name = "propertyCheckBox3";
			this.propertyCheckBox3.PropCaption = null;
			this.propertyCheckBox3.Properties.Caption = "propertyCheckBox3";
			this.propertyCheckBox3.Properties.ReadOnly = true;
			this.propertyCheckBox3.PropName = "Edit";
			this.propertyCheckBox3.Size = new System.Drawing.Size(286, 19);
			this.propertyCheckBox3.TabIndex = 3;
			// 
			// ixsafenPanel1
			// 
			this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.ixsafenPanel1.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPanel1.Name = "ixsafenPanel1";
			this.ixsafenPanel1.Size = new System.Drawing.Size(1100, 36);
			this.ixsafenPanel1.TabIndex = 4;
			// 
			// UserPermissionsDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(1100, 761);
			this.Name = "UserPermissionsDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Разрешения";
			((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl1)).EndInit();
			this.ixsafenGroupControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenDataGridView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox5.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox4.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox1.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox2.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox3.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
