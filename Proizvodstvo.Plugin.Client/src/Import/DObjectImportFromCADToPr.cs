/*
 * Imports a CAD-sourced object tree into the production part, and CanImport accepts only when that
 * part is active and the top parent's file type is CAD. Import runs Prepare, the script's
 * BeforeImport, the recursive BeforeSave pass, object creation and AfterImport, with database
 * messages and the TechMarshrut chapter's corrector locked throughout. Each stage also calls a
 * same-named method on a script looked up by name, passing the file type and the object.
 */
using System;
using System.Linq;
using Calculation.Database.Service.Import;
using Calculation.Database;
using System.Windows.Forms;
using Calculation.Service;
using Calculation.Forms;
using BaseControls;
using Calculation.Database.Service;
using DevExpress.Utils;
using System.Data;
using Interfaces;
using Service;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromCADToPr:  DObjectImportBase
    {

        public override bool  CanImport(Calculation.Database.Row row, Calculation.Service.DObject obj)
        {
            // Either of the two file type fields may carry "CAD"; the comparison is
            // case-sensitive.
            return Part.ActivePart.Id == SystemConsts.ProizvodstvoPart && ( Convert.ToString(obj.TopParent.GetValue("FileType")) == "CAD" || Convert.ToString(obj.TopParent.GetValue("FileType1")) == "CAD"  );
        }

        private IScript2 cadscript;
        public IScript2 CADScript
        {
            get
            {
                // The script is loaded on first use; if the lookup result is not an IScript2, the
                // field stays null and the lookup repeats on the next access.
                if (cadscript == null)
                {
                    cadscript = ScriptManager.Instance.GetScriptByName("DObjectImportFromCADToPr.Script", true) as IScript2;
                }
                return cadscript;
            }
        }


        public override Calculation.Database.BaseChapter GetChapter(GetObjectRule rule, Calculation.Service.DObject obj)
        {
            return base.GetChapter(rule, obj);
        }

        public override void Prepare(Calculation.Service.DObject obj)
        {
            // Clearing the cache makes the script be fetched again for each preparation.
            cadscript = null;
            CADScript.ExecuteMethod("Prepare", GetFileType(obj), obj);
            base.Prepare(obj);
        }

        public override void BeforeSave(Calculation.Service.DObject obj)
        {
            base.BeforeSave(obj);
            CADScript.ExecuteMethod("BeforeSave", GetFileType(obj), obj);
            int tpc = obj.Childs.Count;
            // The loop reads Childs.Count on every pass, so children added or removed by the
            // recursive calls are seen.
            for (int i = 0; i < obj.Childs.Count; i++)
            {
                BeforeSave(obj.Childs[i]);
                if (tpc != obj.Childs.Count)
                {
                    if (obj.Parent != null)
                    {
                        tpc = obj.Childs.Count;
                        // With i = -1 the increment restarts the loop at 0, so every child,
                        // including those already handled, gets BeforeSave again after the count
                        // changes; when obj has no parent the loop simply continues from the
                        // current index.
                        i = -1;
                    }
                }
            }
        }

        public override ObjectBase Save(Task task, Calculation.Service.DObject c1Obj, ObjectBase parentObject, int maxCount, ref int curCount, bool plain, LinkList parentLinks)
        {
            // Returns null for every input.
            return null;
        }

        #region          
        public override void Import(Task task, Row row, Calculation.Service.DObject obj)
        {
            cadscript = null;
            Calculation.Database.Service.DBMessagesService.Lock(true);
            try
            {
                ((dynamic)(Calculation.Database.Part.ActivePart.FindChapter("TechMarshrut") as ChapterElement).ChapterScript).LockCorrector();
                Prepare(obj);
                CADScript.ExecuteMethod("BeforeImport", GetFileType(obj), obj);
                BeforeSave(obj);
                // obj must have at least one child here; only the first child decides which branch
                // runs.
                DObject topParent = obj.Childs[0];
                if (topParent.HasValue("Izdelie"))
                {
                    foreach (DObject dObject in obj.Childs)
                    {
                        if (dObject.HasValue("Izdelie"))
                        {
                            // The Izdelie value is cast to int, so it must hold a boxed int; the
                            // loaded row becomes the parent for that child's objects.
                            Row topParentRow = Part.ActivePart.FindChapter("Izdelie").LoadObject((int)dObject.GetValue("Izdelie"), true, ObjectType.Real) as Row;
                            int create_done_objects = 0;
                            // The total passed is the number of objects DObject.GetAll returns for
                            // this child, and the counter restarts at zero per child.
                            CreateObjects(task, topParentRow, dObject, ref create_done_objects, DObject.GetAll(dObject).Count);
                        }
                    }
                }
                else
                {
                    int create_done_objects = 0;
                    CreateObjects(task, null, obj, ref create_done_objects, DObject.GetAll(obj).Count);
                }
                CADScript.ExecuteMethod("AfterImport", GetFileType(obj), obj);
            }
            finally
            {
                // The nested finally makes sure DBMessagesService.Unlock runs even if
                // UnLockCorrector throws.
                try
                {
                    ((dynamic)(Calculation.Database.Part.ActivePart.FindChapter("TechMarshrut") as ChapterElement).ChapterScript).UnLockCorrector();
                }
                finally
                {
                    Calculation.Database.Service.DBMessagesService.Unlock();
                }
            }
        }

        private bool CanUpdateSostav(Row row, Row childRow, DObject obj)
        {
            // A null row passes every check; otherwise the row's chapter must list childRow's
            // chapter among its consisted chapters.
            if (row != null && childRow != null && row.ChapterElement.ConsistedChapters.Find(x => x.ChildChapter == childRow.ChapterElement) == null) return false;
            // CanUpdate is compared in lower case, so "нет" and "false" in any letter case both
            // block the update.
            if (row != null && Convert.ToString(row["CanUpdate"]).ToLower() == "нет") return false;
            if (row != null && Convert.ToString(row["CanUpdate"]).ToLower() == "false") return false;

            return true;
        }

        public Row FindCreated(Calculation.Service.DObject obj)
        {
            // Returns the row recorded for obj in createdObjects, or null when obj has no entry.
            if (createdObjects.ContainsKey(obj))
            {
                return createdObjects[obj];
            }
            return null;
        }

        #endregion
    }
}
