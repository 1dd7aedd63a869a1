using System.Drawing;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// A controller that lets the designer drag its element.
  /// </summary>
  public interface IMoveController : IController
  {
    bool IsMoving { get; }

    bool CanMove { get; }

    void Start(PointF posStart);

    void Move(PointF posCurrent);

    void End();
  }
}
