/*
 * Ties diagram nodes to database rows. Each LinkNode carries a Link whose ChildRow is the row it
 * shows, and each ArrowLinkElement stands for a link between two such rows. AddElement turns a
 * node dropped from a template (RowForAdd) into a new child of ParentRow. AddConnection and
 * DrawLinks build arrows from the selection or from each row's OwnLinks. SaveObjects writes node
 * rows back and copies under parentRow any row whose parent is another object.
 * ChangeObjectLocation lets drags raise LocationChanged.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Document that supports the <see cref="Designer"/> behavior.
  /// </summary>
  [Serializable]
  public class DesignerDocument : Document
  {
    /// <summary>
    /// Register used types.
    /// </summary>
    public static void RegisterTypes()
    {
      // register standard types for serialization

      // Elements
      Document.SetType(typeof(RectangleElement));
      Document.SetType(typeof(ElipseElement));
      Document.SetType(typeof(CommentBoxElement));

      // Nodes
      Document.SetType(typeof(RectangleNode));
      Document.SetType(typeof(LinkNode));
    }
    
    public Calculation.Database.Row RowForAdd
    {
      get { return rowForAdd; }
      set { rowForAdd = value; }
    }

    public Calculation.Database.Row ParentRow
    {
      get { return parentRow; }
      set { parentRow = value; }
    }

    // строка создается, если пользователь перетаскивает объект из шаблона
    private Row rowForAdd = null; 
    private Row parentRow = null; //где-то в этой строке находится текущая строка шаблона

    public void UnselectAll()
    {
      // Each selected element is hidden as well as unselected.
      List<BaseElement> l = this.SelectedElements.GetList();
      foreach(BaseElement el in l)
      {
        el.Visible = false;
        this.UnSelectElement(el);
      }
    }

    public void SaveObjects()
    {
      foreach(BaseElement el in Elements)
      {
        LinkNode node = el as LinkNode;
        if (node!=null)
        {
          if (node.Link.ChildRow!=null && node.Link.ChildRow is Row)
          {
              if (node.Link.ChildRow.ParentObject !=parentRow) //значит строчка перетащена из шаблона
              {
                // The row is copied under parentRow and the node's old link is replaced by a link
                // to the copy, so the save below writes the copy.
                Row row = node.Link.ChildRow.Clone(true, false) as Row;
                row.ParentObject = parentRow;
                parentRow.RemoveLink(node.Link);
                BaseLink lnk = parentRow.CreateLink(typeof(Link), row);
                parentRow.AddLink(lnk as Link);
                node.Link = lnk as Link;
              }
              node.Link.ChildRow.Save(false);
              // Status rows also store the node's X and Y as their coordinates.
              if (node.Link.ChildRow is StatusRow)
                (node.Link.ChildRow as StatusRow).SetCoord(node.X, node.Y);
              (node.Link.ChildRow as Row).RowPropertyHelper.SaveAdditionalProperties();
          }
        }
      }
    }

    public override void AddElement(BaseElement el)
    {
      if (Action == DesignerAction.Create) //Создание новой строки из шаблона
      {
        Row elementParent = null;
        if (el is LinkNode && (el as LinkNode).Link != null && (el as LinkNode).Link.ChildRow != null)
          elementParent = (el as LinkNode).Link.ChildRow.ParentObject as Row;
      // A new row is made only for a LinkNode whose row has no parent yet, and only while both
      // ParentRow and RowForAdd are set.
      if (el is LinkNode && ParentRow !=null && RowForAdd != null && elementParent == null)
      {
          Row newRow = RowForAdd.Clone(true, false) as Row;
          // A Status template row becomes the ParentStatus of its copy.
          if (RowForAdd.ChapterElement.Type == "Status")
          {
            ((dynamic)newRow).ParentStatus = RowForAdd;
          }
          newRow.ParentObject = ParentRow;
          BaseLink lnk = ParentRow.CreateLink(typeof(Link), newRow);
          parentRow.AddLink(lnk as Link);
          (el as LinkNode).Link = lnk as Link;
        }
      }
      base.AddElement(el);

      // RowForAdd is cleared after every add, so one template drag gives at most one new row.
      RowForAdd = null;
    }

    public void AddConnection()
    {
      List<BaseElement> l = this.SelectedElements.GetList();
      // An arrow is made only when exactly two distinct LinkNodes are selected, and it runs from
      // the first one's center connector to the second one's.
      if (l.Count == 2)
      {
        LinkNode n1 = l[0] as LinkNode;
        LinkNode n2 = l[1] as LinkNode;
        if (n1 != null && n2 != null && n1 != n2)
        {
          Row r1 = n1.Link.ChildRow as Row;
          Row r2 = n2.Link.ChildRow as Row;
          BaseLink lnk2 = r1.AddLink(r2);
          if (CanAddLink(n1.Connectors[0], n2.Connectors[0]))
          {
            ArrowLinkElement link = new ArrowLinkElement(n1.Connectors[0], n2.Connectors[0]);
            link.Link = lnk2 as Link;
            base.AddElement(link);
          }
        }
      }
    }

    internal void DrawLinks()
    {
      List<ArrowLinkElement> links = new List<ArrowLinkElement>();
      foreach (BaseElement el in Elements)
      {
        LinkNode node = el as LinkNode;
        if (node != null && node.Link.ChildRow != null && node.Link.ChildRow is Row)
        {
          Row row = node.Link.ChildRow as Row;
          foreach (BaseLink l in row.OwnLinks)
          {
            Row r = l.ChildRow as Row;
            foreach (BaseElement el2 in Elements)
            {
              LinkNode node2 = el2 as LinkNode;
              if (node2 != null && node2.Link.ChildRow is Row)
              {
                Row r2 = node2.Link.ChildRow as Row;
                // The first node showing the linked row gets the arrow and the inner loop stops
                // there; a link to a row that has no node draws nothing.
                if (r == r2)
                {
                  ArrowLinkElement link = new ArrowLinkElement(node.Connectors[0], (node2).Connectors[0]);
                  link.Link = (l as Link);
                  links.Add(link);
                  break;
                }
              }
            }
          }

        }
      }
      // Arrows are added after both loops so Elements does not change while it is being
      // enumerated.
      foreach (ArrowLinkElement l in links)
        base.AddElement(l);
    }
    
    internal void ChangeObjectLocation()
    {
      // Called by LinkController.Move when a drag changes a location.
      OnLocationChanged(new EventArgs());
    }
  }
}
