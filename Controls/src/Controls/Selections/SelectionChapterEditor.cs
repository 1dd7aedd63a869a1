/*
 * Shows a modal dialog for editing a SelectionChapter across three pages: a property grid (index
 * 0), a condition editor view (index 1) and a grid of linked items (index 2). The Chapter setter
 * binds one chapter to all three pages. The toolbar commands added in the constructor are routed
 * by name through the Status and Execute overrides, which branch on the current page index. Adding
 * items creates SelectionLink objects on the chapter and appends their rows to the grid, while
 * removing items marks their links Deleted. Chapter must be set before any command status is asked
 * for, because Status reads Chapter.ParentChapter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.BaseControls;
using Calculation.Database;
using Service;

namespace Controls.Selections
{
	public class SelectionChapterEditor : Calculation.Controls.BaseForm
	{
		/// <summary>
		/// The single chapter shared by the property grid, the condition view and the item grid; it
		/// is assigned only through the Chapter setter.
		/// </summary>
		private Calculation.Database.SelectionChapter chap;
		private Calculation.BaseControls.OKCancelBar okCancelBar1;
		private Calculation.Controls.IxsafenNavigator ixsafenNavigator1;
		private Calculation.Controls.IxsafenTabPage alnezaPage1;
		private Calculation.Controls.IxsafenTabPage alnezaPage2;
		private SelectionEditorView selectionEditorView;
		private Calculation.Controls.IxsafenPropertyGrid ixsafenPropertyGrid1;
		private Calculation.Controls.IxsafenTabPage pageElems;
		private Calculation.Controls.IxsafenDataGridView gridItems;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public SelectionChapterEditor()
		{
			InitializeComponent();
			if(!DesignMode)
			{
				// Opens on the properties page, whatever index the designer stored.
				ixsafenNavigator1.SelectedIndex=0;
				DevExpress.XtraBars.Bar toolStripTools=AddToolStrip("Tools","Tools",new Point(0,0));
				// Commands are registered with this form as handler, so each name here must match
				// a case label in Status and Execute below.
				Command cmd=AddCommand("AddElement","Добавить",ImageLoader.LoadImage("element_add.png"),false,null,true,null,true,toolStripTools,this);
				cmd=AddCommand("RemoveElement","Удалить",ImageLoader.LoadImage("element_delete.png"),false,null,true,null,true,toolStripTools,this);
				cmd=AddCommand("AddFromExcel","Добавить из Excel",ImageLoader.LoadImage("Import-Excel.png"),false,null,true,null,true,toolStripTools,this);
				mainMenu.Visible=false;
			}
		}
	
		/// <summary>
		/// The part argument is not used.
		/// </summary>
		public static DialogResult Execute(Calculation.Database.Part part, Calculation.Database.SelectionChapter chap)
		{
			// OnClosed runs before ShowDialog returns, so on OK the conditions are already built
			// when the result reaches the caller.
			using(SelectionChapterEditor frm=new SelectionChapterEditor())
			{
				frm.Chapter=chap;
				return frm.ShowDialog();
			}
		}

		/// <summary>
		/// Indexes follow the TabPages order set in InitializeComponent: 0 is the properties page,
		/// 1 is the conditions page and 2 is the items page.
		/// </summary>
		public int SelPage
		{
			get
			{
				return ixsafenNavigator1.SelectedIndex;
			}
		}

		public Calculation.Database.SelectionChapter Chapter
		{
			get
			{
				return chap;
			}
			set
			{
				// A null value throws at the next line, so callers must pass a chapter.
				chap=value;
				// Links are cleared when the chapter is attached, so later Chapter.Links calls
				// depend on the getter to reload them.
				chap.Links=null;
				ixsafenPropertyGrid1.SelectedObject=chap;
				selectionEditorView.Chapter=chap;
				// The grid is bound to the chapter's Selection collection itself, so rows added by
				// AddLinks go into that collection until RemoveElement replaces the row source.
				gridItems.RowSource=chap.Selection;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// Conditions are built from the view only when the dialog closes with OK; Cancel
			// leaves them unchanged.
			if(DialogResult==DialogResult.OK)
			{
				ApplyChanges();
			}
			base.OnClosed (e);
		}

		public void ApplyChanges()
		{
			selectionEditorView.CreateConditions();
		}

		/// <summary>
		/// Handled commands report their state through sender.Enabled and sender.Visible and return
		/// true; other names fall through to the base form.
		/// </summary>
		public override bool Status(Calculation.Interfaces.ICommand sender)
		{
			string name=sender.CommandName;
			bool en=false;
			bool st=false;
			switch(name)
			{
				case "AddFromExcel":
				{
					st=true;
					en=true;
					// Import is offered only on the items page and only when the parent chapter is
					// a ChapterElement, since codes are resolved through that element.
					sender.Enabled=SelPage==2 && Chapter.ParentChapter is ChapterElement;
					sender.Visible=sender.Enabled;
					break;
				}
				case "AddElement":
				{
					st=true;
					en=true;
					// Page index 1 edits conditions, 2 edits linked items; page 0 has no add or
					// remove.
					sender.Enabled=SelPage==1 || SelPage==2;
					sender.Visible=st;
					break;
				}
				case "RemoveElement":
				{
					st=true;
					en=SelPage==1 || SelPage==2;
					sender.Enabled=en;
					sender.Visible=st;
					break;
				}
				default:
				{
					return base.Status (sender);
				}
			}
			return true;
		}

		/// <summary>
		/// On page 0 both AddElement and RemoveElement do nothing but still return true, so the
		/// command counts as handled.
		/// </summary>
		public override bool Execute(Calculation.Interfaces.ICommand sender)
		{
			string name=sender.CommandName;
			switch(name)
			{
				case "AddElement":
				{
					if(SelPage==1) selectionEditorView.AddANDElement(false);
					if(SelPage==2)
					{
						bool cont=true;
						LinkDialog frm=new LinkDialog(Chapter.ParentChapter,DateTime.MaxValue);
						frm.ShowAdd=true;
						while(cont)
						{
							DialogResult res=frm.ShowDialog(this);
							// Retry adds the picked rows and reopens the same chooser, so the user
							// can add in batches; OK adds and stops; any other result stops
							// without adding.
							if(res==DialogResult.OK || res==DialogResult.Retry)
							{
								AddLinks(frm.SelectedRows);
								if(res==DialogResult.OK) cont=false;
							}
							else
								cont=false;
						}
					}
					break;
				}
				case "RemoveElement":
				{
					if(SelPage==1) selectionEditorView.RemoveElement();
					if(SelPage==2)
					{
						// Rows are removed from a copy of the current row source, so after the
						// first removal the grid no longer shows chap.Selection and later adds go
						// into the copy.
						DBObjectList list=new DBObjectList();
						list.AddRange(gridItems.RowSource);
						foreach(DBObject item in gridItems.Selected)
						{
							// Links are matched to the selected row by its ObjectId; every
							// matching link is marked, not just the first.
							LinkList links=Chapter.Links.FindByChildRowId(item.ObjectId);
							foreach(BaseLink link in links)
							{
								link.Deleted=true;
							}
							// Removed items only get their links marked Deleted here; the grid is
							// rebuilt from a copy so the original row source is left untouched.
							list.Remove(item);
						}
						gridItems.RowSource=list;
					}
					break;
				}
				case "AddFromExcel":
				{
					if(SelPage==2)
					{
						OpenFileDialog dlg=new OpenFileDialog();
						dlg.Filter="\"Файлы Excel\"|*.xlsx";
						dlg.ValidateNames=false;
						ChapterElement el=Chapter.ParentChapter as ChapterElement;
						// If the parent element has no Code property, the command does nothing and
						// shows no message.
						if(el.Properties["Code"]!=null)
						{
							if(dlg.ShowDialog()==DialogResult.OK)
							{
								using(OfficeOpenXml.ExcelPackage epkg=new OfficeOpenXml.ExcelPackage(new FileInfo(dlg.FileName)))
								{
								// EPPlus 4 and earlier number worksheets from 1, so this takes the
								// first sheet; with a zero-based EPPlus it would take the second.
								OfficeOpenXml.ExcelWorksheet sheet=epkg.Workbook.Worksheets[1];
								int row=1;
								DBObjectList list=new DBObjectList();
								// Reading starts at row 1, so a header cell is also looked up as a
								// code; a code with no matching row is skipped without notice.
								for(int r=row;sheet.Dimension!=null && r<=sheet.Dimension.End.Row;r++)
								{
									// Only column A is read, using the cell's displayed text. For
									// example, column values "A1", blank and "B2" look up A1 and
									// B2 and skip the blank row.
									OfficeOpenXml.ExcelRange cell=sheet.Cells[r,1,r,1];
									string code=cell.Text;
									if(!String.IsNullOrWhiteSpace(code))
									{
										// A lookup result that is not a Row becomes null through
										// the cast and is treated as not found.
										Row idRow=el.GetLastRow("Code",code,IxsafenDateTime.CurrentTime) as Row;
										if(idRow!=null)
										{
											list.Add(idRow);
										}
									}
								} // for(int r=row;r<=sheet.Dimension.End.Row;r++)
								AddLinks(list);
								}
							}
						}
					}
					break;
				}
				default:
				{
					return base.Execute (sender);
				}
			}
			return true;
		}

		/// <summary>
		/// For each non-null row, this creates a link through the chapter, registers it in
		/// Chapter.Links and shows the row in the grid's current row source.
		/// </summary>
		private void AddLinks(DBObjectList rows)
		{
			SelectionLink link=null;
			for(int i=0;i<rows.Count;i++)
			{
				// Null entries are skipped; duplicates are not checked, so a row picked twice gets
				// two links and appears twice in the grid.
				if(rows[i]!=null)
				{
					link=Chapter.CreateLink(typeof(SelectionLink),rows[i]) as SelectionLink;
					Chapter.Links.Add(link);
					gridItems.RowSource.Add(rows[i]);
				}
			}
		}

		/// <summary>
		/// Switching pages changes SelPage, so command states are recomputed through Status.
		/// </summary>
		private void ixsafenNavigator1_SelectedPageChanged(object sender, System.EventArgs e)
		{
			UpdateStatus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.okCancelBar1 = new Calculation.BaseControls.OKCancelBar();
			this.ixsafenNavigator1 = new Calculation.Controls.IxsafenNavigator();
			this.alnezaPage2 = new Calculation.Controls.IxsafenTabPage();
			this.selectionEditorView = new SelectionEditorView();
			this.alnezaPage1 = new Calculation.Controls.IxsafenTabPage();
			this.ixsafenPropertyGrid1 = new Calculation.Controls.IxsafenPropertyGrid();
			this.pageElems = new Calculation.Controls.IxsafenTabPage();
			this.gridItems = new Calculation.Controls.IxsafenDataGridView();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).BeginInit();
			this.ixsafenNavigator1.SuspendLayout();
			this.alnezaPage2.SuspendLayout();
			this.alnezaPage1.SuspendLayout();
			this.pageElems.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridItems)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.ixsafenNavigator1);
			this.panel1.Controls.Add(this.okCancelBar1);
			this.panel1.Size = new System.Drawing.Size(912, 483);
			// 
			// okCancelBar1
			// 
			this.okCancelBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.okCancelBar1.Location = new System.Drawing.Point(0, 434);
			this.okCancelBar1.Name = "okCancelBar1";
			this.okCancelBar1.SetDefaultButtons = true;
			this.okCancelBar1.ShowAdd = false;
			this.okCancelBar1.ShowApply = false;
			this.okCancelBar1.Size = new System.Drawing.Size(912, 49);
			this.okCancelBar1.TabIndex = 0;
			this.okCancelBar1.YPos = -1;
			// 
			// ixsafenNavigator1
			// 
			this.ixsafenNavigator1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenNavigator1.Location = new System.Drawing.Point(0, 0);
			this.ixsafenNavigator1.Name = "ixsafenNavigator1";
			this.ixsafenNavigator1.SelectedIndex = 2;
			this.ixsafenNavigator1.SelectedPage = this.pageElems;
			this.ixsafenNavigator1.SelectedTabPage = this.alnezaPage1;
			this.ixsafenNavigator1.Size = new System.Drawing.Size(912, 434);
			this.ixsafenNavigator1.TabIndex = 1;
			this.ixsafenNavigator1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.alnezaPage1,
            this.alnezaPage2,
            this.pageElems});
			this.ixsafenNavigator1.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.ixsafenNavigator1_SelectedPageChanged);
			// 
			// alnezaPage2
			// 
			this.alnezaPage2.Controls.Add(this.selectionEditorView);
			this.alnezaPage2.MinimumSize = new System.Drawing.Size(50, 50);
			this.alnezaPage2.Name = "alnezaPage2";
			this.alnezaPage2.Size = new System.Drawing.Size(696, 401);
			this.alnezaPage2.Text = "Состав";
			this.alnezaPage2.ToolTipTitle = "";
			this.alnezaPage2.UniqueName = "ECB695E043CF40F6ECB695E043CF40F6";
			// 
			// selectionEditorView
			// 
			this.selectionEditorView.Chapter = null;
			this.selectionEditorView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selectionEditorView.Location = new System.Drawing.Point(0, 0);
			this.selectionEditorView.Name = "selectionEditorView";
			this.selectionEditorView.Size = new System.Drawing.Size(696, 401);
			this.selectionEditorView.TabIndex = 2;
			// 
			// alnezaPage1
			// 
			this.alnezaPage1.Controls.Add(this.ixsafenPropertyGrid1);
			this.alnezaPage1.MinimumSize = new System.Drawing.Size(50, 50);
			this.alnezaPage1.Name = "alnezaPage1";
			this.alnezaPage1.Size = new System.Drawing.Size(906, 406);
			this.alnezaPage1.Text = "Свойства";
			this.alnezaPage1.ToolTipTitle = "";
			this.alnezaPage1.UniqueName = "A66EE508F6D7403FA66EE508F6D7403F";
			// 
			// ixsafenPropertyGrid1
			// 
			this.ixsafenPropertyGrid1.BackColor = System.Drawing.SystemColors.Control;
			this.ixsafenPropertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ixsafenPropertyGrid1.Location = new System.Drawing.Point(0, 0);
			this.ixsafenPropertyGrid1.Name = "ixsafenPropertyGrid1";
			this.ixsafenPropertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.ixsafenPropertyGrid1.Renderer = new System.Windows.Forms.ToolStripSystemRenderer();
			this.ixsafenPropertyGrid1.Size = new System.Drawing.Size(906, 406);
			this.ixsafenPropertyGrid1.SpliterSet = false;
			this.ixsafenPropertyGrid1.TabIndex = 0;
			// 
			// pageElems
			// 
			this.pageElems.Controls.Add(this.gridItems);
			this.pageElems.MinimumSize = new System.Drawing.Size(50, 50);
			this.pageElems.Name = "pageElems";
			this.pageElems.Size = new System.Drawing.Size(906, 406);
			this.pageElems.Text = "Элементы";
			this.pageElems.ToolTipTitle = "";
			this.pageElems.UniqueName = "54696D32A495448654696D32A4954486";
			// 
			// gridItems
			// 
			this.gridItems.AddMode = false;
			this.gridItems.CanFilterRows = true;
			this.gridItems.Chapter = null;
			this.gridItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridItems.EnableEditing = false;
			this.gridItems.Location = new System.Drawing.Point(0, 0);
			this.gridItems.MultiSelect = true;
			this.gridItems.Name = "gridItems";
			this.gridItems.NeedCreateGridRowSource = false;
			this.gridItems.OpenCardForAllSelected = false;
			this.gridItems.OpenCardModal = true;
			this.gridItems.PlainGrid = false;
			this.gridItems.ShowActualVersions = false;
			this.gridItems.ShowBaseVersions = false;
			this.gridItems.ShowCheckBoxes = false;
			this.gridItems.ShowCreateDialog = true;
			this.gridItems.ShowHaveParent = false;
			this.gridItems.ShowNonActualVersions = true;
			this.gridItems.ShowStatus = true;
			this.gridItems.ShowToolbar = true;
			this.gridItems.Size = new System.Drawing.Size(906, 406);
			this.gridItems.TabIndex = 1;
			this.gridItems.UseCachedObject = false;
			this.gridItems.UseCachedRows = true;
			this.gridItems.VisibleCommands = Calculation.Controls.VisibleDataControlCommandEnum.All;
			// 
			// SelectionChapterEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(912, 530);
			this.MinimumSize = new System.Drawing.Size(290, 560);
			this.Name = "SelectionChapterEditor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Редактор выборки";
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).EndInit();
			this.ixsafenNavigator1.ResumeLayout(false);
			this.alnezaPage2.ResumeLayout(false);
			this.alnezaPage1.ResumeLayout(false);
			this.pageElems.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridItems)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	
	}
}
