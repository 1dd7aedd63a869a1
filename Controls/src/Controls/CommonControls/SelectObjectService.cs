/*
 * Shows modal WinForms dialogs that let the user pick existing objects from chapters or fill in a
 * new object, and implements both ISelectObjectService and ICreateObjectService. Every
 * chapter-based selection overload goes through the public SelectObjects, which picks either a
 * child-row dialog or a LinkDialog and returns null when nothing is chosen. The single-object
 * overloads take the first result and can narrow it to one version through SelectVersion. The two
 * CreateObject methods open a RowDialog and, once it is accepted, create and save the object.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Service;
using Calculation.Controls.Dialogs;
using Calculation.BaseControls;

namespace Calculation.Controls.CommonControls
{
    public class SelectObjectService : ISelectObjectService, ICreateObjectService
    {

        /// <summary>
        /// Single-choice pick from a list that is already loaded. It returns the first selected row
        /// on OK, and null on cancel or on OK with nothing selected. An empty caption keeps the
        /// dialog's own title.
        /// </summary>
        ObjectBase ISelectObjectService.SelectObject(ObjectBaseList objs, string dialogCaption)
        {
            using (SelectionDialog dlg = new SelectionDialog(objs))
            {
                dlg.MultiSelect = false;
                dlg.ShowAll = true;
                if (dialogCaption != "") dlg.Text = dialogCaption;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (dlg.SelectedRows.Count > 0)
                        return dlg.SelectedRows[0] as ObjectBase;
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Multi-choice form of the list-based SelectObject. The selected rows are wrapped in a new
        /// ObjectBaseList. On cancel or an empty selection it returns null, never an empty list.
        /// </summary>
        ObjectBaseList ISelectObjectService.SelectObjects(ObjectBaseList objs, string dialogCaption, bool selectionInorder)
        {
            using (SelectionDialog dlg = new SelectionDialog(objs))
            {
                dlg.MultiSelect = true;
                dlg.ShowAll = true;
                if (dialogCaption != "") dlg.Text = dialogCaption;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (dlg.SelectedRows.Count > 0)
                        return new ObjectBaseList(dlg.SelectedRows);
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the first chapter decides which dialog is used: a Chapter whose ChapterElement
        /// carries the IsChild flag gets SelectChildRowsDialog, and anything else gets a LinkDialog
        /// over the whole list. retry is set to false up front so every path returns with it
        /// assigned. Only a LinkDialog closed with Retry makes it true, and that result still
        /// returns the selection just as OK does.
        /// </summary>
        public ObjectBaseList SelectObjects(BaseChapterList chapters, bool showAdd, bool multiselect, out bool retry, string dialogCaption = "", bool selectionInorder = false)
        {
            bool selectionDialog = false;
            retry = false;
            if (chapters[0] is Chapter)
            {
                var ce = (chapters[0] as Chapter).ChapterElement;
                if (ce != null && FlagsEditor.FlagExist(ChapterElementFlagsEnum.IsChild, ce.ChapterElementFlags))
                {
                    selectionDialog = true;
                }
            }
            if (!selectionDialog)
            {
                using (LinkDialog dlg = new LinkDialog(chapters, IxsafenDateTime.MaxTime))
                {
                    dlg.ShowAdd = showAdd;
                    dlg.MultiSelect = multiselect;

                    if (dialogCaption != "") dlg.Text = dialogCaption;
                    // The owner is the active form if there is one and it can be used from the
                    // calling thread. Otherwise it is the main form, under the same test. If
                    // neither qualifies, ShowDialog gets a null owner.
                    Form mForm = null;
                    if (Form.ActiveForm != null && !Form.ActiveForm.InvokeRequired)
                        mForm = Form.ActiveForm;
                    if (mForm == null)
                    {
                        if (ServiceManager.Instance.MainForm != null && !ServiceManager.Instance.MainForm.InvokeRequired)
                        {
                            mForm = ServiceManager.Instance.MainForm;
                        }
                    }
                    dlg.SelectionInOrder = selectionInorder;
                    DialogResult res = dlg.ShowDialog(mForm);

                    // Any other result, such as Cancel, falls through to return null.
                    if (res == DialogResult.OK || res == DialogResult.Retry)
                    {
                        retry = res == DialogResult.Retry;
                        return new ObjectBaseList(dlg.SelectedRows);
                    }
                }
            }
            else
            {
                // The child dialog works on the first chapter only. An empty result gives null,
                // and retry stays false on this path.
                var objs = SelectChildRowsDialog.Execute(chapters[0], multiselect);
                if (objs.Count > 0)
                {
                    return new ObjectBaseList(objs);
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps the one chapter in a list and forces single select. retry is passed straight
        /// through from the LinkDialog result.
        /// </summary>
        ObjectBase ISelectObjectService.SelectObject(BaseChapter chapter, bool showAdd, out bool retry, string dialogCaption)
        {
            BaseChapterList chapters = new BaseChapterList() { chapter };
            // SelectObjects returns null on cancel, so null is returned in that case.
            var objs = SelectObjects(chapters, showAdd, false, out retry, dialogCaption);
            if (objs != null && objs.Count > 0)
                return objs.First;
            return null;
        }

        /// <summary>
        /// Single select with Add hidden. When selectVersion is true, the chosen row can be swapped
        /// for a specific version picked in a second dialog.
        /// </summary>
        ObjectBase ISelectObjectService.SelectObject(BaseChapter chapter, bool selectVersion, string dialogCaption)
        {
            bool retry = false;
            var objs = SelectObjects(new BaseChapterList() { chapter }, false, false, out retry, dialogCaption);
            if (objs != null && objs.Count > 0)
            {
                var first = objs.First;
                if (selectVersion)
                {
                    first = SelectVersion(first);
                }
                return first;
            }
            return null;
        }

        /// <summary>
        /// A version choice is offered only when all of these hold: the row is versionable, its
        /// Version equals VersionType.Version, its chapter's IChapter is a Chapter, and GetVersions
        /// returns more than one entry. Otherwise the row comes back unchanged. If the second
        /// dialog is cancelled, null is returned instead of the original row.
        /// </summary>
        private ObjectBase SelectVersion(ObjectBase row)
        {
            var ret = row;
            if (ret != null)
            {
                if (ret.Versionable && ret.Version == VersionType.Version)
                {
                    if (ret.Chapter.IChapter is Chapter)
                    {
                        var versions = (ret.Chapter.IChapter as Chapter).GetVersions(ret);
                        if (versions.Count > 1)
                            ret = (this as ISelectObjectService).SelectObject(versions, "");
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Multi select over one chapter with Add hidden; the retry outcome is discarded.
        /// </summary>
        ObjectBaseList ISelectObjectService.SelectObjects(BaseChapter chapter, string dialogCaption, bool selectionInorder)
        {
            bool retry = false;
            return SelectObjects(new BaseChapterList() { chapter }, false, true, out retry, dialogCaption, selectionInorder);
        }

        /// <summary>
        /// Same flow as the single-chapter overload. The dialog choice inside SelectObjects still
        /// depends only on chapters[0].
        /// </summary>
        ObjectBase ISelectObjectService.SelectObject(BaseChapterList chapters, bool selectVersion, string dialogCaption)
        {
            bool retry = false;
            var objs = SelectObjects(chapters, false, false, out retry, dialogCaption);
            if (objs != null && objs.Count > 0)
            {
                var first = objs.First;
                if (selectVersion)
                {
                    first = SelectVersion(first);
                }
                return first;
            }
            return null;
        }

        ObjectBaseList ISelectObjectService.SelectObjects(BaseChapterList chapters, string dialogCaption, bool selectionInorder)
        {
            bool retry = false;
            return SelectObjects(chapters, false, true, out retry, dialogCaption, selectionInorder);
        }
        
        /// <summary>
        /// Edits an object the caller supplies in a RowDialog with Add hidden. Only OK counts. With
        /// save false, the edited object is returned without Create or Save. On cancel, null is
        /// returned.
        /// </summary>
        public ObjectBase CreateObject(ObjectBase obj, bool save, bool checkout)
        {
            using (RowDialog dlg = new RowDialog(obj))
            {
                dlg.ShowAdd = false;
                DialogResult res = dlg.ShowDialog();
                if (res == DialogResult.OK)
                {
                    if (save)
                    {
                        obj.Create(checkout);
                        dlg.Save();
                    }
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// A SelectionChapter is first replaced by its ChapterForSelection, and a null chapter
        /// after that gives null. Unlike the other CreateObject, Retry is accepted like OK, and on
        /// acceptance the new object is always created and saved.
        /// </summary>
        public ObjectBase CreateObject(BaseChapter chapter, bool checkout)
        {
            var ch = chapter;
            if (ch is SelectionChapter)
            {
                ch = (ch as SelectionChapter).ChapterForSelection;
            }
            if (ch != null)
            {
                // The body runs exactly once: first starts true and is set false after the first
                // pass, and that pass either returns or falls out.
                for (bool first = true; first; first = false)
                {
                    var obj = ch.CreateObject();
                    obj.SetCheckOut();
                    using (RowDialog dlg = new RowDialog(obj))
                    {
                        DialogResult res = dlg.ShowDialog();
                        if (res == DialogResult.OK || res == DialogResult.Retry)
                        {
                            obj.Create(checkout);
                            dlg.Save();
                            return obj;
                        }
                    }
                }
            }
            return null;
        }
    }
}
