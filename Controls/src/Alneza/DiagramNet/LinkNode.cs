/*
 * Rectangle node that shows one database Link, labeled with its child row's text and sized to fit
 * it. It has one center connector for arrows, and a LinkController handles its hit testing and
 * dragging.
 */
using System;
using System.Drawing;
using Calculation.Database;

namespace Alneza.DiagramNet
{
  [Serializable]
  public class LinkNode : RectangleNode, IControllable
  {

    [NonSerialized]
    private LinkController controller;

    public LinkNode(Point p, Link lnk) :
      base(p.X, p.Y, 100, 100)
    {
      // The field is set directly, so the node keeps its 100 by 100 size and gets no text until
      // Link is assigned.
      this.link = lnk;
      Label.ReadOnly = true;
    }

    public LinkNode()
    {
      this.link = null;
      Label.ReadOnly = true;
    }

    private Link link;

    public Link Link { get { return link; } set { link = value; UpdateLabel(); } }

    public void UpdateLabel()
    {
      if (link != null)
      {
        Bitmap map = new Bitmap(1, 1);
        Font ft = Label.Font;
        Graphics g = Graphics.FromImage(map);
        string str = link.ChildRow.ToString();
        SizeF fs = g.MeasureString(str, ft);
        g.Dispose();
        map.Dispose();
        // The box is 30% wider and 20% taller than the text measured in the label font; for
        // example, 80 by 15 text gives 104 by 18.
        Size = new Size((int)(fs.Width * 1.3), (int)(fs.Height * 1.2));
        Label.Text = str;
      }
    }

    protected override void InitConnectors()
    {
      connects = new ConnectorCenterElement[1];
      connects[0] = new ConnectorCenterElement(this);
      UpdateConnectorsPosition();
    }

    protected override void UpdateConnectorsPosition()
    {
      PointF midle = new PointF(location.X + size.Width / 2, location.Y + size.Height / 2);
      ConnectorCenterElement cn2 = (ConnectorCenterElement)connects[0];
      // The 6 by 6 connector is centered on the node's midpoint: location (10,20) and size 100 by
      // 40 put it at (57,37).
      cn2.Location = new PointF(midle.X - 3, midle.Y - 3);
      cn2.Size = new Size(6, 6);

    }

    #region IControllable Members

    IController IControllable.GetController()
    {
      if (controller == null)
        controller = new LinkController(this);
      return controller;
    }

    #endregion
  }
  
}
