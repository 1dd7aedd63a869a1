namespace Alneza.DiagramNet
{
  /// <summary>
  /// Hit tests an element by its rectangle and drags it; the work is done by LinkController.
  /// </summary>
  public class RectangleController : LinkController
  {
    public RectangleController(BaseElement element)
      : base(element)
    {
    }
  }
}
