using System;
using System.ComponentModel;
using System.Drawing;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Rectangle with connectors that links attach to.
  /// </summary>
  [Serializable]
  public abstract class NodeElement : RectangleElement
  {
    protected ConnectorElement[] connects;

    protected NodeElement()
      : this(0, 0, 100, 100)
    {
    }

    protected NodeElement(int x, int y, int width, int height)
      : base(x, y, width, height)
    {
      InitConnectors();
    }

    [Browsable(false)]
    public ConnectorElement[] Connectors
    {
      get { return connects; }
    }

    public override PointF Location
    {
      get { return base.Location; }
      set
      {
        base.Location = value;
        if (connects != null)
          UpdateConnectorsPosition();
      }
    }

    public override SizeF Size
    {
      get { return base.Size; }
      set
      {
        base.Size = value;
        if (connects != null)
          UpdateConnectorsPosition();
      }
    }

    protected abstract void InitConnectors();

    protected abstract void UpdateConnectorsPosition();
  }
}
