/*
 * Records and replays snapshots of report pages or of the whole document so designer edits can be
 * undone and redone. UndoRedoManager.Do serializes each affected page once, or the whole document
 * when any item resolves to it, and pushes them as one action onto UndoRedoContainer. Undo and
 * Redo take the newest action off one list. Each snapshot writes itself into the live document by
 * Id and returns a snapshot of the state it replaced, and that returned action goes onto the other
 * list. If any restore fails, both lists are emptied.
 */
namespace Reports.Plugin.QuadeDor.UndoRedo
{
    using global::QuadeDor.Items;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public  class BaseUndoRedoObject
    {
         /// <summary>
         /// The data is serialized at once, so later edits to it do not alter the snapshot.
         /// parentItem stays a live reference, and a restore writes into it.
         /// </summary>
         public  BaseUndoRedoObject(global::QuadeDor.Items.BaseItem data, global::QuadeDor.Items.BaseItem parentItem)
        {
            global::Service.IxsafenStream ms = new global::Service.IxsafenStream();
            global::Service.SerializeHelper.Save(ms, data);
            byte[] buf = ms.GetBuffer();
            ObjectData = buf;
            parent = parentItem;
        }

        public BaseUndoRedoObject()
        {
            ObjectData = null;
        }

        protected BaseItem parent;
        private byte[] objectData = null;
        public byte[] ObjectData { get { return objectData; } set { objectData = value; } }

        /// <summary>
        /// The base version returns a new empty object and never null, so a base instance never
        /// makes an UndoRedoAction fail.
        /// </summary>
        public virtual BaseUndoRedoObject UndoRedo()
        {
            return new BaseUndoRedoObject();
        }

        public virtual BaseUndoRedoObject Redo()
        {
            return new BaseUndoRedoObject();
        }

        public virtual bool IsDocument { get { return false; } }
    }


    public class PageUndoRedoObject : BaseUndoRedoObject
    {
        public PageUndoRedoObject(global::QuadeDor.Items.BaseItem data, global::QuadeDor.Items.BaseItem parent) :
            base(data, parent)
        {
        }

        public PageUndoRedoObject() :
            base()
        {

        }

        /// <summary>
        /// One method serves both undo and redo because it swaps the stored page state with the
        /// live one. It finds the live page by Id in the parent document, snapshots it, and then
        /// copies the stored state over it. It returns null when the parent is not a DocumentItem
        /// or no page with that Id remains.
        /// </summary>
        public override BaseUndoRedoObject UndoRedo()
        {
            BaseUndoRedoObject undoObject = null;
            global::Service.IxsafenStream ms = new global::Service.IxsafenStream(ObjectData);
            PageItem page = global::Service.SerializeHelper.Load(ms, typeof(PageItem)) as PageItem;
            var doc = parent as DocumentItem;
            if (doc != null)
            {
                PageItem p = doc.Items.Find(x => x.Id == page.Id) as PageItem;
                if (p != null)
                {
                    // The inverse snapshot must be taken before CopyFrom overwrites p.
                    undoObject = new PageUndoRedoObject(p.Clone(), doc);
                    p.CopyFrom(page, true);
                }
            }
            return undoObject;
        }
    }

    public class DocumentUndoRedoObject : BaseUndoRedoObject
    {
        public DocumentUndoRedoObject(global::QuadeDor.Items.BaseItem data, global::QuadeDor.Items.BaseItem parent) :
            base(data, parent)
        {
        }

        public DocumentUndoRedoObject() :
            base()
        {

        }

        public override BaseUndoRedoObject UndoRedo()
        {
            BaseUndoRedoObject undoObject = null;
            global::Service.IxsafenStream ms = new global::Service.IxsafenStream(ObjectData);
            DocumentItem doc = global::Service.SerializeHelper.Load(ms, typeof(DocumentItem)) as DocumentItem;
            var document = parent as DocumentItem;
            // The restore happens only when the parent is a DocumentItem whose Id matches the
            // stored document. Otherwise the method returns null.
            if (document != null && document.Id == doc.Id)
            {
                // Passing the live document works because the base constructor serializes it here,
                // before CopyFrom overwrites it.
                undoObject = new DocumentUndoRedoObject(document, document);
                document.CopyFrom(doc, true);
            }
            return undoObject;
        }

        public override bool IsDocument { get { return true; } }

    }

    public class UndoRedoAction
    {
        protected string actionName;
        List<BaseUndoRedoObject> modifyObjects = new List<BaseUndoRedoObject>();
        public List<BaseUndoRedoObject> ModifyObjects { get { return modifyObjects; } set { modifyObjects = value; } }
        public string ActionName { get { return actionName; } set { actionName = value; } }
        /// <summary>
        /// Replays the objects in order and collects their inverses into a new action with the same
        /// name. If any object returns null, the method returns null. Objects already replayed stay
        /// applied.
        /// </summary>
        public UndoRedoAction UndoRedo()
        {
            UndoRedoAction uaction = new UndoRedoAction();
            uaction.actionName = actionName;
            foreach (BaseUndoRedoObject obj in ModifyObjects)
            {
                BaseUndoRedoObject uobj = obj.UndoRedo();
                if (uobj == null)
                    return null;
                uaction.ModifyObjects.Add(uobj);
            }
            return uaction;
        }
        public bool IsModifyDocument
        { get { foreach (BaseUndoRedoObject bobj in ModifyObjects) { if (bobj.IsDocument) return true; } return false; } }
    }

