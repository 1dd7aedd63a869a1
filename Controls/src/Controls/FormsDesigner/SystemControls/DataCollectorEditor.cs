/*
 * Edits a DataCollectorRow in two tabs. On the settings tab, text boxes and check boxes read and
 * write the row properties named by their PropName. On the queue tab, a grid shows the list
 * returned by the row's GetObjects. OnAfterSetObjects reads Row after the base call, so the grid
 * is filled only once a row is attached. The chapter box keeps a chapter Type in the row:
 * EditButtonClick writes it and GetViewValue maps it back for display, while deletes from the grid
 * pass through a confirmation in BeforeObjectDeleted.
 */
using System;
using System.Collections.Generic;
using Calculation.Controls.FormsDesigner;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.BaseControls;
using Interfaces;
using Calculation.Controls.Dialogs;
using Service;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
  /// <summary>
  /// Property panel for a DataCollectorRow. The first tab binds its editors to row properties
  /// through PropName; the second lists the row's queued objects.
  /// </summary>
  public class DataCollectorEditor : FormUserControl
  {
    private FormTextBox formTextBox1;
    private FormTextBox formTextBox2;
    private FormTextBox formTextBox15;
    private FormCheckBox formCheckBox1;
    private FormCheckBox formCheckBox2;
    private FormTabControl formTabControl1;
    private IxsafenTabPage ixsafenTabPage1;
    private IxsafenTabPage ixsafenTabPage2;
    /// <summary>
    /// Grid on the queue tab; its rows come from the attached row, not from a chapter query.
    /// </summary>
    private IxsafenDataGridView ixsafenDataGridView1;
    private System.ComponentModel.IContainer components = null;

    public DataCollectorEditor()
    {
      InitializeComponent();
    }

    public override void OnAfterSetObjects()
    {
      base.OnAfterSetObjects();

      // Row must be a DataCollectorRow, or the cast gives null and GetObjects fails.
      DataCollectorRow row = Row as DataCollectorRow;
      ObjectBaseList list = row.GetObjects();

      // This is switched off before RowSource is set, because the designer default is true and the
      // list comes from the row instead.
      ixsafenDataGridView1.NeedCreateGridRowSource = false; 
      ixsafenDataGridView1.RowSource = list;
    }

    private void formTextBox1_EditButtonClick(object sender, ValueChangingEventArgs e)
    {
      ChapterSelectorDlg dlg = new ChapterSelectorDlg(Part.ActivePart.Config, false);
      // On cancel, e.NewValue is left untouched, so the stored Type stays as it was.
      if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        // This stores the chapter's Type, not its caption. GetViewValue turns it back into a
        // caption for display.
        e.NewValue = dlg.ConfigTree.SelectedChapter.Type;
      }
    }

    /// <summary>
    /// An empty or unknown type shows the prompt text instead of a caption.
    /// </summary>
    private void formTextBox1_GetViewValue(object sender, ValueChangingEventArgs e)
    {
      // Convert.ToString turns a null NewValue into a string, so an unset property reaches
      // FindChapter without throwing.
      BaseChapter chapter = Part.ActivePart.FindChapter(Convert.ToString(e.NewValue));
      if (chapter != null)
      {
        e.NewValue = chapter.Caption;
      }
      else
        e.NewValue = "Выберите раздел";
    }

    private void formTextBox2_Load(object sender, EventArgs e)
    {
    }

    private void formCheckBox1_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// On Yes, this deletes every object in each selected row's Tag list. Rows whose Tag is not an
    /// ObjectBaseList are skipped. Handled is set for both answers.
    /// </summary>
    private void ixsafenDataGridView1_BeforeObjectDeleted(object sender, ObjectEventArgs e)
    {
      if (IxsafenMessage.ShowQuestion("Удалить выбранные объекты из очереди?") == MessageResult.Yes)
      {
        // Each selected grid row carries its own list of objects in Tag, so one row can stand for
        // several deletes; two selected rows holding 3 and 2 objects delete 5 objects.
        foreach (DBObject row in ixsafenDataGridView1.Selected)
        {
          ObjectBaseList list = row.Tag as ObjectBaseList;
          if (list != null)
          {
            foreach (DBObject obj in list)
            {
              obj.Delete();
            }
          }
        }        
      }
      else
      {
        // Clearing Objects on No leaves nothing for the grid to delete.
        e.Objects = null;
      }
      e.Handled = true;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// formTextBox1 gets the value handlers and the grid gets the delete handler; the other editors
    /// rely on PropName binding alone. The tab control fills the panel, and the settings tab is
    /// selected first.
    /// </summary>
    private void InitializeComponent()
    {
      this.formTextBox1 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
      this.formTextBox2 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
      this.formTextBox15 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
      this.formCheckBox1 = new Calculation.Controls.FormsDesigner.Controls.FormCheckBox();
      this.formCheckBox2 = new Calculation.Controls.FormsDesigner.Controls.FormCheckBox();
      this.formTabControl1 = new Calculation.Controls.FormsDesigner.Controls.FormTabControl();
      this.ixsafenTabPage2 = new Calculation.Controls.IxsafenTabPage();
      this.ixsafenDataGridView1 = new Calculation.Controls.IxsafenDataGridView();
      this.ixsafenTabPage1 = new Calculation.Controls.IxsafenTabPage();
      ((System.ComponentModel.ISupportInitialize)(this.formTabControl1)).BeginInit();
      this.formTabControl1.SuspendLayout();
      this.ixsafenTabPage2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.ixsafenDataGridView1)).BeginInit();
      this.ixsafenTabPage1.SuspendLayout();
      this.SuspendLayout();
      // 
      // formTextBox1
      // 
      this.formTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.formTextBox1.BackColor = System.Drawing.Color.Transparent;
      this.formTextBox1.EnabledEditor = true;
      this.formTextBox1.Hidded = false;
      this.formTextBox1.Index = 0;
      this.formTextBox1.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Left;
      this.formTextBox1.Location = new System.Drawing.Point(3, 9);
      this.formTextBox1.Name = "formTextBox1";
      this.formTextBox1.PropertyImage = null;
      this.formTextBox1.PropName = "DataChapter";
      this.formTextBox1.SetOnChange = false;
      this.formTextBox1.Size = new System.Drawing.Size(560, 20);
      this.formTextBox1.TabIndex = 0;
      this.formTextBox1.VisibleEditor = true;
      this.formTextBox1.EditButtonClick += new Calculation.Controls.ValueChangingEventHandler(this.formTextBox1_EditButtonClick);
      this.formTextBox1.GetViewValue += new Calculation.Controls.ValueChangingEventHandler(this.formTextBox1_GetViewValue);
      // 
      // formTextBox2
      // 
      this.formTextBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.formTextBox2.BackColor = System.Drawing.Color.Transparent;
      this.formTextBox2.EnabledEditor = true;
      this.formTextBox2.Hidded = false;
      this.formTextBox2.Index = 0;
      this.formTextBox2.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Left;
      this.formTextBox2.Location = new System.Drawing.Point(3, 35);
      this.formTextBox2.Name = "formTextBox2";
      this.formTextBox2.PropertyImage = null;
      this.formTextBox2.PropName = "Name";
      this.formTextBox2.SetOnChange = false;
      this.formTextBox2.Size = new System.Drawing.Size(560, 20);
      this.formTextBox2.TabIndex = 1;
      this.formTextBox2.VisibleEditor = true;
      this.formTextBox2.Load += new System.EventHandler(this.formTextBox2_Load);
      // 
      // formTextBox15
      // 
      this.formTextBox15.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.formTextBox15.BackColor = System.Drawing.Color.Transparent;
      this.formTextBox15.EnabledEditor = true;
      this.formTextBox15.Hidded = false;
      this.formTextBox15.Index = 0;
      this.formTextBox15.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.Left;
      this.formTextBox15.Location = new System.Drawing.Point(3, 61);
      this.formTextBox15.Name = "formTextBox15";
      this.formTextBox15.PropertyImage = null;
      this.formTextBox15.PropName = "Comment";
      this.formTextBox15.SetOnChange = false;
      this.formTextBox15.Size = new System.Drawing.Size(560, 20);
      this.formTextBox15.TabIndex = 12;
      this.formTextBox15.VisibleEditor = true;
      // 
      // formCheckBox1
      // 
      this.formCheckBox1.BackColor = System.Drawing.Color.Transparent;
      this.formCheckBox1.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
      this.formCheckBox1.ControlText = "AddOnCommit";
      this.formCheckBox1.Hidded = false;
      this.formCheckBox1.Index = 0;
      this.formCheckBox1.Location = new System.Drawing.Point(3, 87);
      this.formCheckBox1.Name = "formCheckBox1";
      this.formCheckBox1.PropIndex = -1;
      this.formCheckBox1.PropName = "AddOnCommit";
      this.formCheckBox1.Size = new System.Drawing.Size(560, 20);
      this.formCheckBox1.TabIndex = 13;
      this.formCheckBox1.Load += new System.EventHandler(this.formCheckBox1_Load);
      // 
      // formCheckBox2
      // 
      this.formCheckBox2.BackColor = System.Drawing.Color.Transparent;
      this.formCheckBox2.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
      this.formCheckBox2.ControlText = "AddManual";
      this.formCheckBox2.Hidded = false;
      this.formCheckBox2.Index = 0;
      this.formCheckBox2.Location = new System.Drawing.Point(3, 113);
      this.formCheckBox2.Name = "formCheckBox2";
      this.formCheckBox2.PropIndex = -1;
      this.formCheckBox2.PropName = "AddManual";
      this.formCheckBox2.Size = new System.Drawing.Size(560, 20);
      this.formCheckBox2.TabIndex = 14;
      // 
      // formTabControl1
      // 
      this.formTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.formTabControl1.Location = new System.Drawing.Point(0, 0);
      this.formTabControl1.Name = "formTabControl1";
      this.formTabControl1.SelectedIndex = 0;
      this.formTabControl1.SelectedPage = this.ixsafenTabPage1;
      this.formTabControl1.SelectedTabPage = this.ixsafenTabPage1;
      this.formTabControl1.Size = new System.Drawing.Size(589, 416);
      this.formTabControl1.TabIndex = 15;
      this.formTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.ixsafenTabPage1,
            this.ixsafenTabPage2});
      // 
      // ixsafenTabPage2
      // 
      this.ixsafenTabPage2.Controls.Add(this.ixsafenDataGridView1);
      this.ixsafenTabPage2.Name = "ixsafenTabPage2";
      this.ixsafenTabPage2.Size = new System.Drawing.Size(583, 388);
      this.ixsafenTabPage2.Text = "Объекты в очереди";
      this.ixsafenTabPage2.ToolTipTitle = "";
      this.ixsafenTabPage2.UniqueName = null;
      // 
      // ixsafenDataGridView1
      // 
      this.ixsafenDataGridView1.AddMode = false;
      this.ixsafenDataGridView1.CanFilterRows = true;
      this.ixsafenDataGridView1.Chapter = null;
      this.ixsafenDataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ixsafenDataGridView1.EnableEditing = false;
      this.ixsafenDataGridView1.Location = new System.Drawing.Point(0, 0);
      this.ixsafenDataGridView1.MultiSelect = true;
      this.ixsafenDataGridView1.Name = "ixsafenDataGridView1";
      this.ixsafenDataGridView1.NeedCreateGridRowSource = true;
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
      this.ixsafenDataGridView1.ShowToolbar = true;
      this.ixsafenDataGridView1.Size = new System.Drawing.Size(583, 388);
      this.ixsafenDataGridView1.TabIndex = 0;
      this.ixsafenDataGridView1.UseCachedObject = true;
      this.ixsafenDataGridView1.UseCachedRows = true;
      this.ixsafenDataGridView1.VisibleCommands = Calculation.Controls.VisibleDataControlCommandEnum.All;
      this.ixsafenDataGridView1.СompareChapters = Calculation.Controls.CompareChaptersEnum.Default;
      this.ixsafenDataGridView1.BeforeObjectDeleted += new Calculation.Controls.ObjectEventHandler(this.ixsafenDataGridView1_BeforeObjectDeleted);
      // 
      // ixsafenTabPage1
      // 
      this.ixsafenTabPage1.Controls.Add(this.formCheckBox2);
      this.ixsafenTabPage1.Controls.Add(this.formTextBox1);
      this.ixsafenTabPage1.Controls.Add(this.formTextBox2);
      this.ixsafenTabPage1.Controls.Add(this.formTextBox15);
      this.ixsafenTabPage1.Controls.Add(this.formCheckBox1);
      this.ixsafenTabPage1.Name = "ixsafenTabPage1";
      this.ixsafenTabPage1.Size = new System.Drawing.Size(583, 388);
      this.ixsafenTabPage1.Text = "Настройки";
      this.ixsafenTabPage1.ToolTipTitle = "";
      this.ixsafenTabPage1.UniqueName = null;
      // 
      // DataCollectorEditor
      // 
      this.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
      this.Appearance.Options.UseBackColor = true;
      this.Controls.Add(this.formTabControl1);
      this.MinimumDialogSize = new System.Drawing.Size(589, 416);
      this.Name = "DataCollectorEditor";
      this.Size = new System.Drawing.Size(589, 416);
      ((System.ComponentModel.ISupportInitialize)(this.formTabControl1)).EndInit();
      this.formTabControl1.ResumeLayout(false);
      this.ixsafenTabPage2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.ixsafenDataGridView1)).EndInit();
      this.ixsafenTabPage1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  }
}
