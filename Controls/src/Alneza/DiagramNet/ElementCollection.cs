using System;
using System.Collections;
using System.Collections.Generic;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Ordered list of diagram elements; the order is the drawing order.
  /// </summary>
  [Serializable]
  public class ElementCollection : IEnumerable<BaseElement>
  {
    private List<BaseElement> list = new List<BaseElement>();

    public int Count
    {
      get { return list.Count; }
    }

    public BaseElement this[int index]
    {
      get { return list[index]; }
    }

    public List<BaseElement> GetList()
    {
      return new List<BaseElement>(list);
    }

    internal void Add(BaseElement element)
    {
      if (!list.Contains(element))
        list.Add(element);
    }

    internal void Remove(BaseElement element)
    {
      list.Remove(element);
    }

    internal bool Contains(BaseElement element)
    {
      return list.Contains(element);
    }

    internal void Clear()
    {
      list.Clear();
    }

    public IEnumerator<BaseElement> GetEnumerator()
    {
      return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return list.GetEnumerator();
    }
  }
}
