using System;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Database.Filters;

namespace Calculation.Dialogs
{
  public class ExportForm : Calculation.Controls.BaseForm
  {
    private Calculation.Controls.IxsafenPanel ixsafenPanel1;
    private Calculation.BaseControls.IxsafenButton bClose;
    private Calculation.BaseControls.IxsafenButton bExport;
    private Calculation.Controls.IxsafenPanel ixsafenPanel2;
    private Calculation.BaseControls.IxsafenLabel alnezaLabel1;
    private Calculation.BaseControls.IxsafenTextBox tbName;
    private Calculation.Controls.IxsafenSplitContainer alnezaSplitContainer1;
    private Calculation.Controls.ConfigTree configTree;
    private Calculation.Controls.IxsafenPanel ixsafenPanel3;
    private Calculation.BaseControls.IxsafenButton bUp;
    private Calculation.BaseControls.IxsafenButton bDown;
    private Calculation.Controls.IxsafenDataGridView gOutput;
    private Calculation.Controls.IxsafenDataGridView gInput;
    private Calculation.Controls.CollapsibleSplitter collapsibleSplitter1;
    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private System.Collections.Generic.Dictionary<System.Guid, ObjectBase> rows = new System.Collections.Generic.Dictionary<System.Guid, Database.ObjectBase>();
    private System.ComponentModel.IContainer components = null;

    public ExportForm()
    {
      InitializeComponent();
      this.configTree.Config = DataSchema.Instance.ActivePart.Config;
      this.configTree.Expand(1);
      gOutput.Grid.LockFilter = true;
      gOutput.Grid.Filter = new ObjectColumnFilter();
      System.Collections.Generic.List<Prop> selectCollection = new System.Collections.Generic.List<Database.Filters.Prop>();
      selectCollection.Add(new Database.Filters.Prop("Id", false));
      selectCollection.Add(new Database.Filters.Prop("Description", false));
      selectCollection.Add(new Database.Filters.Prop("Name", false));
      selectCollection.Add(new Database.Filters.Prop("CreationTime", false));
      selectCollection.Add(new Database.Filters.Prop("ChangedTime", false));
      gOutput.Grid.Filter.VisibleFields = selectCollection;

      gInput.Grid.LockFilter = true;
      gInput.Grid.Filter = new ObjectColumnFilter();
      selectCollection = new System.Collections.Generic.List<Database.Filters.Prop>();
      selectCollection.Add(new Database.Filters.Prop("Id", false));
      selectCollection.Add(new Database.Filters.Prop("Description", false));
      selectCollection.Add(new Database.Filters.Prop("Name", false));
      selectCollection.Add(new Database.Filters.Prop("CreationTime", false));
      selectCollection.Add(new Database.Filters.Prop("ChangedTime", false));
      gInput.Grid.Filter.VisibleFields = selectCollection;
    }

    private void bDown_Click(object sender, EventArgs e)
    {
      foreach (ObjectBase obj in gInput.Selected)
      {
        AddRow(obj, true);
        gOutput.Grid.SuspendRefresh();
        if (gOutput.RowSource == null)
        {
          gOutput.Comparer = new ObjectsGridViewComparer(System.ComponentModel.ListSortDirection.Ascending, "Name", true);
          gOutput.RowSource = new ObjectBaseList();
        }
        DBObjectList list = new DBObjectList();

        foreach (System.Collections.Generic.KeyValuePair<Guid, ObjectBase> kv in rows)
        {
          list.Add(kv.Value);
        }
        gOutput.RowSource = list;
        gOutput.Grid.ResumeRefresh();
      }
      gOutput.Refresh();
    }

    private void bUp_Click(object sender, EventArgs e)
    {
      foreach (ObjectBase obj in gOutput.Selected)
      {
        gOutput.Grid.SuspendRefresh();
        gOutput.RowSource.Remove(obj);
        rows.Remove(obj.ObjectId);
        gOutput.Grid.ResumeRefresh();
      }
      gOutput.Refresh();
    }

    private void AddRow(ObjectBase obj, bool getVersions)
    {
      if (rows.ContainsKey(obj.ObjectId))
        return;
      rows[obj.ObjectId] = obj;
      LinkList links;
      links = DatabaseHelper.Connector.LoadLinks(obj.Id, Guid.Empty, obj.Chapter, 0, ObjectType.Empty, global::Service.IxsafenDateTime.CurrentTime);
      foreach (BaseLink link in links)
      {
        if (link.ChildRow != null)
          AddRow(link.ChildRow, true);
        if (link is Link)
        {
          Link l = link as Link;
          foreach (PropertyTemplate pr in l.PropertiesTemplates)
            if (l[pr.Name] is ObjectBase)
            {
              AddRow(l[pr.Name] as ObjectBase, true);
            }
        }
      }
      if (obj is Row)
      {
        Row r = obj as Row;
        foreach (PropertyTemplate pr in r.PropertiesTemplates)
          if (r[pr.Name] is ObjectBase)
          {
            AddRow(r[pr.Name] as ObjectBase, true);
          }
      }
      if (getVersions)
      {
        ObjectBaseList links1;
        links1 = DatabaseHelper.Connector.LoadRows(obj.ProductId, Guid.Empty, obj.PartId, 0, ObjectType.Empty, obj.Chapter);
        foreach (ObjectBase link in links1)
        {
          AddRow(link, false);
        }
      }
    }



