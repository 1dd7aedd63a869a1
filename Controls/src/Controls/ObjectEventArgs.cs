using System;

using Calculation.Database;

namespace Calculation.Controls
{
  // Event argument used for ObjectBase events when the object is the only argument.
  public class ObjectEventArgs : EventArgs
  {

    ObjectBaseList objects = null;
    string propertyName = null;
    bool cancel = false;
    bool handled = false;


    /// <summary>
    /// With this constructor both Objects and Object stay null until a setter is called.
    /// </summary>
    public ObjectEventArgs()
    {
    }

    public ObjectEventArgs(ObjectBase obj)
    {
      this.Object = obj;
    }

    public ObjectEventArgs(ObjectBaseList objects)
    {
      this.objects = objects;
    }

    /// <summary>
    /// The objects associated with the event
    /// </summary>
    public ObjectBaseList Objects
    {
      set { this.objects = value; }
      get { return objects; }
    }

    /// <summary>
    /// The first object associated with the event
    /// </summary>
    public ObjectBase Object
    {
      // Setting this replaces the whole list with a new one holding only the given object, so any
      // objects set earlier are dropped.
      set { objects = new ObjectBaseList();  objects.Add(value); }
      // Returns null when no list was set; otherwise returns whatever the list reports as its
      // first entry.
      get { if (objects != null) return objects.First; return null; }
    }

    public bool Cancel
    {
      get { return cancel; }
      set { cancel = value; }
    }

    public bool Handled
    {
      get { return handled; }
      set { handled = value; }
    }

    public string PropertyName
    {
      get { return propertyName; }
      set { propertyName = value; }
    }

  }
}
