namespace Alneza.DiagramNet
{
  public delegate void UpdateDataEventHandler(object sender, UpdateDataEventArgs e);
}
