/*
 * Designer view that maps the diagram selection to database objects and reports edits through its
 * Changed event. Node drags, reported by the document's LocationChanged, and finished additions
 * both go through OnChanged. Selected and SelectedObject turn selected LinkNode and
 * ArrowLinkElement items into their links or rows. Deleting is handed to an enclosing
 * IxsafenDataDesignerView.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Calculation.Database;
using Calculation.Database .Interfaces;
using Calculation.Controls;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// <b>DesignerView</b> is the view of a <b>DesignerDocument</b>.
  /// </summary>
  public class IxsafenDesignerView : Designer, ISupportInitialize
  {
    #region Life Cycle Methods

    public IxsafenDesignerView()
    {
    }

    #endregion

    #region ISupportInitialize Members

    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }

    #endregion

    #region Protected methods

    protected override void RecreateEventsHandlers(bool reset)
    {
      // The base handlers are rebuilt first. A reset of true detaches the LocationChanged handler
      // and false attaches it, so a false call with no true call before it adds a second handler.
      base.RecreateEventsHandlers(reset);

      if (reset)
      {
        Document.LocationChanged -= new EventHandler(Document_LocationChanged);
      }
      else
      {
        Document.LocationChanged += new EventHandler(Document_LocationChanged);
      }
    }

    private void Document_LocationChanged(object sender, EventArgs e)
    {
      // Every drag step that moves a node reaches Changed through here.
      OnChanged();
    }

    #endregion

    public virtual void SelectAll()
    {
      Document.SelectAllElements();
      // Invalidate repaints the view, because Refresh is overridden here to do nothing.
      Invalidate();
    }

    public override void Refresh()
    {
    }

    #region Public attributes

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual BaseChapter Chapter
    {
      get
      {
        return chapter;
      }
      set
      {
        chapter = value;
      }
    }

    private BaseChapter chapter = null;

    /// <summary>
    /// Execute the <see cref="Changed"/> event.
    /// </summary>
    public virtual void OnChanged()
    {
      Refresh(); 
      if (changed != null)
        changed(this, EventArgs.Empty);
    }

    /// <summary>
    /// Event that indicates that the diagram has been changed.
    /// </summary>
    private EventHandler changed;
    public event EventHandler Changed
    {
      add
      {
        changed += value;
      }
      remove
      {
        changed -= value;
      }
    }

    /// <summary>
    /// Used to obtain selected links.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public LinkList Selected
    {
      get
      {
        LinkList list = new LinkList();
        // Walks the selection from last to first, so the list is in reverse selection order. Nodes
        // and arrows each add their Link, and other elements are skipped.
        for (int i = Document.SelectedElements.Count - 1; i >= 0; i--)
        {
          BaseElement element = Document.SelectedElements[i];
          DBObject elink = null;
        
          LinkNode lnk = element as LinkNode;

          if (lnk != null)
            elink = lnk.Link;
          else
          {
            ArrowLinkElement arrow = element as ArrowLinkElement;
            
            if (arrow!=null)
              elink = arrow.Link;
            
          }
          if (elink != null)
            list.Add(elink);
        }
        return list;
      }
      set
      {
      }
    }

    /// <summary>
    /// Used to get the object selected in the view.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public DBObject SelectedObject
    {
      get
      {
        DBObject elink = null;

        // Gives an object only when exactly one element is selected: the child row for a node, the
        // Link itself for an arrow, and null otherwise.
        if (Document.SelectedElements.Count == 1)
        {
          BaseElement element = Document.SelectedElements[0];
          LinkNode lnk = element as LinkNode;

          if (lnk != null)
            elink = lnk.Link.ChildRow;
          else
          {
            ArrowLinkElement arrow = element as ArrowLinkElement;
            
            if (arrow != null)
              elink = arrow.Link;

          }
        }
              return elink ;
      }
      set
      {
      }
    }

    #endregion

    protected override void EndAddElement(RectangleF selectionRectangle)
    {
      // Changed is raised after the base adds the element, so listeners see new nodes.
      base.EndAddElement(selectionRectangle);
      OnChanged();
    }

    /// <summary>
    /// Deletion only goes through RemoveLinks when the view sits in a IxsafenPanel inside a
    /// IxsafenDataDesignerView; otherwise nothing is deleted.
    /// </summary>
    protected override void DeleteSelectedElements()
    {
      if (Parent is IxsafenPanel && Parent.Parent is IxsafenDataDesignerView)
        (Parent.Parent as IxsafenDataDesignerView).RemoveLinks(null);
    }
  }
}
