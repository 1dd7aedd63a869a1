/*
 * Holds what a handler of a DBObject property event receives: the object, the property name and a
 * new value, plus Cancel and Handled flags the handler can set for the raiser to read back. The
 * constructor sets nothing, so every member starts null or false until assigned.
 */
using System;

using Calculation.Database;

namespace Calculation.Controls
{
    // Event argument used for DBObject.Property events.  Includes a reference to
    // the object, property name, and a cancel option.
    public class PropertyEventArgs : EventArgs
    {
        bool cancel = false;
        DBObject obj = null;
        bool handled = false;
        string propertyName = null;
        object newValue = null;

        public PropertyEventArgs()
        {
        }

        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }

        public DBObject Obj
        {
            get { return obj; }
            set { obj = value; }
        }

        public bool Handled
        {
            set { handled = value; }
            get { return handled; }
        }

        public string PropertyName
        {
            set { propertyName = value; }
            get { return propertyName; }
        }

        public object NewValue
        {
            set { newValue = value; }
            get { return newValue; }
        }
    }
}
