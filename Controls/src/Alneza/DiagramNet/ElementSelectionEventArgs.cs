using System;

namespace Alneza.DiagramNet
{
  public class ElementSelectionEventArgs : EventArgs
  {
    private ElementCollection elements;

    public ElementSelectionEventArgs(ElementCollection elements)
    {
      this.elements = elements;
    }

    public ElementCollection Elements
    {
      get { return elements; }
    }
  }
}
