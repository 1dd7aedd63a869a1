using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// The elements of a diagram, the selection, and saving to and loading from XML.
  /// </summary>
  [Serializable]
  public class Document
  {
    private static Dictionary<string, Type> types = new Dictionary<string, Type>();

    private ElementCollection elements = new ElementCollection();
    private ElementCollection selectedElements = new ElementCollection();
    private DesignerAction action = DesignerAction.Select;
    private Type elementType = null;
    private bool editMode = true;
    private Size controlSize = Size.Empty;

    [field: NonSerialized]
    public event EventHandler LocationChanged;

    /// <summary>
    /// Raised when elements are added or removed or the selection changes, so the view repaints.
    /// </summary>
    [field: NonSerialized]
    internal event EventHandler AppearanceChanged;

    /// <summary>
    /// Registers an element type under its ElementTypeName, so saved diagrams can hold it and the
    /// diagram editor offers it.
    /// </summary>
    public static void SetType(Type type)
    {
      BaseElement el = (BaseElement)Activator.CreateInstance(type);
      types[el.ElementTypeName] = type;
    }

    internal static ICollection<Type> RegisteredTypes
    {
      get { return types.Values; }
    }

    internal static Type FindType(string name)
    {
      Type t;
      if (name != null && types.TryGetValue(name, out t))
        return t;
      return null;
    }

    public ElementCollection Elements
    {
      get { return elements; }
    }

    public ElementCollection SelectedElements
    {
      get { return selectedElements; }
    }

    /// <summary>
    /// What the next left click in the designer does.
    /// </summary>
    public DesignerAction Action
    {
      get { return action; }
      set { action = value; }
    }

    /// <summary>
    /// Type of the element the designer adds in the AddElement action.
    /// </summary>
    public Type ElementType
    {
      get { return elementType; }
      set { elementType = value; }
    }

    /// <summary>
    /// Outside edit mode elements are not added, deleted, resized or, unless their controller
    /// allows it, moved.
    /// </summary>
    public bool EditMode
    {
      get { return editMode; }
      set { editMode = value; }
    }

    /// <summary>
    /// Size of the control that shows the document; an auto-sized designer fits the diagram into
    /// it.
    /// </summary>
    public Size ControlSize
    {
      get { return controlSize; }
      set
      {
        controlSize = value;
        OnAppearanceChanged();
      }
    }

    public virtual void AddElement(BaseElement el)
    {
      InsertElement(el);
      OnAppearanceChanged();
    }

    private void InsertElement(BaseElement el)
    {
      el.Document = this;
      elements.Add(el);
      StraightLinkElement link = el as StraightLinkElement;
      if (link != null)
      {
        link.Connector1.Links.Add(link);
        link.Connector2.Links.Add(link);
      }
    }

    private void RemoveElement(BaseElement el)
    {
      StraightLinkElement link = el as StraightLinkElement;
      if (link != null)
      {
        link.Connector1.Links.Remove(link);
        link.Connector2.Links.Remove(link);
      }
      elements.Remove(el);
      selectedElements.Remove(el);
      el.Document = null;
    }

    /// <summary>
    /// Removes the selected elements, and with a node the links attached to it.
    /// </summary>
    public void DeleteSelectedElements()
    {
      foreach (BaseElement el in selectedElements.GetList())
      {
        NodeElement node = el as NodeElement;
        if (node != null && node.Connectors != null)
        {
          foreach (ConnectorElement conn in node.Connectors)
          {
            foreach (StraightLinkElement link in conn.Links.ToArray())
              RemoveElement(link);
          }
        }
        RemoveElement(el);
      }
      selectedElements.Clear();
      OnAppearanceChanged();
    }

    public void SelectElement(BaseElement el)
    {
      if (elements.Contains(el))
      {
        selectedElements.Add(el);
        OnAppearanceChanged();
      }
    }

    public void UnSelectElement(BaseElement el)
    {
      selectedElements.Remove(el);
      OnAppearanceChanged();
    }

    public void SelectAllElements()
    {
      foreach (BaseElement el in elements)
      {
        if (el.Visible)
          selectedElements.Add(el);
      }
      OnAppearanceChanged();
    }

    internal void ClearSelection()
    {
      selectedElements.Clear();
      OnAppearanceChanged();
    }

    internal static IController GetController(BaseElement el)
    {
      IControllable ctrl = el as IControllable;
      return ctrl != null ? ctrl.GetController() : null;
    }

    /// <summary>
    /// Visible elements in drawing order: higher SelectPriority first, then in the order added.
    /// </summary>
    internal List<BaseElement> GetDrawOrder()
    {
      List<BaseElement> list = new List<BaseElement>();
      foreach (BaseElement el in elements)
      {
        if (el.Visible)
          list.Add(el);
      }
      List<BaseElement> sorted = new List<BaseElement>(list);
      sorted.Sort(delegate(BaseElement a, BaseElement b)
      {
        int res = b.SelectPriority.CompareTo(a.SelectPriority);
        return res != 0 ? res : list.IndexOf(a).CompareTo(list.IndexOf(b));
      });
      return sorted;
    }

    /// <summary>
    /// The element a click at p picks: the one drawn on top of all that lie under p.
    /// </summary>
    internal BaseElement FindElement(PointF p)
    {
      List<BaseElement> order = GetDrawOrder();
      for (int i = order.Count - 1; i >= 0; i--)
      {
        IController ctrl = GetController(order[i]);
        if (ctrl != null && ctrl.HitTest(p))
          return order[i];
      }
      return null;
    }

    /// <summary>
    /// All visible elements that lie under p.
    /// </summary>
    public ElementCollection FindElements(PointF p)
    {
      return FindElements(delegate(IController ctrl) { return ctrl.HitTest(p); });
    }

    /// <summary>
    /// All visible elements that lie wholly inside r.
    /// </summary>
    internal ElementCollection FindElements(RectangleF r)
    {
      return FindElements(delegate(IController ctrl) { return ctrl.HitTest(r); });
    }

    private ElementCollection FindElements(Predicate<IController> hit)
    {
      ElementCollection res = new ElementCollection();
      foreach (BaseElement el in GetDrawOrder())
      {
        IController ctrl = GetController(el);
        if (ctrl != null && hit(ctrl))
          res.Add(el);
      }
      return res;
    }

    /// <summary>
    /// A link may join two connectors of different nodes that are not joined yet.
    /// </summary>
    public bool CanAddLink(ConnectorElement conn1, ConnectorElement conn2)
    {
      if (conn1 == conn2 || conn1.ParentElement == conn2.ParentElement)
        return false;
      foreach (StraightLinkElement link in conn1.Links)
      {
        if ((link.Connector1 == conn1 && link.Connector2 == conn2) ||
            (link.Connector1 == conn2 && link.Connector2 == conn1))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Right and bottom edge of all visible elements.
    /// </summary>
    internal SizeF GetExtents()
    {
      float right = 0;
      float bottom = 0;
      foreach (BaseElement el in GetDrawOrder())
      {
        RectangleF r = el.GetUnsignedRectangle();
        right = Math.Max(right, r.Right);
        bottom = Math.Max(bottom, r.Bottom);
      }
      return new SizeF(right, bottom);
    }

    protected virtual void OnLocationChanged(EventArgs e)
    {
      if (LocationChanged != null)
        LocationChanged(this, e);
    }

    internal void OnAppearanceChanged()
    {
      if (AppearanceChanged != null)
        AppearanceChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Writes the elements whose type is registered with SetType; links are not saved.
    /// </summary>
    internal void Save(Stream stream)
    {
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.CloseOutput = false;
      using (XmlWriter writer = XmlWriter.Create(stream, settings))
      {
        writer.WriteStartElement("diagram");
        foreach (BaseElement el in elements)
        {
          if (FindType(el.ElementTypeName) != el.GetType())
            continue;
          writer.WriteStartElement("element");
          writer.WriteAttributeString("type", el.ElementTypeName);
          el.WriteAttributes(writer);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }
    }

    /// <summary>
    /// Replaces the elements with those read from the stream; element types that are not
    /// registered are skipped.
    /// </summary>
    internal void Open(Stream stream)
    {
      foreach (BaseElement el in elements.GetList())
        RemoveElement(el);
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.CloseInput = false;
      settings.IgnoreWhitespace = true;
      using (XmlReader reader = XmlReader.Create(stream, settings))
      {
        while (reader.Read())
        {
          if (reader.NodeType != XmlNodeType.Element || reader.Name != "element")
            continue;
          Type t = FindType(reader.GetAttribute("type"));
          if (t == null)
            continue;
          BaseElement el = (BaseElement)Activator.CreateInstance(t);
          el.Document = this;
          el.ReadAttributes(reader);
          InsertElement(el);
        }
      }
      OnAppearanceChanged();
    }
  }
}
