using System.Drawing;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Hit testing and selection drawing of one element.
  /// </summary>
  public interface IController
  {
    BaseElement OwnerElement { get; }

    bool HitTest(PointF p);

    bool HitTest(RectangleF r);

    void DrawSelection(Graphics g, int selIndex);
  }
}
