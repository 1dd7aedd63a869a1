using System;
using System.Collections.Generic;
using System.Drawing;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Point of a node where links attach; moving it makes its links recompute their lines.
  /// </summary>
  [Serializable]
  public class ConnectorElement : BaseElement
  {
    private NodeElement parentElement;
    private List<StraightLinkElement> links = new List<StraightLinkElement>();

    public ConnectorElement(NodeElement parent)
    {
      parentElement = parent;
    }

    public NodeElement ParentElement
    {
      get { return parentElement; }
    }

    internal List<StraightLinkElement> Links
    {
      get { return links; }
    }

    public override PointF Location
    {
      get { return base.Location; }
      set
      {
        base.Location = value;
        InvalidateLinks();
      }
    }

    public override SizeF Size
    {
      get { return base.Size; }
      set
      {
        base.Size = value;
        InvalidateLinks();
      }
    }

    private void InvalidateLinks()
    {
      foreach (StraightLinkElement link in links)
        link.needCalcLink = true;
    }
  }
}
