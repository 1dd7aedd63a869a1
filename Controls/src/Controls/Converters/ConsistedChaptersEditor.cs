/*
 * Edits which chapters a configuration chapter links to, as a list of LinkTemplate entries.
 * ConsistedChaptersEditor gathers the chapters under "AllCh" of the instance's top
 * MainConfigChapter, keeps the ChapterElement ones and passes them with the property's
 * LinkTemplateList to ConsistedChaptersDlg. The dialog shows those candidates on the left and the
 * current links on the right; add actions build a LinkTemplate from the chosen chapter and append
 * it, remove actions delete the selected link, and each change rebuilds both boxes through
 * RefreshItems. Because the list is changed in place, the editor returns the same instance and
 * Cancel reverts nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;
using System.Drawing;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.BaseControls;

namespace Calculation.Controls.Converters
{
  /// <summary>
  /// Modal editor for a chapter's LinkTemplateList; the dialog edits that list in place and the
  /// same instance is returned.
  /// </summary>
  class ConsistedChaptersEditor : UITypeEditor
  {
    protected virtual Type GetItemType(IList coll)
    {
      PropertyInfo pi = coll.GetType().GetProperty("Item", new Type[] { typeof(int) });
      return pi.PropertyType;
    }

    /// <summary>
    /// A null value leaves list null, and the RefreshItems call in the dialog constructor then
    /// throws on List.Count.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      LinkTemplateList list = ((LinkTemplateList)value);
      BaseChapterList chapters = new BaseChapterList();
      // For an instance that is not a Chapter the source list stays empty and the dialog offers
      // nothing to add.
      if (context.Instance is Chapter)
      {
        // configch is null when the top chapter is not a MainConfigChapter, and the next line then
        // throws.
        MainConfigChapter configch = (context.Instance as Chapter).TopChapter as MainConfigChapter;
        // The offered chapters are those that GetChildChapters returns for the chapter named
        // "AllCh" in the config's Part.
        chapters = configch.Part.FindChapter("AllCh").GetChildChapters();
      }
      BaseChapterList chapters1 = new BaseChapterList();
      // Only ChapterElement entries are offered, since the dialog's add handlers build links from
      // a ChapterElement.
      foreach (BaseChapter b in chapters)
      {
        if (b is ChapterElement)
          chapters1.Add(b);
      }
      // Chapters already linked stay in the left box, and nothing in the dialog prevents linking
      // the same chapter twice.
      using (ConsistedChaptersDlg dlg = new ConsistedChaptersDlg(list, chapters1))
      {
        if (dlg.ShowDialog() == DialogResult.OK)
        {
        }
      }

      return value;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
      return false;
    }

    public override void PaintValue(PaintValueEventArgs e)
    {
      Rectangle bounds = e.Bounds;
      bounds.Width--;
      bounds.Height--;
      e.Graphics.DrawRectangle(System.Drawing.SystemPens.WindowFrame, bounds);
    }
  }

  public class ConsistedChaptersDlg : OKCancelDialog
  {
    /// <summary>
    /// This is the same LinkTemplateList instance the property holds; every add and remove writes
    /// to it directly.
    /// </summary>
    private LinkTemplateList list;
    private BaseChapterList chapters;
    private BasePropertyGrid PropertyGrid;
    private IxsafenListBox lbSelected;
    private IxsafenListBox lbAll;
    private IxsafenLabel alnezaLabel2;
    private IxsafenLabel alnezaLabel1;
    private IxsafenButton bRemove;
    private IxsafenButton bAdd;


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

    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
      System.Windows.Forms.ToolStripSystemRenderer renderer1 = new System.Windows.Forms.ToolStripSystemRenderer();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsistedChaptersDlg));
      this.lbAll = new Calculation.BaseControls.IxsafenListBox();
      this.lbSelected = new Calculation.BaseControls.IxsafenListBox();
      this.PropertyGrid = new Calculation.BaseControls.BasePropertyGrid();
      this.alnezaLabel1 = new Calculation.BaseControls.IxsafenLabel();
      this.alnezaLabel2 = new Calculation.BaseControls.IxsafenLabel();
      this.bAdd = new Calculation.BaseControls.IxsafenButton();
      this.bRemove = new Calculation.BaseControls.IxsafenButton();
      ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.lbAll)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbSelected)).BeginInit();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.bAdd);
      this.panel1.Controls.Add(this.bRemove);
      this.panel1.Controls.Add(this.alnezaLabel2);
      this.panel1.Controls.Add(this.alnezaLabel1);
      this.panel1.Controls.Add(this.PropertyGrid);
      this.panel1.Controls.Add(this.lbSelected);
      this.panel1.Controls.Add(this.lbAll);
      this.panel1.Size = new System.Drawing.Size(648, 384);
      // 
      // okCancelBar
      // 
      this.okCancelBar.Location = new System.Drawing.Point(0, 384);
      this.okCancelBar.Size = new System.Drawing.Size(648, 49);
      // 
      // lbAll
      // 
      this.lbAll.Location = new System.Drawing.Point(3, 28);
      this.lbAll.Name = "lbAll";
      this.lbAll.Size = new System.Drawing.Size(176, 352);
      this.lbAll.TabIndex = 0;
      this.lbAll.SelectedIndexChanged += new System.EventHandler(this.lbAll_SelectedIndexChanged);
      this.lbAll.DoubleClick += new System.EventHandler(this.lbAll_DoubleClick);
      this.lbAll.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbAll_MouseDoubleClick);
      this.lbAll.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbAll_MouseDown);
      // 
      // lbSelected
      // 
      this.lbSelected.Location = new System.Drawing.Point(226, 28);
      this.lbSelected.Name = "lbSelected";
      this.lbSelected.Size = new System.Drawing.Size(182, 352);
      this.lbSelected.TabIndex = 1;
      this.lbSelected.SelectedIndexChanged += new System.EventHandler(this.lbSelected_SelectedIndexChanged);
      this.lbSelected.DoubleClick += new System.EventHandler(this.lbSelected_DoubleClick);
      this.lbSelected.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbSelected_MouseDoubleClick);
      // 
      // PropertyGrid
      // 
      this.PropertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.PropertyGrid.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
      this.PropertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
      this.PropertyGrid.Location = new System.Drawing.Point(414, 0);
      this.PropertyGrid.Name = "PropertyGrid";
      this.PropertyGrid.Renderer = renderer1;
      this.PropertyGrid.Size = new System.Drawing.Size(240, 384);
      this.PropertyGrid.SpliterSet = false;
      this.PropertyGrid.TabIndex = 2;
      // 
      // alnezaLabel1
      // 
      this.alnezaLabel1.Location = new System.Drawing.Point(3, 3);
      this.alnezaLabel1.Name = "alnezaLabel1";
      this.alnezaLabel1.Size = new System.Drawing.Size(64, 13);
      this.alnezaLabel1.TabIndex = 3;
      this.alnezaLabel1.Text = "Все разделы";
      // 
      // alnezaLabel2
      // 
      this.alnezaLabel2.Location = new System.Drawing.Point(230, 3);
      this.alnezaLabel2.Name = "alnezaLabel2";
      this.alnezaLabel2.Size = new System.Drawing.Size(135, 13);
      this.alnezaLabel2.TabIndex = 3;
      this.alnezaLabel2.Text = "Использующиеся разделы";
      // 
      // bAdd
      // 
      this.bAdd.Image = ((System.Drawing.Image)(resources.GetObject("bAdd.Image")));
      this.bAdd.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      this.bAdd.Location = new System.Drawing.Point(185, 130);
      this.bAdd.Name = "bAdd";
      this.bAdd.Size = new System.Drawing.Size(35, 35);
      this.bAdd.TabIndex = 4;
      this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
      // 
      // bRemove
      // 
      this.bRemove.Image = ((System.Drawing.Image)(resources.GetObject("bRemove.Image")));
      this.bRemove.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      this.bRemove.Location = new System.Drawing.Point(185, 195);
      this.bRemove.Name = "bRemove";
      this.bRemove.Size = new System.Drawing.Size(35, 35);
      this.bRemove.TabIndex = 4;
      this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
      // 
      // ConsistedChaptersDlg
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ClientSize = new System.Drawing.Size(648, 433);
      this.MinimumSize = new System.Drawing.Size(656, 459);
      this.Name = "ConsistedChaptersDlg";
      this.Text = "Разделы";
      ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.lbAll)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.lbSelected)).EndInit();
      this.ResumeLayout(false);

    }

    public ConsistedChaptersDlg(LinkTemplateList list, BaseChapterList chapters)
    {
      InitializeComponent();
      // Both lists must be set before RefreshItems, which reads each of them.
      this.Chapters = chapters;
      this.List = list;
      this.RefreshItems();
    }
    /// <summary>
    /// Setting List or Chapters after construction does not refresh the boxes; they show the new
    /// lists only after the next add or remove calls RefreshItems.
    /// </summary>
    public LinkTemplateList List
    {
      get { return list; }
      set { list = value; }
    }
    public BaseChapterList Chapters
    {
      get { return chapters; }
      set { chapters = value; }
    }

    /// <summary>
    /// Both boxes are cleared and refilled in full on each change, in the index order of Chapters
    /// and List.
    /// </summary>
    private void RefreshItems()
    {
      this.lbAll.Items.Clear();
      for (int i = 0; i < Chapters.Count; i++)
      {
        this.lbAll.Items.Add(Chapters[i]);
      }
      this.lbSelected.Items.Clear();
      for (int i = 0; i < List.Count; i++)
      {
        this.lbSelected.Items.Add(List[i]);
      }
    }
    /// <summary>
    /// Double-click removes the selected link as bRemove_Click does, but without selecting another
    /// row afterwards.
    /// </summary>
    private void lbSelected_DoubleClick(object sender, EventArgs e)
    {
      if (this.lbSelected.SelectedItem != null)
      {
        this.List.Remove((LinkTemplate)this.lbSelected.SelectedItem);
        this.RefreshItems();
      }
    }
    /// <summary>
    /// Double-click appends a link for the selected chapter; with no selection or a
    /// non-ChapterElement item it does nothing.
    /// </summary>
    private void lbAll_DoubleClick(object sender, EventArgs e)
    {
      ChapterElement ch = this.lbAll.SelectedItem as ChapterElement;
      if (ch == null)
        return;
      // Links built here carry only the chapter's ProductId, unlike bAdd_Click, which passes the
      // ChapterElement itself.
      LinkTemplate templ = new LinkTemplate(ch.ProductId);
      List.Add(templ);
      this.RefreshItems();
    }
    private void lbSelected_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Selecting a link shows it in the property grid; a null selection clears the grid.
      this.PropertyGrid.SelectedObject = this.lbSelected.SelectedItem;
    }

    /// <summary>
    /// Repeats the ProductId-based add of lbAll_DoubleClick for the mouse double-click event.
    /// </summary>
    private void lbAll_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      ChapterElement ch = this.lbAll.SelectedItem as ChapterElement;
      if (ch == null)
        return;
      LinkTemplate templ = new LinkTemplate(ch.ProductId);
      List.Add(templ);
      this.RefreshItems();
    }

    private void lbSelected_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (this.lbSelected.SelectedItem != null)
      {
        this.List.Remove((LinkTemplate)this.lbSelected.SelectedItem);
        this.RefreshItems();
      }
    }


    #endregion

    private void lbAll_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    private void lbAll_MouseDown(object sender, MouseEventArgs e)
    {
    }

    private void bAdd_Click(object sender, EventArgs e)
    {
      if (this.lbAll.SelectedItem != null)
      {
        // Through ConsistedChaptersEditor lbAll holds only ChapterElement items, so selch is not
        // null here.
        ChapterElement selch = this.lbAll.SelectedItem as ChapterElement;
        LinkTemplate templ = new LinkTemplate(selch);
        List.Add(templ);
        this.RefreshItems();
        // Selecting the new link after the rebuild shows it in the property grid via
        // lbSelected_SelectedIndexChanged.
        this.lbSelected.SelectedItem = templ;
      }
    }

    private void bRemove_Click(object sender, EventArgs e)
    {
      if (this.lbSelected.SelectedItem != null)
      {
        this.List.Remove((LinkTemplate)this.lbSelected.SelectedItem);
        this.RefreshItems();
        // The guard is needed because an empty box has no index 0; otherwise the first remaining
        // link is selected so the grid keeps showing one.
        if (this.lbSelected.Items.Count > 0)
            this.lbSelected.SelectedIndex = 0;
      }
    }
  }
}
