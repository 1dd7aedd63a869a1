using System;

namespace Alneza.DiagramNet
{
  public class UpdateDataEventArgs : EventArgs
  {
    private BaseElement element;

    public UpdateDataEventArgs(BaseElement element)
    {
      this.element = element;
    }

    public BaseElement Element
    {
      get { return element; }
    }
  }
}
