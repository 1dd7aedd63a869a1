/*
 * A docked window that shows a DObject tree loaded for import and lets the user delete nodes,
 * invert the selection, search captions, save the object into a database row or a file, and run
 * the import as a task. The static Execute builds the window on the main form's thread and either
 * creates a new import row through AutoLoad and CreateRow, or binds an existing row before the
 * object. Setting Object prepares it through the editor found for the row and rebuilds the tree.
 * UpdateTree builds the top-level nodes and UpdateLevel recurses below them, keeping expanded and
 * selected nodes across rebuilds. Import sets a static flag shared by every instance;
 * task_TaskCompleted clears it and marks the row as applied.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Service;
using Calculation.Interfaces;
using Service;
using System.Collections.Generic;
using Calculation.Database.Service.Import;

namespace Calculation.Forms.Import
{
	public class DObjectImportForm : IxsafenToolWindow, IFind
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private Calculation.Controls.CollapsibleSplitter collapsibleSplitter2;
		private Calculation.Controls.IxsafenPanel ixsafenPanel1;
		private Calculation.BaseControls.IxsafenButton bOpen;
		private Calculation.BaseControls.IxsafenButton bImport;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private Calculation.BaseControls.CustomTreeView treeView;
		private Calculation.Controls.IxsafenPropertyGrid propertyGrid;
		/// <summary>
		/// Shared by all instances: Import sets it and only task_TaskCompleted clears it, so a
		/// second import from any window is refused while one is running.
		/// </summary>
		private static bool ImportStarted=false;
		/// <summary>
		/// Lays out the tree filling the panel, the property grid docked right behind a splitter
		/// that can collapse it, and the Open and Import buttons in a bottom panel.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ToolStripSystemRenderer tssr = new System.Windows.Forms.ToolStripSystemRenderer();

			panel1 = new System.Windows.Forms.Panel();
			this.treeView = new Calculation.BaseControls.CustomTreeView();
			this.collapsibleSplitter2 = new Calculation.Controls.CollapsibleSplitter();
			this.propertyGrid = new Calculation.Controls.IxsafenPropertyGrid();
			this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
			this.bImport = new Calculation.BaseControls.IxsafenButton();
			this.bOpen = new Calculation.BaseControls.IxsafenButton();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
			this.ixsafenPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.treeView);
			this.panel1.Controls.Add(this.collapsibleSplitter2);
			this.panel1.Controls.Add(this.propertyGrid);
			this.panel1.Controls.Add(this.ixsafenPanel1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(672, 434);
			this.panel1.TabIndex = 3;
			// 
			// treeView
			// 
			this.treeView.AutoScroll = true;
			this.treeView.CheckChild = true;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.EnableDragDrop = true;
			this.treeView.HotTracking = true;
			this.treeView.ImageIndex = 0;
			this.treeView.ImageKey = "";
			this.treeView.Indent = 19;
			this.treeView.LineColor = System.Drawing.Color.Black;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.MultiSelect = true;
			this.treeView.Name = "treeView";
			this.treeView.ShowCheckBoxes = false;
			this.treeView.ShowLines = true;
			this.treeView.ShowNodeToolTips = true;
			this.treeView.ShowPlusMinus = true;
			this.treeView.Size = new System.Drawing.Size(255, 375);
			this.treeView.TabIndex = 17;
			this.treeView.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.treeView_AfterSelect);
			// 
			// collapsibleSplitter2
			// 
			this.collapsibleSplitter2.AnimationDelay = 20;
			this.collapsibleSplitter2.AnimationStep = 20;
			this.collapsibleSplitter2.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
			this.collapsibleSplitter2.ControlToHide = this.propertyGrid;
			this.collapsibleSplitter2.Dock = System.Windows.Forms.DockStyle.Right;
			this.collapsibleSplitter2.ExpandParentForm = false;
			this.collapsibleSplitter2.Location = new System.Drawing.Point(255, 0);
			this.collapsibleSplitter2.Name = "collapsibleSplitter1";
			this.collapsibleSplitter2.TabIndex = 13;
			this.collapsibleSplitter2.TabStop = false;
			this.collapsibleSplitter2.UseAnimations = false;
			this.collapsibleSplitter2.VisualStyle = Calculation.Controls.VisualStyles.Default;
			// 
			// propertyGrid
			// 
			this.propertyGrid.BackColor = System.Drawing.SystemColors.Control;
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Right;
			this.propertyGrid.Location = new System.Drawing.Point(263, 0);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.propertyGrid.Renderer = tssr;
			this.propertyGrid.Size = new System.Drawing.Size(409, 375);
			this.propertyGrid.SpliterSet = false;
			this.propertyGrid.TabIndex = 12;
			// 
			// ixsafenPanel1
			// 
			this.ixsafenPanel1.Controls.Add(this.bImport);
			this.ixsafenPanel1.Controls.Add(this.bOpen);
			this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ixsafenPanel1.Location = new System.Drawing.Point(0, 375);
			this.ixsafenPanel1.Name = "ixsafenPanel1";
			this.ixsafenPanel1.Size = new System.Drawing.Size(672, 59);
			this.ixsafenPanel1.TabIndex = 15;
			// 
			// bImport
			// 
			this.bImport.Location = new System.Drawing.Point(124, 22);
			this.bImport.Name = "bImport";
			this.bImport.Size = new System.Drawing.Size(90, 25);
			this.bImport.TabIndex = 0;
			this.bImport.Text = "Импорт";
			this.bImport.Click += new System.EventHandler(this.bImport_Click);
			// 
			// bOpen
			// 
			this.bOpen.Location = new System.Drawing.Point(12, 22);
			this.bOpen.Name = "bOpen";
			this.bOpen.Size = new System.Drawing.Size(90, 25);
			this.bOpen.TabIndex = 0;
			this.bOpen.Text = "Открыть";
			this.bOpen.Click += new System.EventHandler(this.bOpen_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// DObjectImportForm
			// 
			this.Controls.Add(this.panel1);
			this.Name = "DObjectImportForm";
			this.Size = new System.Drawing.Size(672, 434);
			this.TabText = "Изменения";
			this.Controls.SetChildIndex(this.panel1, 0);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
			this.ixsafenPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		/// <summary>
		/// Throws on every call, so this window cannot be restored from a saved layout.
		/// </summary>
		public override void LoadConfiguration(PersistStringBuilder builder)
		{
			throw new Exception("Запрещена сериализация");
		}
		/// <summary>
		/// Time of the last AutoLoad that passed the throttle; MinValue lets the first call
		/// through.
		/// </summary>
		DateTime lastTime=DateTime.MinValue;
		/// <summary>
		/// Objects whose nodes were expanded, filled by SaveSelection just before a rebuild and
		/// matched with List.Contains while new nodes are created.
		/// </summary>
		List<DObject> exPanded=new List<DObject>();
		DObject selected=null;
		private string Extension=".c1pac";

		DObject obj;
		public DObject Object
		{
			get{return obj;}
			// The value is stored first, then child parents are linked, the editor for ImportRow
			// prepares it and the tree is rebuilt. Each of the last two steps has its own catch,
			// so a failing Prepare still lets the tree be built. Because the editor lookup uses
			// ImportRow, assign the row before the object. Setting null only stores the value and
			// leaves the tree as it is.
			set
			{
				obj=value;

				if (obj!=null)
				{
					obj.SetParent();
					try
					{
						DObjectImportBase editor=DObjectHelper.Instance.GetEditor(ImportRow,obj);
						if (editor!=null)
							editor.Prepare(obj);
					}
					catch (Exception ex)
					{
						LogManager.Instance.AddLine(ex.Message+Environment.NewLine+ex.StackTrace);
						API.PrintOutput(ex,"");
					}
					try
					{
						UpdateTree();
					}
					catch (Exception ex)
					{
						LogManager.Instance.AddLine(ex.Message+Environment.NewLine+ex.StackTrace);
						API.PrintOutput(ex,"");
					}

				}
			}
		}

		Database.Row importRow;
		public Database.Row ImportRow
		{
			get{return importRow;}
			set{importRow=value;}
		}

		/// <summary>
		/// Registers InvertSelection, which Status, Execute and CanShowInContextMenu handle below.
		/// </summary>
		public DObjectImportForm(BaseForm form)
			: base(form)
		{
			InitializeComponent();
			this.AddCommand("InvertSelection","Обратить выделение","",false, null, true, null, false, null, this);
		}
		/// <summary>
		/// After this, exPanded is null and the tree is disposed, so UpdateTree must not run again
		/// because SaveSelection calls exPanded.Clear.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			obj=null;
			this.treeView.Dispose();
			this.propertyGrid.SelectedObject=null;
			exPanded=null;
			base.OnClosed (e);
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Called from another thread, it re-invokes itself on the main form with the same
		/// arguments and returns the form built there. With createRow, AutoLoad makes a new row
		/// from obj and r is ignored. Otherwise r is assigned before obj, so the Object setter
		/// finds the editor for that row.
		/// </summary>
		public static DObjectImportForm Execute(DObject obj,Database.Row r,bool createRow)
		{
			if (ServiceManager.Instance.MainForm.InvokeRequired)
			{
				return ServiceManager.Instance.MainForm.Invoke(new ExecuteDelegate(Execute),new object[]{obj,r,createRow}) as DObjectImportForm;
			}
			DObjectImportForm editor=new DObjectImportForm(Calculation.Controls.ServiceManager.Instance.MainForm);

			if (createRow)
				editor.AutoLoad(obj);
			else
			{
				editor.ImportRow=r;
				editor.Object=obj;
			}
			(Calculation.Controls.ServiceManager.Instance.MainForm as MainForm).AddDockControl(editor,DockState.DockBottom);
			return editor;
		}
		delegate DObjectImportForm ExecuteDelegate(DObject obj,Database.Row r,bool createRow);


		/// <summary>
		/// Property name under which Save and CreateRow store the serialized object bytes.
		/// </summary>
		public static string ImportBody="ImportBody";
		/// <summary>
		/// Checks the row out, serializes Object into a stream, wraps it as a DataFile and stores
		/// its bytes under ImportBody on the row. The outer finally checks the row back in even
		/// when serialization or saving throws.
		/// </summary>
		private void Save()
		{
			importRow.CheckOut();
			try
			{
				BinaryProperty bp=new BinaryProperty();
				bp.Name=ImportBody;

				IxsafenStream ps=new IxsafenStream();
				try
				{
					Object.Save(ps);
					bp.DataValue=new DataFile(ps,true,Calculation.Service.DataType.Other,"").DataStream.ToArray();
				}
				finally
				{
					ps.Close();
				}
				bp.Parent=ImportRow;
				Database.DatabaseHelper.Connector.SaveProperty(bp);
			}
			finally
			{
				ImportRow.CheckIn(false);
			}
		}
		/// <summary>
		/// Proposes the row caption as the file name and writes the file only when the user
		/// confirms the dialog.
		/// </summary>
		private void SaveAs()
		{
			SaveFileDialog sfd=new SaveFileDialog();
			sfd.Filter="Файлы экспорта (*"+DObject.Extension+")|*"+DObject.Extension;
			sfd.FileName=ImportRow.Caption+"."+DObject.Extension;
			sfd.AddExtension=true;
			if (sfd.ShowDialog()==DialogResult.OK)
			{
				Object.Save(sfd.FileName);
			}
		}


		/// <summary>
		/// Returns null when the active part has no ImportChanges chapter. For Code "01",
		/// Description "Desc" and Name "X" the row is named "01 - Desc X". Without a non-blank Name
		/// the first child is used, e.g. "02 - Y", and with no children Name stays unset.
		/// ImportType is "1C" unless the object has a FileType. The row is created before the body
		/// is saved on it, and then it is checked in.
		/// </summary>
		internal static Database.Row CreateRow(Calculation.Service.DObject obj)
		{

			if (Database.Part.ActivePart.FindChapter(GuidHelper.ImportChanges)!=null)
			{
				Database.Row r=Database.Part.ActivePart.FindChapter(GuidHelper.ImportChanges).CreateObject() as Database.Row;
				r.CreationTime=IxsafenDateTime.CurrentTime;
				r["Applyed"]=false;
				if (obj.GetValue("Name")!=null&&Convert.ToString(obj.GetValue("Name")).Trim()!=string.Empty)
				{
					r["Name"]=Convert.ToString(obj.GetValue("Code"))+" - "+Convert.ToString(obj.GetValue("Description"))+" "+obj.GetValue("Name");
				}
				else
				{
					if (obj.Childs.Count>0)
						r["Name"]=Convert.ToString(obj.Childs[0].GetValue("Code"))+" - "+obj.Childs[0].GetValue("Name");
				}
				r["ImportType"]="1C";
				if (obj.GetValue("FileType")!=null)
					r["ImportType"]=obj.GetValue("FileType");

				// The connector returns the stored row, which replaces r so the body property
				// below is parented to it.
				r=Database.DatabaseHelper.Connector.CreateRow(r,true) as Row;

				BinaryProperty bp=new BinaryProperty();
				bp.Name=ImportBody;

				IxsafenStream ps=new IxsafenStream();
				try
				{
					obj.Save(ps);
					bp.DataValue=new DataFile(ps,true,Calculation.Service.DataType.Other,"").DataStream.ToArray();
				}
				finally
				{
					ps.Close();
				}
				bp.Parent=r;
				Database.DatabaseHelper.Connector.SaveProperty(bp);
				r.CheckIn(false);
				return r;
			}
			return null;
		}

		/// <summary>
		/// Throttle: with an object already loaded, a call within 5 seconds of the last accepted
		/// one is ignored, e.g. calls at 0 s and 3 s leave the second without effect. Object is set
		/// before ImportRow, so the editor lookup in the setter still sees the previous row.
		/// Exceptions from CreateRow are discarded here.
		/// </summary>
		private void AutoLoad(DObject obj)
		{
			try
			{
				DateTime time=DateTime.Now;
				if ((time-lastTime).TotalSeconds<5 && Object!=null) return;
				lastTime=time;
				Object=obj;
				ImportRow=CreateRow(obj);
			}
			catch{}
		}
		/// <summary>
		/// Delete and Save stay visible and are enabled only while this is the active document
		/// window. Find, SaveAs and InvertSelection are visible only then. SaveAs reports whether
		/// this window is active; the other cases report true, and all other commands go to the
		/// base class.
		/// </summary>
		public override bool Status(ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "Delete":
				{
					sender.Visible=true;
					sender.Enabled=ServiceManager.Instance.ActiveDocumentWindow==this;
					return true;
				}
				case "Save":
				{
					sender.Visible=true;
					sender.Enabled=ServiceManager.Instance.ActiveDocumentWindow==this;
					return true;
				}
				case "Find":
				{
					sender.Visible=ServiceManager.Instance.ActiveDocumentWindow==this;;
					sender.Enabled=true;
					return true;
				}
				case "SaveAs":
				{
					sender.Visible=ServiceManager.Instance.ActiveDocumentWindow==this;;
					sender.Enabled=true;
					return ServiceManager.Instance.ActiveDocumentWindow==this;;
				}

				case "InvertSelection":
				{
					sender.Visible=ServiceManager.Instance.ActiveDocumentWindow==this;;
					return true;
				}
			}
			return base.Status (sender);
		}

		public override bool Execute(ICommand sender)
		{
			// While hidden the window handles no command and returns false.
			if (!this.Visible) return false;
			switch(sender.CommandName)
			{
				case "Delete":
				{
					// The selection is copied and cleared before deleting, so the loop does not
					// walk a list the tree changes. Root nodes are skipped, and each parent gets
					// CheckNotAffected reset. For a single deleted node the selection moves to the
					// next sibling, else the previous, else the parent; SaveSelection inside
					// UpdateTree then keeps that object selected after the rebuild.
					IxsafenTreeNodeList list=new IxsafenTreeNodeList(null);
					list.AddRange(this.treeView.Selection);
					this.treeView.Selection.Clear();
					foreach (IxsafenTreeNode node in list)
					{
						DObject deleted=node.Tag as DObject;
						if (deleted.Parent!=null)
						{
							deleted.Parent.Childs.Remove(deleted);
							deleted.Parent.SetValue("CheckNotAffected",false);
							if (list.Count==1)
							{
								IxsafenTreeNode next=list[0];
								if (next.NextNode!=null)
								{
									this.treeView.SelectedNode=next.NextNode;
								}
								else
								{
									if (next.PrevNode!=null)
									{
										this.treeView.SelectedNode=next.PrevNode;
									}
									else
									{
										this.treeView.SelectedNode=next.Parent;
									}
								}
							}
						}
					}
					UpdateTree();
					return true;
				}
				case "Save":
				{
					Save();
					return true;
				}
				case "SaveAs":
				{
					SaveAs();
					return true;
				}
				case "Find":
				{
					IxsafenFindForm f=new IxsafenFindForm(this);
					f.Show();
					return true;
				}
				case "InvertSelection":
				{
					// For each selected node that has a parent, its siblings that are not selected
					// are collected; selected root nodes add nothing.
					IxsafenTreeNodeList list=new IxsafenTreeNodeList(null);
					foreach (IxsafenTreeNode selectedNode in treeView.Selection)
					{
						if (selectedNode.Parent!=null)
						{
							foreach(IxsafenTreeNode node in selectedNode.Parent.Nodes)
							{
								if (!treeView.Selection.Contains(node))
								{
									list.Add(node);
								}
							}
						}
					}
					treeView.Selection=list;
					return true;
				}
			}
			return base.Execute (sender);
		}

		public override bool CanShowInContextMenu (ICommand sender)
		{
			switch(sender.CommandName)
			{
				case "InvertSelection":
				{
					return true;
				}
			}
			return base.CanShowInContextMenu(sender);
		}

		/// <summary>
		/// When no node is selected, selected keeps its previous value.
		/// </summary>
		private void SaveSelection()
		{
			exPanded.Clear();
			foreach (IxsafenTreeNode node in treeView.AllNodes)
			{
				if (node.IsExpanded) exPanded.Add(node.Tag as DObject);
			}
			if (treeView.SelectedNode!=null) selected=treeView.SelectedNode.Tag as DObject;
		}
		private void RestoreSelection()
		{
		}

		/// <summary>
		/// Re-invokes itself on the UI thread when needed. In DebugMode Object itself is the single
		/// root; otherwise each direct child is a root and Object is hidden. Top-level children are
		/// shown regardless of NotExport, which only UpdateLevel checks.
		/// </summary>
		public void UpdateTree()
		{
			if (!InvokeRequired)
			{
				SaveSelection();
				this.treeView.Nodes.Clear();

				if (Object==null)
				{
					return;
				}
				if (ApplicationOptions.DebugMode)
				{
					IxsafenTreeNode node=new IxsafenTreeNode(Object.GetCaption());

						Database.BaseChapter ch=GetChapter(Object);
						if (ch!=null)
							node.Image=ch.Image as Image;
					
					node.Tag=Object;
					this.treeView.Nodes.Add(node);
					UpdateLevel(node);
					if (exPanded.Contains(Object))
						node.Expand();
					if (Object==selected)
					{
						treeView.SelectedNode=node;
					}
				}
				else
				{
					foreach (DObject obj in Object.Childs)
					{
						IxsafenTreeNode node=new IxsafenTreeNode(obj.GetCaption());

						Database.BaseChapter ch=GetChapter(obj);
						if (ch!=null)
							node.Image=ch.Image as Image;
					

						node.Tag=obj;
						this.treeView.Nodes.Add(node);
						UpdateLevel(node);
						if (exPanded.Contains(obj))
							node.Expand();
						if (obj==selected)
						{
							treeView.SelectedNode=node;
						}
					}
				}
				this.treeView.RebuildTree();
				this.treeView.Refresh();
				// Title from FileType and the first child, e.g. FileType "1C" with children "A"
				// and "B" gives "Изменения 1C A...".
				string name="";
				if (Object.Childs.Count>0)
				{
					name+=Object.Childs[0].ToString();
				}
				if (Object.Childs.Count>1)
				{
					name+="...";
				}
				this.Text = String.Format("Изменения {0} {1}",Object.GetValue("FileType"),name);
				this.TabText=String.Format("Изменения {0} {1}",Object.GetValue("FileType"),name);

			}
			else
			{
				Invoke(new MethodInvoker(this.UpdateTree));
			}

		}
		private DataGridViewColumn CreateColumn(string name,string caption)
		{
DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
				column1.Name = name;
				column1.HeaderText = caption;
				column1.SortMode = DataGridViewColumnSortMode.Automatic;
				column1.Width = 150; 
				return column1;
		}
		/// <summary>
		/// Returns the chapter the editor picks through its rule for obj, or null when no editor is
		/// found, in which case the node gets no image.
		/// </summary>
		private Database.BaseChapter GetChapter(DObject obj)
		{
			Database.BaseChapter ch = null;
			DObjectImportBase editor=DObjectHelper.Instance.GetEditor(ImportRow,obj);
			if (editor!=null)
			{
				ch = editor.GetChapter(editor.GetRule(obj),obj);
			}
			return ch;
		}
		/// <summary>
		/// Builds child nodes depth first; a child whose NotExport is true is skipped with its
		/// whole subtree. Expansion and selection are applied after a node's own children are
		/// added.
		/// </summary>
		private void UpdateLevel(IxsafenTreeNode parentNode)
		{
			DObject obj=parentNode.Tag as DObject;
			if (obj!=null)
			{
				foreach (DObject o in obj.Childs)
				{
					object p=o.GetValue("NotExport");
					if (p!=null&&Convert.ToBoolean(p))
					{
						continue;
					}
					IxsafenTreeNode childNode=new IxsafenTreeNode(o.GetCaption());
					Database.BaseChapter ch=GetChapter(o);
					if (ch!=null)
						childNode.Image=ch.Image as Image;
					childNode.Tag=o;
					parentNode.Nodes.Add(childNode);
					UpdateLevel(childNode);
					if (exPanded.Contains(o))
						childNode.Expand();
					if (o==selected)
					{
						treeView.SelectedNode=childNode;
					}
				}
			}
		}

		/// <summary>
		/// With no selected node the grid shows the whole Object.
		/// </summary>
		private void treeView_AfterSelect(object sender, Calculation.BaseControls.IxsafenTreeViewEventArgs e)
		{
			if (treeView.SelectedNode!=null)
				propertyGrid.SelectedObject=treeView.SelectedNode.Tag;
			else
				propertyGrid.SelectedObject=Object;

		}

		private void bImport_Click(object sender, System.EventArgs e)
		{
			Import(true);
		}
		/// <summary>
		/// Object must be set, since its Error value is read first; a non-empty Error is shown and
		/// stops the import. Both branches hook the same handlers and pass Object as the argument;
		/// only the task factory differs, TaskForm.AddTask with inThread and Task.AddTask without.
		/// </summary>
		public void Import(bool inThread)
		{
			string error=Convert.ToString(Object.GetValue("Error"));
			if (!string.IsNullOrEmpty(error))
			{
				IxsafenMessage.ShowError(error);
				return;
			}
			if (ImportStarted)
			{
				IxsafenMessage.ShowInformation("В данный момент уже производится импорт");
				return;
			}
			ImportStarted=true;
			if (inThread)
			{
				Task task=TaskForm.AddTask("Обновление данных по составу",false);
				task.DoWork+=new DoWorkEventHandler(task_DoWork);
				task.TaskCompleted+=new RunWorkerCompletedEventHandler(task_TaskCompleted);
				task.StartTask(this.Object);
			}
			else
			{
				Task task=Task.AddTask("Обновление данных по составу",false);
				task.DoWork+=new DoWorkEventHandler(task_DoWork);
				task.TaskCompleted+=new RunWorkerCompletedEventHandler(task_TaskCompleted);
				task.StartTask(this.Object);
			}
		}

		/// <summary>
		/// The shared flag is reset before anything else, and the handlers are unhooked so a reused
		/// task does not call this form again.
		/// </summary>
		private void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ImportStarted=false;
			Task task=Task.GetTask(sender);
			task.DoWork-=new DoWorkEventHandler(task_DoWork);
			task.TaskCompleted-=new RunWorkerCompletedEventHandler(task_TaskCompleted);

			// Marks the record as applied once the task completes successfully. Any failure while
			// saving the flag is swallowed.
			if (ImportRow!=null && e.Error==null && !e.Cancelled)
			{
				try
				{
					ImportRow.CheckOut();
					ImportRow["Applyed"]=true;
					DatabaseHelper.Connector.SaveRow(ImportRow);
					ImportRow.CheckIn(true);
				}catch{}
			}

		}

		/// <summary>
		/// When HasChildFileTypes is true, each child is cloned and imported with the editor found
		/// for that clone; otherwise the whole object goes to a single editor. A missing editor
		/// shows an error and the loop goes on with the next child.
		/// </summary>
		private void task_DoWork(object sender, DoWorkEventArgs e)
		{
			DObject obj=e.Argument as DObject;
			Task task=Task.GetTask(sender);
			if (obj!=null)
			{
				if (obj.GetValue("HasChildFileTypes")!=null&&Convert.ToBoolean(obj.GetValue("HasChildFileTypes")))
				{
					foreach (DObject o in obj.Childs)
					{
						DObject oo=o.Clone(true);
						DObjectImportBase editor=DObjectHelper.Instance.GetEditor(ImportRow,oo);
						if (editor!=null)
							editor.Import(task,ImportRow,oo);
						else
							IxsafenMessage.ShowError("Не найден обработчик импорта");
					}
				}
				else
				{
					DObjectImportBase editor=DObjectHelper.Instance.GetEditor(ImportRow,obj);
					if (editor!=null)
						editor.Import(task,ImportRow,obj);
					else
						IxsafenMessage.ShowError("Не найден обработчик импорта");
				}
			}
		}

		/// <summary>
		/// Counts every descendant through both Childs and AnalogsList, not obj itself; two
		/// children with one child each give 4.
		/// </summary>
		private int GetCount(DObject obj)
		{
			int count=0;
			foreach(DObject o in obj.Childs)
			{
				count++;
				count+=GetCount(o);
			}
			foreach(DObject o in obj.AnalogsList)
			{
				count++;
				count+=GetCount(o);
			}
			return count;
		}

		/// <summary>
		/// The loaded object goes through AutoLoad, so a new import row is created and the 5-second
		/// throttle applies.
		/// </summary>
		private void bOpen_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.Filter="Файлы экспорта (*"+DObject.Extension+")|*"+DObject.Extension;
			openFileDialog1.FileName="";
			if (openFileDialog1.ShowDialog()==DialogResult.OK)
			{
				AutoLoad(DObject.Load(openFileDialog1.FileName));
			}
		}
		DObject SelectedObject
		{
			get
			{
				if (treeView.SelectedNode!=null)
					return treeView.SelectedNode.Tag as DObject;
				return null;
			}
			set
			{
				// Every node whose Tag matches gets selected in turn, so the last match wins; with
				// no match the selection stays unchanged.
				foreach (IxsafenTreeNode node in this.treeView.AllNodes)
				{
					if (node.Tag==value)
					{
						this.treeView.SelectedNode=node;
					}
				}
			}
		}

		/// <summary>
		/// Scans the list from DObject.GetAll, starting after the selected object, or from the
		/// start if nothing is selected. Without MatchCase both sides are lowercased;
		/// MatchWholeWord needs the whole caption to equal the text, otherwise a substring is
		/// enough. The search does not wrap: with the third of five items selected and a match only
		/// in the first, nothing is found.
		/// </summary>
		void IFind.Find(FindOperation oper, IxsafenFindReplaceManager manager)
		{
			List<DObject> list=DObject.GetAll(Object);
			bool found=SelectedObject==null;
			string text=manager.FindWhat;
			if (!manager.MatchCase)
			{
				text=text.ToLowerInvariant();
			}
			bool foundElement=false;
			foreach (DObject ff in list)
			{
				if (found)
				{

					string target=ff.GetCaption();
					if (!manager.MatchCase)
					{
						target=target.ToLowerInvariant();
					}
					
					if (manager.MatchWholeWord)
					{
						if (target==text)
						{
							foundElement=true;
						}
					}
					else
					{
						if (target.Contains(text))
						{
							foundElement=true;
						}
					}
					if (foundElement)
					{
						SelectedObject=ff;
						treeView.SelectedNode.ExpandToNode();
						treeView.ScrollToNode(treeView.SelectedNode);
						break;
					}
				}
				// Checked after the match test, so the selected object itself is not matched and
				// the search starts at the item after it.
				if (ff==SelectedObject)
				{
					found=true;
				}
			}
			if (!foundElement)
			{
				IxsafenMessage.ShowInformation("Ничего не найдено");
			} 
		}

		/// <summary>
		/// Resets CheckNotAffected and sets UpdateKolvo on every object that DObject.GetAll returns
		/// for Object.
		/// </summary>
		private void ixsafenButton1_Click(object sender, System.EventArgs e)
		{
			List<DObject> list=DObject.GetAll(Object);
			foreach (DObject obj in list)
			{
				obj.SetValue("CheckNotAffected",false);
				obj.SetValue("UpdateKolvo",true);
			}
		}
	}
}