    public class UndoRedoContainer
    {
        protected List<UndoRedoAction> undos = new List<UndoRedoAction>();
        protected List<UndoRedoAction> redos = new List<UndoRedoAction>();
        /// <summary>
        /// Undos and Redos keep the newest action at index 0. By default at most 10 undo actions
        /// are kept.
        /// </summary>
        protected int maxActionCount = 10;
        public List<UndoRedoAction> Undos { get { return undos; } set { undos = value; } }
        public List<UndoRedoAction> Redos { get { return redos; } set { redos = value; } }
        public int MaxActionCount { get { return maxActionCount; } set { maxActionCount = value; } }

        /// <summary>
        /// A new action discards all redo history. The oldest entries are trimmed from the end, so
        /// with 10 undos and a cap of 10 one entry is removed and the count stays at 10 after the
        /// insert.
        /// </summary>
        public void Do(UndoRedoAction Action)
        {
            Redos.Clear();
            while (Undos.Count >= MaxActionCount)
                Undos.RemoveAt(Undos.Count - 1);
            Undos.Insert(0, Action);
        }
        /// <summary>
        /// Check CanUndo first, because Undos[0] throws on an empty list. The return value says
        /// whether the action covered the whole document. It is read before the replay and returned
        /// even when the replay fails.
        /// </summary>
        public bool Undo()
        {
            UndoRedoAction uaction = Undos[0];
            bool res = uaction.IsModifyDocument;
            Undos.RemoveAt(0);
            UndoRedoAction ruaction = uaction.UndoRedo();
            if (ruaction == null)
            {
                // A failed replay discards the whole history in both directions.
                Undos.Clear();
                Redos.Clear();
                return res;
            }
            Redos.Insert(0, ruaction);
            return res;
        }
        /// <summary>
        /// Mirrors Undo with the two lists swapped. Check CanRedo first.
        /// </summary>
        public bool Redo()
        {
            UndoRedoAction uaction = Redos[0];
            bool res = uaction.IsModifyDocument;
            Redos.RemoveAt(0);
            UndoRedoAction ruaction = uaction.UndoRedo();
            if (ruaction == null)
            {
                Undos.Clear();
                Redos.Clear();
                return res;
            }
            Undos.Insert(0, ruaction);
            return res;
        }

        internal void Clear()
        {
            Undos.Clear();
            Redos.Clear();
        }
    }

    public class UndoRedoManager
    {
        private bool active = false;
        private bool inAction = false;
        private BaseItemsList currentActionItems = new BaseItemsList();
        private UndoRedoContainer container = new UndoRedoContainer();

        /// <summary>
        /// When this is null, Do records nothing.
        /// </summary>
        private global::QuadeDor.DesignerForm designerForm = null;

        public UndoRedoManager(global::QuadeDor.DesignerForm dForm)
        {
            designerForm = dForm;
        }

        public bool CanUndo()
        {
            return container.Undos.Count > 0;
        }

        public bool CanRedo()
        {
            return container.Redos.Count > 0;
        }

        /// <summary>
        /// Each item, or its Parent when saveParent is set, resolves to a page: a PageItem itself
        /// or a PageElementItem's Page. Items that resolve to neither are skipped. Pages are cloned
        /// once per Id, so two elements on page A and one on page B give two page snapshots. If an
        /// item resolves to a DocumentItem, a document clone replaces all the page clones and the
        /// scan stops. Snapshots hold the state at this call.
        /// </summary>
        public void Do(BaseItemsList modifyItems, string actionName, bool saveParent = false)
        {
            active = true;
            if (designerForm == null) return;
            UndoRedoAction uaction = new UndoRedoAction();
            uaction.ActionName = actionName;

            BaseItemsList pageList = new BaseItemsList();

            foreach (BaseItem item in modifyItems)
            {
                BaseItem savedParent = item;
                if (saveParent) savedParent = item.Parent;

                if (savedParent is DocumentItem)
                {
                    pageList.Clear();
                    pageList.Add(savedParent.Clone());
                    break;
                }
                else
                {
                    PageItem page = null;
                    if (savedParent is PageItem) page = savedParent as PageItem;
                    else if (savedParent is PageElementItem) page = (savedParent as PageElementItem).Page;
                    if (page != null && pageList.Find(x => x.Id == page.Id) == null)
                        pageList.Add(page.Clone());
                }
            }

            // Every snapshot uses the designer's current Document as the parent that a restore
            // writes into.
            foreach (BaseItem page in pageList)
            {
                if (page is PageItem)
                    uaction.ModifyObjects.Add(new PageUndoRedoObject(page, designerForm.Document));
                else if (page is DocumentItem)
                    uaction.ModifyObjects.Add(new DocumentUndoRedoObject(page, designerForm.Document));
            }

            container.Do(uaction);
            active = false;
        }
        public void Do(BaseItem modifyItem, string actionName, bool saveParent = false)
        {
            BaseItemsList list = new BaseItemsList(new BaseItem[] { modifyItem });
            Do(list, actionName, saveParent);
        }

        public bool Undo()
        {
            active = true;
            bool res = container.Undo();
            active = false;
            return res;
        }

        public bool Redo()
        {
            active = true;
            bool res = container.Redo();
            active = false;
            return res;
        }

        /// <summary>
        /// True while Do, Undo or Redo is running.
        /// </summary>
        public bool IsActive { get { return active; } }

        public void Clear()
        {
            container.Clear();
        }
    }
}
