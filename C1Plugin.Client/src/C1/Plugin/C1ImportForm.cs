/*
 * Shows an opened export package as a tree with a property grid beside it, and lets the user start
 * an import task from it. Execute or the Open button loads a package, and AutoLoad assigns it to
 * Object. The Object setter prepares the package through C1ImportHelper and rebuilds the tree, and
 * AutoLoad may also record the package as a journal row kept in ImportRow. Selecting a node shows
 * its DObject in the property grid. The Import button starts a background task with the package as
 * its argument, and when it completes the journal row, if there is one, is marked applied.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Controls;
using Calculation.BaseControls;
using Calculation.Service;
using System.IO;
using System.Drawing.Printing;
using Calculation.Forms;
using Service;

namespace C1.Plugin
{
    /// <summary>
    /// A dockable tool window built by InitializeComponent: the tree fills the space to the left of
    /// a collapsible property grid, and a bottom panel holds the Open and Import buttons.
    /// </summary>
    internal class C1ImportForm : Calculation.Controls.IxsafenToolWindow
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Backing field of Object. Assign through the property so that the package is prepared and
        /// the tree is rebuilt.
        /// </summary>
        private DObject obj;
        /// <summary>
        /// Set by AutoLoad only when a journal row was written, and read by task_TaskCompleted. It
        /// stays null for a package opened without such a row.
        /// </summary>
        private Row importRow;
        private Panel panel1;
        private CollapsibleSplitter collapsibleSplitter2;
        private IxsafenPanel ixsafenPanel1;
        private IxsafenButton bOpen;
        private IxsafenButton bImport;
        private OpenFileDialog openFileDialog1;
        private CustomTreeView treeView;
        private IxsafenPropertyGrid propertyGrid;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer1 = new System.Windows.Forms.ToolStripSystemRenderer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.treeView = new CustomTreeView();
            this.collapsibleSplitter2 = new CollapsibleSplitter();
            this.propertyGrid = new IxsafenPropertyGrid();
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
            this.treeView.Appearance.BackColor = System.Drawing.Color.White;
            this.treeView.Appearance.Options.UseBackColor = true;
            this.treeView.AutoScroll = true;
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
            this.treeView.Size = new System.Drawing.Size(455, 375);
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
            this.collapsibleSplitter2.Location = new System.Drawing.Point(455, 0);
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
            this.propertyGrid.Location = new System.Drawing.Point(463, 0);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid.Renderer = toolStripSystemRenderer1;
            this.propertyGrid.Size = new System.Drawing.Size(209, 375);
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
            // C1ImportForm
            // 
            this.Controls.Add(this.panel1);
            this.Name = "C1ImportForm";
            this.Size = new System.Drawing.Size(672, 434);
            this.TabText = "Импорт из 1C";
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Always throws, so this window is never restored from a saved layout.
        /// </summary>
        public override void LoadConfiguration(Calculation.Controls.PersistStringBuilder builder)
        {
            throw new Exception("Запрещена сериализация");
        }

        /// <summary>
        /// Time of the last AutoLoad that got past the repeat guard. Starting at MinValue lets the
        /// first call always pass. The value belongs to each window, so it only limits repeated
        /// loads into the same form.
        /// </summary>
        DateTime lastTime = DateTime.MinValue;

        public DObject Object
        {
            get { return obj; }
            // Prepares the package before rebuilding the tree, so the nodes show prepared
            // captions.
            set
            {
                obj = value;
                C1ImportHelper helper = new C1ImportHelper();
                // Prepare runs on every assignment, including when the same package is assigned
                // again.
                helper.Prepare(obj);
                UpdateTree();
            }
        }

        public Row ImportRow
        {
            get { return importRow; }
            set { importRow = value; }
        }

        string Extension = ".c1pac";

        public C1ImportForm(BaseForm form) : base(form) 
        {
            InitializeComponent();
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Opens the package in a new window docked at the bottom; with createRow it is also
        /// recorded as a journal row (AutoLoad).
        /// </summary>
        public static C1ImportForm Execute(DObject obj, bool createRow)
        {
            // When called off the UI thread, the whole call is rerun on the main form's thread and
            // its result is returned, so the window is always created there.
            if (ServiceManager.Instance.MainForm.InvokeRequired)
                return ServiceManager.Instance.MainForm.Invoke(new Func<DObject, bool, C1ImportForm>(Execute), obj, createRow) as C1ImportForm;
            C1ImportForm form = new C1ImportForm(ServiceManager.Instance.MainForm);
            // With createRow false and a null package, the window opens with an empty tree.
            if (createRow)
                form.AutoLoad(obj);
            else if (obj != null)
                form.Object = obj;
            // Docking comes after the package is loaded, so the window first appears with its tree
            // already filled.
            ServiceManager.Instance.MainForm.AddDockControl(form, DockState.DockBottom);
            return form;
        }


        /// <summary>
        /// Records an opened package as a new journal row with Applyed false and stores the
        /// serialized package on that row.
        /// </summary>
        void AutoLoad(DObject obj)
        {
            // Any failure here, such as a null package reaching obj.Childs or a database error, is
            // shown in a message box, and the caller still gets the window with whatever was
            // loaded before the failure.
            try
            {
                DateTime dt = DateTime.Now;

                // A repeat call within 5 seconds is ignored while a package is loaded. For
                // example, a second call 3 seconds after the first returns here.
                if ((dt - lastTime).TotalSeconds < 5)
                    if (Object != null)
                        return;

                lastTime = dt;
                Object = obj;
                // The journal row is written only when the active part has the ImportChanges
                // chapter. Otherwise the package is shown but not recorded.
                if (Part.ActivePart.FindChapter(GuidHelper.ImportChanges) != null)
                {
                    Row pRow = Part.ActivePart.FindChapter(GuidHelper.ImportChanges).CreateObject() as Row;
                    pRow.CreationTime = IxsafenDateTime.CurrentTime;
                    pRow["Applyed"] = false;
                    // The row's Name comes from the first top-level item. An empty package leaves
                    // Name unset.
                    if (obj.Childs.Count > 0)
                        pRow["Name"] = obj.Childs[0].GetValue("Name");
                    pRow["ImportType"] = "1C";
                    // The row returned by CreateRow is used from here on, so the property below is
                    // attached to the stored row.
                    pRow = DatabaseHelper.Connector.CreateRow(pRow, true) as Row;

                    BinaryProperty prop = new BinaryProperty();
                    prop.Name = C1Editor.GARVARENBody;

                    // The package is serialized into memory so that its bytes can go into the
                    // property. The finally block closes the stream even if Save throws, and that
                    // exception then reaches the outer catch.
                    System.IO.MemoryStream memstream = new System.IO.MemoryStream();
                    try
                    {
                        Object.Save(memstream);
                        prop.DataValue = memstream.ToArray();
                    }
                    finally
                    {
                        memstream.Close();
                    }

                    // The property's parent is set after the row is created, so it points at the
                    // stored row.
                    prop.Parent = pRow;

                    DatabaseHelper.Connector.SaveProperty(prop);

                    pRow.CheckIn(false);

                    // ImportRow is assigned last, so a failure in any earlier step leaves it at
                    // its previous value, and the Import task will not mark this row.
                    ImportRow = pRow;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public void UpdateTree()
        {
            // The tree may only be touched on the UI thread, so calls from other threads are
            // marshaled with Invoke.
            if (!InvokeRequired)
            {
                // Old nodes are removed first, so a null package leaves an empty tree.
                treeView.Nodes.Clear();

                if (Object == null)
                    return;

                // Top-level items are always shown. The NotExport filter applies only to deeper
                // levels in UpdateLevel.
                foreach (DObject tempObj in Object.Childs)
                {
                    IxsafenTreeNode node = new IxsafenTreeNode(tempObj.GetCaption());
                    BaseChapter chapter = GetChapter(tempObj);
                    if (chapter != null)
                        node.Image = chapter.Image as Image;
                    node.Tag = tempObj;
                    treeView.Nodes.Add(node);

                    UpdateLevel(node);
                }
                // RebuildTree runs once, after every level has been added, rather than once for
                // each node.
                treeView.RebuildTree();
                treeView.Refresh();
            }
            else
            {
                Invoke(new MethodInvoker(UpdateTree));
            }
        }

        DataGridViewColumn CreateColumn(string name, string caption)
        {
            DataGridViewColumn column = new DataGridViewTextBoxColumn();
            column.Name = name;
            column.HeaderText = caption;
            column.SortMode = DataGridViewColumnSortMode.Automatic;
            column.Width = 150;
            return column;
        }


        BaseChapter GetChapter(DObject obj)
        {
            return C1ImportHelper.GetChapter(obj);
        }

        /// <summary>
        /// Recurses depth-first through Childs only, so AnalogsList entries, which GetCount does
        /// include, never get nodes. The recursion goes as deep as the package is nested.
        /// </summary>
        void UpdateLevel(IxsafenTreeNode parentNode)
        {
            DObject obj = parentNode.Tag as DObject;
            if (obj != null)
            {
                foreach (DObject tempObj in obj.Childs)
                {
                    // Items flagged NotExport are skipped together with their whole subtree.
                    object notExport = tempObj.GetValue("NotExport");
                    // A missing value counts as exported. A present value goes through
                    // Convert.ToBoolean, so a string that is neither true nor false throws here.
                    if (notExport != null && Convert.ToBoolean(notExport))
                        continue;
                    IxsafenTreeNode node = new IxsafenTreeNode(tempObj.GetCaption());
                    BaseChapter chapter = GetChapter(tempObj);
                    if (chapter!=null)
                      node.Image = chapter.Image as Image;
                    node.Tag = tempObj;
                    parentNode.Nodes.Add(node);

                    UpdateLevel(node);
                }
            }
        }

        private void treeView_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
        {
            // With MultiSelect on, only the node reported as SelectedNode is shown in the grid.
            if (treeView.SelectedNode != null)
                propertyGrid.SelectedObject = treeView.SelectedNode.Tag;
            else
                propertyGrid.SelectedObject = null;
        }

        private void bImport_Click(object sender, EventArgs e)
        {
            // The Object property is passed to the task as its argument.
            Task task = TaskForm.AddTask("Обновление данных по составу", false);
            task.DoWork += this.task_DoWork;
            task.TaskCompleted += this.task_TaskCompleted;
            task.StartTask(Object);
        }

        /// <summary>
        /// Unsubscribing keeps the finished task from holding a reference to this form.
        /// </summary>
        void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Task task = Task.GetTask(sender);
            task.DoWork -= this.task_DoWork;
            task.TaskCompleted -= this.task_TaskCompleted;


            // Only a package recorded by AutoLoad has a row to mark.
            if (ImportRow != null)
            {
                try
                {
                    // The row is checked out before the flag changes and checked back in after the
                    // save. A failure is ignored, and the row then stays not applied.
                    ImportRow.CheckOut();
                    ImportRow["Applyed"] = true;
                    DatabaseHelper.Connector.SaveRow(ImportRow);
                    ImportRow.CheckIn(true);
                }
                catch
                {
                }
            }
        }

        void task_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// Counts every descendant through both Childs and AnalogsList, excluding obj itself. For
        /// example, one child with two analogs gives 3.
        /// </summary>
        int GetCount(DObject obj)
        {
            // Each direct item adds one plus its own descendant count, for Childs and AnalogsList
            // alike. A leaf therefore gives 0.
            int count = 0;
            foreach (DObject tobj in obj.Childs)
            {
                count++;
                count += GetCount(tobj);
            }
            foreach (DObject tobj in obj.AnalogsList)
            {
                count++;
                count += GetCount(tobj);
            }

            return count;
        }

        private void bOpen_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = "Файлы экспорта (*" + DObject.Extension + ")|*" + DObject.Extension;
            // Clearing FileName stops the designer's default name from being suggested in the
            // dialog.
            openFileDialog1.FileName = "";
            // Cancel leaves the current package in place. A chosen file goes through AutoLoad, so
            // it may also become a journal row, and it is dropped if it comes within 5 seconds of
            // the last load while a package is shown.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
                AutoLoad(DObject.Load(openFileDialog1.FileName));
        }
    }
}
