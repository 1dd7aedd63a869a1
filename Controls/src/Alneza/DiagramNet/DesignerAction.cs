namespace Alneza.DiagramNet
{
  /// <summary>
  /// What a left click on the designer does.
  /// </summary>
  public enum DesignerAction
  {
    Select,
    AddElement,
    Create = AddElement
  }
}
