/*
 * Keeps one MessagesService for the process, through which subscribers can veto changes to
 * DBObjects before they are made. DoBeforeObjectsChanges1 drops null entries from the array,
 * raises BeforeObjectChanges1 with the filtered objects and the action, and reports whether the
 * change may go ahead. The two event argument classes carry the object array and the action to
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Провайдер сообщений.
    /// </summary>
    public class MessagesService
    {
        private static MessagesService instance;
        private static readonly object instanceLock = new object();

        /// <summary>
        /// The lock makes concurrent first calls share one instance; every later call still takes
        /// the lock.
        /// </summary>
        public static MessagesService Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new MessagesService();
                    return instance;
                }
            }
        }

        /// <summary>
        /// Returns true when nobody is subscribed; otherwise it returns false if Cancel is true
        /// after every handler has run. All handlers share one args object, so a later handler can
        /// see or reset an earlier one's Cancel.
        /// </summary>
        public bool DoBeforeObjectsChanges1(DBObject[] objs, ObjectAction action)
        {
            if (BeforeObjectChanges1 != null)
            {
                BeforeObjectChangesEventArgs ev = new BeforeObjectChangesEventArgs(Prepare(objs), action);
                BeforeObjectChanges1(this, ev);
                return (!ev.Cancel);
            }
            return true;
        }

        /// <summary>
        /// Copies the non-null entries into a new array, so handlers get neither nulls nor the
        /// caller's array; an empty input gives an empty array.
        /// </summary>
        private DBObject[] Prepare(DBObject[] objs)
        {
            List<DBObject> eobjs = new List<DBObject>();
            foreach (object o in objs)
            {
                if (o != null)
                    eobjs.Add(o as DBObject);
            }
            return eobjs.ToArray();
        }

        public event BeforeObjectChangesEventHandler BeforeObjectChanges1;

        public event AfterObjectChangesEventHandler AfterObjectChanges1;

        public void DoAfterObjectsChanges(DBObject[] objs, ObjectAction action)
        {
            return;
        }


    }

    /// <summary>
    /// Cancel starts false, as in any CancelEventArgs, so a handler that does nothing allows the
    /// change.
    /// </summary>
    public class BeforeObjectChangesEventArgs : CancelEventArgs
    {
        private DBObject[] objs;
        private ObjectAction action;
        public BeforeObjectChangesEventArgs(DBObject[] objs, ObjectAction action)
        {
            this.objs = objs;
            this.action = action;
        }

        public DBObject[] Objs
        {
            get
            {
                return this.objs;
            }
        }

        public ObjectAction Action
        {
            get
            {
                return this.action;
            }
        }


    }

    /// <summary>
    /// Carries the same object array and action as the before event, without a Cancel flag.
    /// </summary>
    public class AfterObjectChangesEventArgs : EventArgs
    {
        private DBObject[] objs;
        private ObjectAction action;
        public AfterObjectChangesEventArgs(DBObject[] objs, ObjectAction action)
        {
            this.objs = objs;
            this.action = action;
        }

        public DBObject[] Objs
        {
            get
            {
                return this.objs;
            }
        }

        public ObjectAction Action
        {
            get
            {
                return this.action;
            }
        }
    }
}
