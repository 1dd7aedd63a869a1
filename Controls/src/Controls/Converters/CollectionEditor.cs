/*
 * Edits the items of an IList property in a modal dialog. CollectionEditor takes the item type
 * from the list's int indexer and hands the list and that type to CollectionEditorDlg, which
 * mirrors the list in a list box and shows the selected item in a property grid. Add creates an
 * item of that type with Activator and appends it, and Remove deletes the selected one; lists that
 * implement IChangeableList get OnChanged after each, and RefreshItems then rebuilds the box.
 * Every change goes straight into the list, so the same value is returned and Cancel reverts
 * nothing.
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
  /// Modal editor for an IList property; the dialog edits the list in place, so the same instance
  /// is returned.
  /// </summary>
  class CollectionEditor : UITypeEditor
  {
    protected virtual Type GetItemType(IList coll)
    {
      // Matching the int parameter selects the positional indexer even if other indexers exist;
      // List<Foo> yields Foo. Without a public int indexer pi is null and this throws.
      PropertyInfo pi = coll.GetType().GetProperty("Item", new Type[] { typeof(int) });
      return pi.PropertyType;
    }

    /// <summary>
    /// A null value makes GetItemType throw, since the cast passes null on and coll.GetType() is
    /// then called on it.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      IList list = (IList)value;
      Type itemtype = GetItemType(list);
      using (CollectionEditorDlg dlg = new CollectionEditorDlg(list, itemtype))
      {
        // Nothing happens on OK: adds, removes and grid edits were already applied to the list, so
        // the result is not needed.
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
      // DrawRectangle covers one pixel more than Width and Height, so shrinking by one keeps the
      // frame inside bounds: 20x16 bounds draw pixels 0..19 by 0..15.
      Rectangle bounds = e.Bounds;
      bounds.Width--;
      bounds.Height--;
      e.Graphics.DrawRectangle(System.Drawing.SystemPens.WindowFrame, bounds);
    }
  }

  public class CollectionEditorDlg : OKCancelDialog
  {
    private IList list;
    private Type itemtype;
    protected IxsafenButton bRemove;
    protected IxsafenButton bAdd;
    protected BasePropertyGrid PropertyGrid;
    private IxsafenListBox lbItems;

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
      this.bAdd = new Calculation.BaseControls.IxsafenButton();
      this.bRemove = new Calculation.BaseControls.IxsafenButton();
      this.PropertyGrid = new Calculation.BaseControls.BasePropertyGrid();
      this.lbItems = new Calculation.BaseControls.IxsafenListBox();
      ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.lbItems)).BeginInit();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.lbItems);
      this.panel1.Controls.Add(this.PropertyGrid);
      this.panel1.Controls.Add(this.bRemove);
      this.panel1.Controls.Add(this.bAdd);
      this.panel1.Size = new System.Drawing.Size(628, 334);
      // 
      // okCancelBar
      // 
      this.okCancelBar.Location = new System.Drawing.Point(0, 334);
      this.okCancelBar.Size = new System.Drawing.Size(628, 49);
      // 
      // bAdd
      // 
      this.bAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.bAdd.Location = new System.Drawing.Point(5, 303);
      this.bAdd.Name = "bAdd";
      this.bAdd.Size = new System.Drawing.Size(101, 25);
      this.bAdd.TabIndex = 0;
      this.bAdd.Text = "Добавить";
      this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
      // 
      // bRemove
      // 
      this.bRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.bRemove.Location = new System.Drawing.Point(118, 303);
      this.bRemove.Name = "bRemove";
      this.bRemove.Size = new System.Drawing.Size(101, 25);
      this.bRemove.TabIndex = 1;
      this.bRemove.Text = "Удалить";
      this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
      // 
      // PropertyGrid
      // 
      this.PropertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.PropertyGrid.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
      this.PropertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
      this.PropertyGrid.Location = new System.Drawing.Point(295, 3);
      this.PropertyGrid.Name = "PropertyGrid";
      this.PropertyGrid.Renderer = renderer1;
      this.PropertyGrid.Size = new System.Drawing.Size(336, 325);
      this.PropertyGrid.SpliterSet = false;
      this.PropertyGrid.TabIndex = 3;
      this.PropertyGrid.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.PropertyGrid_SelectedGridItemChanged);
      // 
      // lbItems
      // 
      this.lbItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left))));
      this.lbItems.Location = new System.Drawing.Point(3, 3);
      this.lbItems.Name = "lbItems";
      this.lbItems.Size = new System.Drawing.Size(286, 293);
      this.lbItems.TabIndex = 4;
      this.lbItems.SelectedIndexChanged += new System.EventHandler(this.lbItems_SelectedIndexChanged);
      // 
      // CollectionEditorDlg
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ClientSize = new System.Drawing.Size(628, 383);
      this.MinimumSize = new System.Drawing.Size(401, 377);
      this.Name = "CollectionEditorDlg";
      this.Text = "Коллекция";
      ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
      this.panel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.lbItems)).EndInit();
      this.ResumeLayout(false);

    }

    public CollectionEditorDlg(IList list, Type type)
    {
      InitializeComponent();
      this.List = list;
      this.ItemType = type;
      this.RefreshItems();
      // Repainting after a grid edit lets list-box captions that depend on edited properties
      // update without rebuilding the items.
      this.PropertyGrid.PropertyValueChanged += PropertyGrid_PropertyValueChanged;
    }
    void PropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
    {
      this.lbItems.Refresh();
    }
    /// <summary>
    /// Leaves List and ItemType null; both must be set before Add is clicked, or
    /// Activator.CreateInstance and list.Add throw.
    /// </summary>
    public CollectionEditorDlg()
    {
      InitializeComponent();
    }

    public IList List
    {
      get { return list; }
      set { list = value; }
    }
    public Type ItemType
    {
      get { return itemtype; }
      set { itemtype = value; }
    }
    private void RefreshItems()
    {
      this.lbItems.Items.Clear();
      // Rows follow the list's index order, so after each add or remove the box is a full copy of
      // the list.
      for (int i = 0; i < list.Count; i++)
      {
        this.lbItems.Items.Add(list[i]);
      }
    }
    private void lbItems_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.PropertyGrid.SelectedObject = this.lbItems.SelectedValue;
    }
    private void bAdd_Click(object sender, EventArgs e)
    {
      object newitem = this.AddItem();
      this.RefreshItems();
      // RefreshItems rebuilt the box, so the new item can only be selected afterwards.
      this.lbItems.SelectedItem = newitem;
    }
    protected virtual object AddItem()
    {
      // ItemType needs a public parameterless constructor, or Activator throws.
      object newitem = Activator.CreateInstance(this.ItemType);
      list.Add(newitem);

      // Notification is sent only after the list already holds the new item.
      if (this.List is IChangeableList)
        (this.List as IChangeableList).OnChanged();

      return newitem;
    }
    private void bRemove_Click(object sender, EventArgs e)
    {
      // IList.Remove takes out only the first item equal to the selection, so of two equal entries
      // one stays.
      if (this.lbItems.SelectedValue != null)
      {
        this.List.Remove(this.lbItems.SelectedValue);
        if (this.List is IChangeableList)
          (this.List as IChangeableList).OnChanged();

        this.RefreshItems();
      }
    }
    private void PropertyGrid_SelectedGridItemChanged(object sender, SelectedGridItemChangedEventArgs e)
    {
      lbItems.Refresh();
    }
  }
}
