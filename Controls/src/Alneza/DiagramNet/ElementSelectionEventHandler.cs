namespace Alneza.DiagramNet
{
  public delegate void ElementSelectionEventHandler(object sender, ElementSelectionEventArgs e);
}
