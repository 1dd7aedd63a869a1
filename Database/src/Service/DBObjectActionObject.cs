/*
 * Defines the change record passed to change listeners. A DBObjectActionObject pairs a database
 * object with the action done to it. DBObjectActionObjectList is a List of these with constructors
 * for empty, single-entry and copied lists, and AfterDBObjectActionEventArgs carries such a list
 * to event handlers.
 */
using System;
using System.Collections.Generic;


namespace Calculation.Database.Service
{
    public class DBObjectActionObject
    {
        public DBObjectActionObject(DBObject obj, DBObjectAction action)
        {
            Object = obj;
            Action = action;
        }

        /// <summary>
        /// Reads Object for its type name, id and text, so Object must be set before this is
        /// called.
        /// </summary>
        public override string ToString()
        {
            return Action.ToString() + " -- " + Object.GetTypeName() + "--" + Object.ObjectId.ToString() + "-- " + Object.ToString();
        }

        private DBObject obj;
        public DBObject Object
        {
            get { return obj; }
            set { obj = value; }
        }

        private DBObjectAction action;
        public DBObjectAction Action
        {
            get { return action; }
            set { action = value; }
        }
    }

    public class DBObjectActionObjectList : List<DBObjectActionObject>
    {
        public DBObjectActionObjectList()
            : base()
        {
        }

        public DBObjectActionObjectList(DBObjectActionObject obj)
            : base()
        {
            Add(obj);
        }

        /// <summary>
        /// Copies the entries into a new list, so clearing the source later leaves this list
        /// intact. The records themselves are shared, not copied.
        /// </summary>
        public DBObjectActionObjectList(DBObjectActionObjectList objects)
            : base()
        {
            AddRange(objects);
        }
    }

    public class AfterDBObjectActionEventArgs : EventArgs
    {
        DBObjectActionObjectList objs;
        public AfterDBObjectActionEventArgs(DBObjectActionObjectList objs)
        {
            this.objs = objs;
        }

        public DBObjectActionObjectList Objects
        {
            get { return objs; }
        }
    }
}
