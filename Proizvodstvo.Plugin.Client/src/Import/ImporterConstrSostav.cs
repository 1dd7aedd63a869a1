/*
 * Exposes import of the design structure by handing each call to the script named
 * "ImportConstrSostav", which is fetched anew on every call, and decides when a design tree may be
 * imported into the production structure. When no script is found, CanImport returns false,
 * GetCaption returns a placeholder and Import does nothing.
 */
using System;
using Calculation.Database;
using Service;
using Calculation.Service;
using Calculation.Forms.Import;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client.Import
{
    #region Объявление класса, используемого в скриптах
    public class ImporterConstrSostav
    {   
        public bool CanImport()
        {
            dynamic script = ScriptManager.Instance.GetScriptByName("ImportConstrSostav", true);
            if (script == null)
                return false;
        
            return script.CanImport();
        }
        
        public string GetCaption()
        {
            dynamic script = ScriptManager.Instance.GetScriptByName("ImportConstrSostav", true);
            if (script == null)
                return "_______";
        
            // The script's own caption is used only when the script has a GetCaption method;
            // otherwise the same placeholder is returned as when no script is found.
            if ((script as Interfaces.IScript2).HasMethod("GetCaption"))
                return script.GetCaption();
            else
                return "_______";
        }
        
        public void Import()
        {
            dynamic script = ScriptManager.Instance.GetScriptByName("ImportConstrSostav", true);
            if (script == null)
                return;
        
            script.Import();
        }
    }
    #endregion

    #region Класс для импорта конструкторского состава в проискодственный
    public class DObjectImportFromConstrToPr : DObjectImportFromCADToPr
    {
        public override bool CanImport(Row row, DObject obj)
        {
            // A tree is importable only while the production part is active and its top parent is
            // marked "Constr" in either FileType or FileType1.
            return Part.ActivePart.Id == SystemConsts.ProizvodstvoPart &&
                (Convert.ToString(obj.TopParent.GetValue("FileType")) == "Constr" ||
                Convert.ToString(obj.TopParent.GetValue("FileType1")) == "Constr");
        }

    }
    #endregion
}