    private void configTree_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
    {
      ObjectBaseList list = Calculation.Database.QueryCommands.GetChapterRows(configTree.SelectedChapter, true, false, false, null);
      gInput.Comparer = new ObjectsGridViewComparer(System.ComponentModel.ListSortDirection.Ascending, "Name", true);
      gInput.RowSource = list;
    }

    private void buttonSpecAny1_Click(object sender, EventArgs e)
    {
      openFileDialog.Filter = "Файлы портфеля (*" + Calculation.Controls.Service.ObjectsIEManager.Extension + ")|*" + Calculation.Controls.Service.ObjectsIEManager.Extension;
      if (openFileDialog.ShowDialog() == DialogResult.OK)
      {
        tbName.Text = openFileDialog.FileName;
      }
    }

    private void bExport_Click(object sender, EventArgs e)
    {
      if (tbName.Text != System.String.Empty)
      {
        Calculation.Controls.Service.ObjectsIEManager manager = new Calculation.Controls.Service.ObjectsIEManager();
        manager.Export(tbName.Text, gOutput.RowSource as DBObjectList, null);
      }
    }

    private void bClose_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }


    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Calculation.Dialogs.ExportForm));
      this.alnezaSplitContainer1 = new Calculation.Controls.IxsafenSplitContainer();
      this.gInput = new Calculation.Controls.IxsafenDataGridView();
      this.collapsibleSplitter1 = new Calculation.Controls.CollapsibleSplitter();
      this.ixsafenPanel3 = new Calculation.Controls.IxsafenPanel();
      this.bUp = new Calculation.BaseControls.IxsafenButton();
      this.bDown = new Calculation.BaseControls.IxsafenButton();
      this.configTree = new Calculation.Controls.ConfigTree();
      this.gOutput = new Calculation.Controls.IxsafenDataGridView();
      this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
      this.alnezaLabel1 = new Calculation.BaseControls.IxsafenLabel();
      this.tbName = new Calculation.BaseControls.IxsafenTextBox();
      this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
      this.bClose = new Calculation.BaseControls.IxsafenButton();
      this.bExport = new Calculation.BaseControls.IxsafenButton();
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
      this.alnezaSplitContainer1.SuspendLayout();
      this.ixsafenPanel3.SuspendLayout();
      this.ixsafenPanel2.SuspendLayout();
      this.ixsafenPanel1.SuspendLayout();
      this.statusStrip1.SuspendLayout();
      this.SuspendLayout();
      // the containers' children, which the designer code does not place
      this.alnezaSplitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.alnezaSplitContainer1.Panel1.Controls.Add(this.gInput);
      this.alnezaSplitContainer1.Panel1.Controls.Add(this.collapsibleSplitter1);
      this.alnezaSplitContainer1.Panel1.Controls.Add(this.configTree);
      this.alnezaSplitContainer1.Panel2.Controls.Add(this.gOutput);
      this.alnezaSplitContainer1.Panel2.Controls.Add(this.ixsafenPanel3);
      this.gInput.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gInput.Name = "gInput";
      this.gOutput.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gOutput.Name = "gOutput";
      this.ixsafenPanel3.Controls.Add(this.bUp);
      this.ixsafenPanel3.Controls.Add(this.bDown);
      this.ixsafenPanel3.Dock = System.Windows.Forms.DockStyle.Left;
      this.ixsafenPanel3.Width = 40;
      this.ixsafenPanel2.Controls.Add(this.alnezaLabel1);
      this.ixsafenPanel2.Controls.Add(this.tbName);
      this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Top;
      this.ixsafenPanel2.Height = 40;
      this.ixsafenPanel1.Controls.Add(this.bExport);
      this.ixsafenPanel1.Controls.Add(this.bClose);
      this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.ixsafenPanel1.Height = 50;
      this.statusStrip1.Items.Add(this.toolStripProgressBar1);
      // 
      // collapsibleSplitter1
      // 
      this.collapsibleSplitter1.AnimationDelay = 20;
      this.collapsibleSplitter1.AnimationStep = 20;
      this.collapsibleSplitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
      this.collapsibleSplitter1.ControlToHide = null;
      this.collapsibleSplitter1.ExpandParentForm = false;
      this.collapsibleSplitter1.Location = new System.Drawing.Point(235, 0);
      this.collapsibleSplitter1.Name = "collapsibleSplitter1";
      this.collapsibleSplitter1.TabIndex = 2;
      this.collapsibleSplitter1.TabStop = false;
      this.collapsibleSplitter1.UseAnimations = false;
      this.collapsibleSplitter1.VisualStyle = Calculation.Controls.VisualStyles.Mozilla;
      // 
      // bUp
      // 
      this.bUp.Image = ((System.Drawing.Image)(resources.GetObject("bUp.Image")));
      this.bUp.Location = new System.Drawing.Point(5, 72);
      this.bUp.Name = "bUp";
      this.bUp.Size = new System.Drawing.Size(30, 30);
      this.bUp.TabIndex = 1;
      this.bUp.Click += new System.EventHandler(this.bUp_Click);
      // 
      // bDown
      // 
      this.bDown.Image = ((System.Drawing.Image)(resources.GetObject("bDown.Image")));
      this.bDown.Location = new System.Drawing.Point(4, 118);
      this.bDown.Name = "bDown";
      this.bDown.Size = new System.Drawing.Size(30, 30);
      this.bDown.TabIndex = 0;
      this.bDown.Click += new System.EventHandler(this.bDown_Click);
      // 
      // configTree
      // 
      this.configTree.AutoScroll = true;
      this.configTree.AvailableChapters = null;
      this.configTree.Config = null;
      this.configTree.CreateSubchapters = true;
      this.configTree.Dock = System.Windows.Forms.DockStyle.Left;
      this.configTree.EnableDragDrop = false;
      this.configTree.HotTracking = true;
      this.configTree.ImageIndex = 0;
      this.configTree.ImageKey = "";
      this.configTree.Indent = 19;
      this.configTree.LineColor = System.Drawing.Color.Black;
      this.configTree.Location = new System.Drawing.Point(0, 0);
      this.configTree.MultiSelect = false;
      this.configTree.Name = "configTree";
      this.configTree.NotAvailableChapters = null;
      this.configTree.SelectedChapter = null;
      this.configTree.ShowChapterName = false;
      this.configTree.ShowCheckBoxes = false;
      this.configTree.ShowLines = true;
      this.configTree.ShowNodeToolTips = true;
      this.configTree.ShowPlusMinus = true;
      this.configTree.Size = new System.Drawing.Size(195, 476);
      this.configTree.TabIndex = 0;
      this.configTree.AfterSelect += new Calculation.BaseControls.IxsafenTreeViewEventHandler(this.configTree_AfterSelect);
      // 
      // openFileDialog
      // 
      this.openFileDialog.CheckFileExists = false;
      // 
      // alnezaLabel1
      // 
      this.alnezaLabel1.Location = new System.Drawing.Point(13, 14);
      this.alnezaLabel1.Name = "alnezaLabel1";
      this.alnezaLabel1.Size = new System.Drawing.Size(54, 13);
      this.alnezaLabel1.TabIndex = 3;
      this.alnezaLabel1.Text = "Имя файла";
      // 
      // tbName
      // 
      this.tbName.Location = new System.Drawing.Point(86, 10);
      this.tbName.Name = "tbName";
      this.tbName.Size = new System.Drawing.Size(544, 20);
      this.tbName.TabIndex = 2;
      // 
      // bClose
      // 
      this.bClose.Location = new System.Drawing.Point(324, 15);
      this.bClose.Name = "bClose";
      this.bClose.Size = new System.Drawing.Size(90, 25);
      this.bClose.TabIndex = 1;
      this.bClose.Text = "Закрыть";
      this.bClose.Click += new System.EventHandler(this.bClose_Click);
      // 
      // bExport
      // 
      this.bExport.Location = new System.Drawing.Point(208, 15);
      this.bExport.Name = "bExport";
      this.bExport.Size = new System.Drawing.Size(90, 25);
      this.bExport.TabIndex = 0;
      this.bExport.Text = "Экспорт";
      this.bExport.Click += new System.EventHandler(this.bExport_Click);
      // 
      // statusStrip1
      // 
      this.statusStrip1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
      this.statusStrip1.Location = new System.Drawing.Point(0, 594);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
      this.statusStrip1.Size = new System.Drawing.Size(642, 22);
      this.statusStrip1.TabIndex = 3;
      this.statusStrip1.Text = "statusStrip1";
      this.toolStripProgressBar1.Name = "toolStripProgressBar1";
      this.toolStripProgressBar1.Size = new System.Drawing.Size(300, 16);
      // 
      // ExportForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(642, 616);
      this.Controls.Add(this.alnezaSplitContainer1);
      this.Controls.Add(this.ixsafenPanel2);
      this.Controls.Add(this.ixsafenPanel1);
      this.Controls.Add(this.statusStrip1);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ExportForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Экспорт данных";
      this.alnezaSplitContainer1.ResumeLayout(false);
      this.ixsafenPanel3.ResumeLayout(false);
      this.ixsafenPanel2.ResumeLayout(false);
      this.ixsafenPanel2.PerformLayout();
      this.ixsafenPanel1.ResumeLayout(false);
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
