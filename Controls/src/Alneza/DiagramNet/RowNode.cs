/*
 * Rectangle node bound to a Row and labeled with the row's text. Assigning Row resizes the node to
 * 1.3 times the measured text width and 1.2 times its height.
 */
using System;
using System.Drawing;
using Calculation.Database;

namespace Alneza.DiagramNet
{
  [Serializable]
  public class RowNode : RectangleNode
  {
    public RowNode(Point l, Row r) : 
      base(l.X, l.Y, 100, 100) 
    {
      // The constructor skips UpdateLabel, so the node keeps its 100 by 100 size until Row is
      // assigned or UpdateLabel is called.
      this.row = r;
    }

    public RowNode()
    {
      this.row = null;
    }

    private Row row;

    public Row Row { get { return this.row; } set { this.row = value; UpdateLabel(); } }

    public void UpdateLabel()
    {
      if (row != null) 
      {
        Bitmap map = new Bitmap(1, 1);
        Font ft = Label.Font;
        Graphics g = Graphics.FromImage(map);
        string str = row.ToString();
        SizeF fs = g.MeasureString(str, ft);
        g.Dispose();
        map.Dispose();
        this.Size = new Size((int)(fs.Width * 1.3), (int)(fs.Height * 1.2));
        Label.Text = row.ToString(); 
      }
    }
  }
}
