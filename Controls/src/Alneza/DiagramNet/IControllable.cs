namespace Alneza.DiagramNet
{
  /// <summary>
  /// An element that hands its controller to the designer.
  /// </summary>
  public interface IControllable
  {
    IController GetController();
  }
}
