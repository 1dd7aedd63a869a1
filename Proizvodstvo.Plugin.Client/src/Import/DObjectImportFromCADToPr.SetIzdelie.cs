/*
 * Maps one imported CAD object onto a production row. The existing row comes from FindIzdelie; if
 * there is none, a new row is created for every type except "Izdelie". When the parent row belongs
 * to a TechProcess, the row is linked to the row FindCreated returns for the import object three
 * levels up. Unless the source sets NeedUpdate to false, properties, looked-up reference rows and
 * the options object are then written through SetValue. SetValue writes a property only when the
 * value differs and saving is allowed, and it marks the object as changed so the later Save calls
 * persist it.
 */
using System;
using System.Collections.Generic;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Service.Import;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromCADToPr : DObjectImportBase
    {
        Dictionary<DObject, Row> createdObjects = new Dictionary<DObject, Row>();
        /// <summary>
        /// Returns the matched or created row, or null. It returns null when code, description and
        /// article are all blank, and also when objtype is "Izdelie" and no existing row is found,
        /// in which case an error is printed first.
        /// </summary>
        public Row SetIzdelie(Row parentRow, DObject obj, BaseChapter ch, string objtype)
        {
            Row row = null;
            // Convert.ToString turns a null value into an empty string, so missing identifiers
            // count as blank in the check below.
            string code = Convert.ToString(obj.GetValue("Code"));
            string descr = Convert.ToString(obj.GetValue("Description"));
            string article = Convert.ToString(obj.GetValue("Article"));

            // The version number is read only for the error message; it is written to the row
            // later straight from the source object.
            string nomern = Convert.ToString(obj.GetValue("NomerVersion"));
            // Example: code "", description "  " and article null are all blank, so the method
            // returns null before any lookup or creation.
            if (string.IsNullOrWhiteSpace(code) && string.IsNullOrWhiteSpace(descr) && string.IsNullOrWhiteSpace(article))
            {
                return null;
            }
            Row oIzd = FindIzdelie(parentRow, obj, ch, objtype);
            // An exact, case-sensitive comparison; any other type string, including "izdelie",
            // takes the create-if-missing path.
            bool isiz = objtype == "Izdelie";
            if (oIzd != null)
            {
                
                // Found rows of other types are flagged ObjForReal, while a found "Izdelie" row
                // keeps its flags unchanged.
                if(!isiz)
                    oIzd.SetFlag(ObjectFlags.ObjForReal);
            }
            else
            {
                if (!isiz)
                {
                    // A new row is created in the supplied chapter and flagged like a found row,
                    // so both paths leave the same flag.
                    oIzd = ch.CreateObject() as Row;
                    oIzd.SetFlag(ObjectFlags.ObjForReal);
                }
                else
                {
                    // oIzd is still null here, so the error is reported without a row and the
                    // method goes on to return null.
                    API.PrintError(string.Format("Не найдено изделие c обозначением '{0}' или артикулом '{1}' и номером версии '{2}'", descr, article, nomern), "", oIzd);
                }
            }
            if (oIzd != null)
            {
                if (parentRow != null)
                {
                    // The link is made only when the parent row's chapter element type is exactly
                    // "TechProcess".
                    if (parentRow.ChapterElement.Type == "TechProcess")
                    {
                        // Requires the import object to have three levels of ancestors; a missing
                        // level throws NullReferenceException.
                        DObject tpParent = obj.Parent.Parent.Parent;
                        // If no created row is found, Document keeps whatever value it already
                        // had.
                        Row rtp = FindCreated(tpParent);
                        if (rtp != null)
                            oIzd.Document = rtp;
                    }
                    
                }
                // Objects without a NeedUpdate value are always updated. The cast needs a boxed
                // bool, and any other type throws InvalidCastException.
                bool needUpdate = true;
                if(obj.HasValue("NeedUpdate"))
                    needUpdate = (bool)obj.GetValue("NeedUpdate");
                if (needUpdate)
                {
                    // Each blank subdivision name leaves its row null, and SetValue then writes
                    // null, which clears an existing link on the row.
                    string podr = Convert.ToString(obj.GetValue("Podrazd"));
                    string podrp = Convert.ToString(obj.GetValue("PrevPodrazd"));
                    string podrn = Convert.ToString(obj.GetValue("NextPodrazd"));
                    Row rpodr = null;
                    Row rpodrp = null;
                    Row rpodrn = null;
                    if (!string.IsNullOrWhiteSpace(podr))
                        rpodr = GetPodrazd(podr);
                    if (!string.IsNullOrWhiteSpace(podrp))
                        rpodrp = GetPodrazd(podrp);
                    if (!string.IsNullOrWhiteSpace(podrn))
                        rpodrn = GetPodrazd(podrn);
                    SetValue(oIzd, "Podrazd", rpodr);
                    SetValue(oIzd, "PrevPodrazd", rpodrp);
                    SetValue(oIzd, "NextPodrazd", rpodrn);

                    // Most properties are copied only when the source has them, so absent ones
                    // keep their current row values. Description and NomerVersion are written
                    // unconditionally.
                    if (obj.HasValue("Name"))
                    {
                        SetValue(oIzd, "Name", obj.GetValue("Name"));
                    }

                    if (obj.HasValue("Code"))
                        SetValue(oIzd, "Code", obj.GetValue("Code"));
                    if(obj.HasValue("Article"))
                        SetValue(oIzd, "Article", obj.GetValue("Article"));
                    if(obj.HasValue("NamePDM"))
                        SetValue(oIzd, "NamePDM", obj.GetValue("NamePDM"));
                    SetValue(oIzd, "Description", obj.GetValue("Description"));
                    if (obj.HasValue("DescriptionEx"))
                        SetValue(oIzd, "DescriptionEx", obj.GetValue("DescriptionEx"));
                    if(obj.HasValue("CodeGARVAREN"))
                        SetValue(oIzd, "CodeGARVAREN", obj.GetValue("CodeGARVAREN"));
                    
                    SetValue(oIzd, "NomerVersion", obj.GetValue("NomerVersion"));
                    // The order sets precedence: Massa is written after Weight, so when both exist
                    // Massa wins. Example: Weight=5 and Massa=6 leave Weight at 6. EdIzm over
                    // Ed_Izm, IzdelieColor over MaterialColor and the Parametr spellings over
                    // Parameter follow the same rule.
                    if (obj.HasValue("Weight"))
                        SetValue(oIzd, "Weight", obj.GetValue("Weight"));
                    if (obj.HasValue("Massa"))
                        SetValue(oIzd, "Weight", obj.GetValue("Massa"));
                    if (obj.HasValue("Cooperated"))
                        SetValue(oIzd, "Cooperated", obj.GetValue("Cooperated"));

                    if(obj.HasValue("Area"))
                        SetValue(oIzd, "Area", obj.GetValue("Area"));

                    if (obj.HasValue("Material"))
                        SetValue(oIzd, "ConstructorMaterial", obj.GetValue("Material"));

                    if (obj.HasValue("Ed_Izm"))
                        SetValue(oIzd, "Ed_Izm", obj.GetValue("Ed_Izm"));

                    if (obj.HasValue("EdIzm"))
                        SetValue(oIzd, "Ed_Izm", obj.GetValue("EdIzm"));

                    if (obj.HasValue("CoatType"))
                    {
                        // The direct cast requires a string value. The coat type is looked up by
                        // Name in the CoatType chapter, so repeated imports reuse one row instead
                        // of creating duplicates.
                        string cname = (string)obj.GetValue("CoatType");
                        // dynamic lets the created object's Name and Save be used below without a
                        // static type; those members are resolved at run time.
                        dynamic ct = ((Chapter)(Part.ActivePart.FindChapter("CoatType") as ChapterElement)).GetBaseRow("Name", cname) as Row;
                        if (ct == null)
                        {
                            ct = Part.ActivePart.FindChapter("CoatType").CreateObject();
                            ct.Name = cname;
                            // The new coat type is saved before it is assigned, so the row refers
                            // to a stored object.
                            ct.Save();
                        }
                        SetValue(oIzd, "CoatType", ct);
                    }

                    if (obj.HasValue("ZagotL"))
                        SetValue(oIzd, "ZagotL", obj.GetValue("ZagotL"));
                    if (obj.HasValue("ZagotB"))
                        SetValue(oIzd, "ZagotB", obj.GetValue("ZagotB"));
                    if (obj.HasValue("ZagotA"))
                        SetValue(oIzd, "ZagotA", obj.GetValue("ZagotA"));
                    if (obj.HasValue("ZagotD"))
                        SetValue(oIzd, "ZagotD", obj.GetValue("ZagotD"));
                    if (obj.HasValue("ZagotSize"))
                        SetValue(oIzd, "ZagotSize", obj.GetValue("ZagotSize"));

                    if (obj.HasValue("L"))
                        SetValue(oIzd, "L", obj.GetValue("L"));
                    if (obj.HasValue("B"))
                        SetValue(oIzd, "B", obj.GetValue("B"));
                    if (obj.HasValue("A"))
                        SetValue(oIzd, "A", obj.GetValue("A"));
                    if (obj.HasValue("D"))
                        SetValue(oIzd, "D", obj.GetValue("D"));
                    if (obj.HasValue("Size"))
                        SetValue(oIzd, "Size", obj.GetValue("Size"));
                    if (obj.HasValue("Parameter1")) 
                        SetValue(oIzd, "Parameter1", obj.GetValue("Parameter1"));
                    if (obj.HasValue("Parameter2")) 
                        SetValue(oIzd, "Parameter2", obj.GetValue("Parameter2"));
                    if (obj.HasValue("Parameter3")) 
                        SetValue(oIzd, "Parameter3", obj.GetValue("Parameter3"));
                    if (obj.HasValue("Parameter4")) 
                        SetValue(oIzd, "Parameter4", obj.GetValue("Parameter4"));
                    if (obj.HasValue("Parameter5")) 
                        SetValue(oIzd, "Parameter5", obj.GetValue("Parameter5"));
                    if (obj.HasValue("Parameter6")) 
                        SetValue(oIzd, "Parameter6", obj.GetValue("Parameter6"));
                    if (obj.HasValue("Parameter7")) 
                        SetValue(oIzd, "Parameter7", obj.GetValue("Parameter7"));
                    if (obj.HasValue("Parameter8"))
                        SetValue(oIzd, "Parameter8", obj.GetValue("Parameter8"));
                    if (obj.HasValue("Parameter9"))
                        SetValue(oIzd, "Parameter9", obj.GetValue("Parameter9"));
                    if (obj.HasValue("Parameter10"))
                        SetValue(oIzd, "Parameter10", obj.GetValue("Parameter10"));
                    if (obj.HasValue("Parameter11"))
                        SetValue(oIzd, "Parameter11", obj.GetValue("Parameter11"));
                    if (obj.HasValue("Parameter12"))
                        SetValue(oIzd, "Parameter12", obj.GetValue("Parameter12"));


                    // The alternate "Parametr" spellings run after the "Parameter" block, so their
                    // values overwrite the same-numbered Parameter properties when both are
                    // present.
                    if (obj.HasValue("Parametr1"))
                        SetValue(oIzd, "Parameter1", obj.GetValue("Parametr1"));
                    if (obj.HasValue("Parametr2"))
                        SetValue(oIzd, "Parameter2", obj.GetValue("Parametr2"));
                    if (obj.HasValue("Parametr3"))
                        SetValue(oIzd, "Parameter3", obj.GetValue("Parametr3"));
                    if (obj.HasValue("Parametr4"))
                        SetValue(oIzd, "Parameter4", obj.GetValue("Parametr4"));
                    if (obj.HasValue("Parametr5"))
                        SetValue(oIzd, "Parameter5", obj.GetValue("Parametr5"));
                    if (obj.HasValue("Parametr6"))
                        SetValue(oIzd, "Parameter6", obj.GetValue("Parametr6"));
                    if (obj.HasValue("Parametr7"))
                        SetValue(oIzd, "Parameter7", obj.GetValue("Parametr7"));
                    if (obj.HasValue("Parametr8"))
                        SetValue(oIzd, "Parameter8", obj.GetValue("Parametr8"));
                    if (obj.HasValue("Parametr9"))
                        SetValue(oIzd, "Parameter9", obj.GetValue("Parametr9"));
                    if (obj.HasValue("Parametr10"))
                        SetValue(oIzd, "Parameter10", obj.GetValue("Parametr10"));
                    if (obj.HasValue("Parametr11"))
                        SetValue(oIzd, "Parametr11", obj.GetValue("Parametr11"));
                    if (obj.HasValue("Parametr12"))
                        SetValue(oIzd, "Parametr12", obj.GetValue("Parametr12"));

                    if (obj.HasValue("MaterialColor"))
                        SetValue(oIzd, "IzdelieColor", obj.GetValue("MaterialColor"));
                    if (obj.HasValue("IzdelieColor"))
                        SetValue(oIzd, "IzdelieColor", obj.GetValue("IzdelieColor"));

                    // The material group is looked up by code first and by name only if the code
                    // gives no match. A group is created when neither lookup matches. If both
                    // values are empty strings, mg stays null and MaterialGroup is set to null.
                    if(obj.HasValue("MaterialGroupCode") || obj.HasValue("MaterialGroupName"))
                    {
                        string mcode = Convert.ToString(obj.GetValue("MaterialGroupCode"));
                        string mname = Convert.ToString(obj.GetValue("MaterialGroupName"));
                        Row mg = null;
                        if(!string.IsNullOrEmpty(mcode) || !string.IsNullOrEmpty(mname))
                        {
                            if (!string.IsNullOrEmpty(mcode))
                                mg = Query.Create("SELECT * FROM MaterialGroup WHERE Code = ?", ObjectType.Chapter, mcode).LoadRows().First as Row;
                            if (mg == null && !string.IsNullOrEmpty(mname))
                                mg = Query.Create("SELECT * FROM MaterialGroup WHERE Name = ?", ObjectType.Chapter, mname).LoadRows().First as Row;
                            if (mg == null)
                            {
                                // Создаем группу материалов, если её нет
                                mg = CreateObject(Part.GetChapter("MaterialGroup"));
                                // The new group takes both source values, so one of them may be
                                // empty when only the other was supplied.
                                SetProperty(mg, "Code", Convert.ToString(obj.GetValue("MaterialGroupCode")), false);
                                SetProperty(mg, "Name", Convert.ToString(obj.GetValue("MaterialGroupName")), false);
                                mg.Save(false);
                            }
                            
                        }
                        SetValue(oIzd, "MaterialGroup", mg);
                    }
                    // The row is saved before its options are fetched and saved, so each is
                    // persisted by its own Save call.
                    oIzd.Save(false);
                    // GetIzdelieOptions is called through dynamic and resolved at run time on the
                    // row's actual type.
                    dynamic ppm = ((dynamic)oIzd).GetIzdelieOptions();
                    if (obj.HasValue("PathToFiles"))
                        SetValue(ppm, "PathToFiles", obj.GetValue("PathToFiles"));
                    if (obj.HasValue("ModelFileName"))
                        SetValue(ppm, "ModelFileName", obj.GetValue("ModelFileName"));
                    ppm.Save();
                }
            }
            row = oIzd;
            
            return row;
        }
        /// <summary>
        /// Writes one named property. Objects that do not implement IElementWithProperties are
        /// skipped without error. New objects bypass the DontSave check, so their first values are
        /// always written.
        /// </summary>
        public void SetValue(DBObject obj, string name, object value)
        {
            if (!(obj is IElementWithProperties dbObj))
                return;
            // не сохраняем новое значение в свойство с флагом CCFlag_DontSave
            if (obj.IsNew || !dbObj.PropertyFlagExist(name, PropertyFlags.DontSave))
            {
                // при проставлении null для свойства мы получаем "value is expected", поэтому сначала проверим свойство
                if (!Equals(dbObj[name], value))
                {
                    // Only a differing value is written. It gets the Changed flag and the object's
                    // IsChanged is set, so unchanged imports leave the object clean; for example,
                    // writing "A" over "A" does nothing.
                    dbObj[name] = value;
                    dbObj.SetPropertyFlag(name, PropertyFlags.Changed);
                    obj.IsChanged = true;
                }
            }
        }
        Dictionary<string, Row> podrazds = new Dictionary<string, Row>();
    }
}
