/*
 * Sends technical-composition imports to a script named "ImportTechSostav", looked up on every
 * call and invoked dynamically, and adds import handlers that accept an object only while the
 * production part is active and its top parent carries a matching file type.
 * ImporterFrom1CSpecification tags an object as "1CSpecification", which is the tag
 * DObjectImportFrom1CSpecificationToPr.CanImport tests for. It then imports that object through
 * the import form or through DObjectImportHelper.
 */
using System;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Forms.Import;
using Calculation.Service;
using Alneza;
using Interfaces;
using Proizvodstvo.Plugin.Server;

namespace Proizvodstvo.Plugin.Client.Import
{
    public class ImporterTechSostav
    {

        public bool CanImport()
        {
            // A missing script means nothing can be imported, so this returns false instead of
            // making a dynamic call.
            var script = ScriptManager.Instance.GetScriptByName("ImportTechSostav", true);
            if (script == null) return false;
            dynamic cs = script;
            return cs.CanImport();
        }

        public string GetCaption(Row izdelie = null, bool tree = false)
        {
            var script = ScriptManager.Instance.GetScriptByName("ImportTechSostav", true);
            if (script == null) return "_______";
            // GetCaption is optional in the script, so its presence is checked first and the
            // placeholder caption is returned when it is absent.
            if (!(script as IScript2).HasMethod("GetCaption")) return "_______";
            dynamic cs = script;
            return cs.GetCaption(izdelie, tree);
        }

        public bool CanImportIzdelie(Row izdelie, bool tree = false)
        {
            var script = ScriptManager.Instance.GetScriptByName("ImportTechSostav", true);
            if (script == null) return false;
            dynamic cs = script;
            return cs.CanImportIzdelie(izdelie, tree);
        }

        public void ImportIzdelie(ObjectBaseList izdelia, bool tree)
        {
            var script = ScriptManager.Instance.GetScriptByName("ImportTechSostav", true);
            dynamic cs = script;
            cs.ImportIzdelie(izdelia, tree);
        }


        public void Import()
        {
            var script = ScriptManager.Instance.GetScriptByName("ImportTechSostav", true);
            dynamic cs = script;
            cs.Import();
        }
    }


    public class DObjectImportFromTechToPr : DObjectImportFromCADToPr
    {

        public override bool CanImport(Row row, DObject obj)
        {
            // A "Tech" value in either FileType or FileType1 qualifies. Convert.ToString turns a
            // null value into an empty string, so a missing value simply fails the comparison.
            return Part.ActivePart.Id == Service.SystemConsts.ProizvodstvoPart && (Convert.ToString(obj.TopParent.GetValue("FileType")) == "Tech" || Convert.ToString(obj.TopParent.GetValue("FileType1")) == "Tech");
        }
    }












    public class ImporterFrom1CSpecification
    {
        public  void Import(DObject obj, bool createRow,bool open)
        {
            var obj2 = new DObject();
            // An object already tagged "1C" is retagged itself. Any other object is wrapped as the
            // child of a new object, so the caller's object keeps its own tag.
            if (Convert.ToString(obj.GetValue("FileType")) == "1C") obj2 = obj;
            else
            {
                obj2.SetValue("FileType", "1C");
                obj2.AddChild(obj);
            }

            obj2.SetValue("FileType", "1CSpecification");
            // The "Hided" value forces a direct import without the window, whatever the caller
            // passed.
            if (obj.HasValue("Hided")) open = false;
            if (open && ProizvodstvoPlugin.Instance.Options.ShowImportWindow)
                DObjectImportForm.Execute(obj2, null, createRow);
            else  new DObjectImportHelper().Import(obj2, createRow,true);
        }
    }

    public class DObjectImportFrom1CSpecificationToPr : DObjectImportFromCADToPr
    {
        public override bool CanImport(Row row, DObject obj)
        {
            return Part.ActivePart.Id == Service.SystemConsts.ProizvodstvoPart && (Convert.ToString(obj.TopParent.GetValue("FileType")) == "1CSpecification" || Convert.ToString(obj.TopParent.GetValue("FileType1"))== "1CSpecification");
        }

        public override void BeforeSave(DObject obj)
        {
            base.BeforeSave(obj);
        }

        protected override bool FindOnlyByCode => true;

        protected override Row CreateObject(Row parentRow, DObject obj)
        {
            return base.CreateObject(parentRow, obj);
        }
    }
}
