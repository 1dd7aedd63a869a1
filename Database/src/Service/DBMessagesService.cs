/*
 * Collects notices that database objects changed and raises them through the static
 * AfterObjectChanges event, marshalled to the thread of the assigned Form. Lock and Unlock form a
 * counted scope. While the count is above zero, changes reported to DoAfterObjectsChanges are
 * queued in cachedObjects instead of raised, and the outermost Unlock flushes the queue as one
 * event. Lock(true) suppresses reporting for the scope, so such changes are neither raised nor
 * queued. The public DoAfterObjectsChanges does nothing while Form is null.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;

namespace Calculation.Database.Service
{
    public class DBMessagesService
    {
        private static int lockCount = 0;
        private static bool _ignoreChanges = false;

        private static ISynchronizeInvoke form;
        public static event AfterDBObjectActionEventHandler AfterObjectChanges = null;
        public static ISynchronizeInvoke Form
        {
            get { return form; }
            set { form = value; }
        }

        /// <summary>
        /// Returns a new list without null entries or entries whose Object is null, and leaves the
        /// input list unchanged.
        /// </summary>
        private static DBObjectActionObjectList Prepare(DBObjectActionObjectList objs)
        {
            DBObjectActionObjectList res = new DBObjectActionObjectList();
            foreach (DBObjectActionObject a in objs)
            {
                if (a != null && a.Object != null)
                res.Add(a);
            }
            return res;
        }

        /// <summary>
        /// Once ignoring is on inside a scope, a nested Lock(false) cannot turn it off, but a
        /// nested Lock(true) can turn it on inside an outer non-ignoring scope. The flag lasts
        /// until the outermost Unlock.
        /// </summary>
        public static void Lock(bool ignoreChanges = false)
        {
            if (lockCount == 0 || !_ignoreChanges)
            {
                    _ignoreChanges = ignoreChanges;
            }
            lockCount++;
        }

        /// <summary>
        /// Extra calls at zero do not push the count negative. On reaching zero this clears
        /// ignoring and, if changes were queued, raises them in one event.
        /// </summary>
        public static void Unlock()
        {
            if (lockCount > 0)
                lockCount--;
            if (lockCount == 0)
            {
                _ignoreChanges = false;
                if (cachedObjects.Count > 0){
                    DoAfterObjectsChanges(null, DBObjectAction.Changed);
                }
            }
        }

        private static DBObjectActionObjectList cachedObjects = new DBObjectActionObjectList();
        public static DBObjectActionObjectList CachedObjects
        {
            get { return cachedObjects; }
            set { cachedObjects = value; }
        }

        public static void DoAfterObjectsChanges(DBObject obj, DBObjectAction action)
        {
            if (_ignoreChanges)
                return;

            // RegistrRow objects are never reported.
            if (obj is RegistrRow) return;

            if (Form == null)
                return;

            bool inBackground = false;

            // With no lock, the queue is raised if it has entries, otherwise the single given
            // change is raised. The queue is then emptied either way.
            if (lockCount == 0 && !inBackground)
            {
                DBObjectActionObjectList p = null;
                if (cachedObjects.Count == 0)
                {
                    if (obj != null)
                        p = new DBObjectActionObjectList(new DBObjectActionObject(obj, action));
                }
                else
                {
                    // A copy is passed because the event may run later through BeginInvoke, after
                    // cachedObjects is cleared below.
                    p = new DBObjectActionObjectList(cachedObjects);
                }

                if (p != null && AfterObjectChanges != null)
                {
                    AfterDBObjectActionEventArgs args = new AfterDBObjectActionEventArgs(p);
                    OnAfterObjectsChanges(null, args);
                }

                cachedObjects.Clear();
            }
            else { 
                if (obj != null)
                {
                    // An earlier entry for the same object and action is removed and re-added at
                    // the end. Each pair thus appears once, at the place of its latest report. For
                    // example, A-Changed, B-Changed, A-Changed leaves B then A.
                    int s = cachedObjects.FindIndex(new Predicate<DBObjectActionObject>(x => x.Object == obj && x.Action == action));
                    if (s != -1)
                    {
                        cachedObjects.RemoveAt(s);
                    }
                    cachedObjects.Add(new DBObjectActionObject(obj, action));
                }
            }
        }

        /// <summary>
        /// Off the Form's thread, this queues itself onto that thread with BeginInvoke and returns
        /// at once, and the re-entered call raises the event there.
        /// </summary>
        private static void OnAfterObjectsChanges(Object sender, AfterDBObjectActionEventArgs args)
        {
            if (Form.InvokeRequired)
                Form.BeginInvoke(new AfterDBObjectActionEventHandler(OnAfterObjectsChanges), new object[] { sender, args });
            else
                AfterObjectChanges(sender, args);
        }

        /// <summary>
        /// Unlike the public overload, this raises on the caller's thread without checking Form or
        /// the ignore flag. It filters entries with Prepare and queues them without removing
        /// duplicates.
        /// </summary>
        private static void DoAfterObjectsChanges(DBObjectActionObjectList objs)
        {
            if (lockCount == 0)
            {
                if (AfterObjectChanges != null)
                {
                    AfterDBObjectActionEventArgs a = new AfterDBObjectActionEventArgs(Prepare(objs));
                    AfterObjectChanges(null, a);
                }
            }
            else
            {
                cachedObjects.AddRange(objs);
            }
        }
    }
}
