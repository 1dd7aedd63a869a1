/*
 * Finds an existing Izdelie row for an imported CAD object and, when the object carries a version
 * number, picks or creates the matching version. The search tries Code first, then Description
 * narrowed by the object's three subdivision fields, then Article. The Description and Article
 * searches skip deleted rows, prefer base versions and take the lowest Id. Warnings and messages
 * go through API, so the import log shows which fallback was used. The method returns null when
 * Code, Description and Article are all blank.
 */
using System;
using System.Data;
using System.Linq;
using Calculation.Database;
using Calculation.Service;
using Calculation.Database.Service.Import;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Calculation;
using GanttChart;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromCADToPr : Calculation.Database.Service.Import.DObjectImportBase
    {
        /// <summary>
        /// Найти существующее изделие по коду, обозначению или артикулу и подобрать нужную версию
        /// </summary>
        public Row FindIzdelie(Row parentRow, DObject obj, BaseChapter ch, string objtype)
        {

            Row findedRow = null;

            // Convert.ToString turns a null value into an empty string, so the blank checks below
            // treat absent and empty fields alike.
            string Code = Convert.ToString(obj.GetValue("Code"));
            string Description = Convert.ToString(obj.GetValue("Description"));
            string Article = Convert.ToString(obj.GetValue("Article"));
            string Podrazd = Convert.ToString(obj.GetValue("Podrazd"));
            string PrevPodrazd = Convert.ToString(obj.GetValue("PrevPodrazd"));
            string NextPodrazd = Convert.ToString(obj.GetValue("NextPodrazd"));
            Row podrazd = null;
            Row prevpodrazd = null;
            Row nextpodrazd = null;

            // A subdivision is resolved only when it is named; an unnamed one stays null, and a
            // candidate must then also have null in that field to pass the filter below.
            if (!string.IsNullOrWhiteSpace(Podrazd))
                podrazd = GetPodrazd(Podrazd);
            if (!string.IsNullOrWhiteSpace(PrevPodrazd))
                prevpodrazd = GetPodrazd(PrevPodrazd);
            if (!string.IsNullOrWhiteSpace(NextPodrazd))
                nextpodrazd = GetPodrazd(NextPodrazd);

            Row izd = null;
            string nomerVersion = null;

            // nomerVersion stays null when the object has no NomerVersion value, and null turns
            // off version matching below; an empty but non-null value still counts as set.
            if (obj.GetValue("NomerVersion") != null)
                nomerVersion = Convert.ToString(obj.GetValue("NomerVersion"));

            // если хотя бы одно поле не пустое то ищем изделие, иначе выходим из процедуры
            if (!(string.IsNullOrWhiteSpace(Code) && string.IsNullOrWhiteSpace(Description)) || !string.IsNullOrWhiteSpace(Article))
            {
                if (!string.IsNullOrWhiteSpace(Code))
                {
                    // The Code lookup takes the first loaded row without the deleted-flag and
                    // base-version filtering that the other two searches apply.
                    izd = Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND Code = ?", ObjectType.Chapter, 0, Code).LoadRows().First as Row;
                }

                // A Code miss falls through to the other searches only when a version number was
                // given or Code itself was blank. With Code "K1", no match and no NomerVersion,
                // the method returns null.
                if (izd == null
                    && (nomerVersion != null
                        || string.IsNullOrWhiteSpace(Code)
                        )
                   )
                {

                    // FindOnlyByCode blocks the fallback searches, but a supplied version number
                    // overrides it.
                    if (izd == null && (FindOnlyByCode == false || nomerVersion != null))
                    {
                        ObjectBaseList objs = new ObjectBaseList();
                        ObjectBaseList props = new ObjectBaseList();

                        if (!string.IsNullOrWhiteSpace(Description))
                        {
                            // Deleted rows are dropped and the rest are sorted by Id, so the first
                            // element later is the earliest-created candidate.
                            objs = new ObjectBaseList(Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND Description = ?", ObjectType.Chapter, 0, Description).LoadRows().
                                FindAll(x => (x as ObjectBase).FlagExist(ObjectFlags.Delete) == false).
                                OrderBy(x => ((x as ObjectBase)).Id).
                                ToList()
                                );
                        }

                        if (objs.Count > 0)
                        {

                            // With a subdivision given, all three subdivision fields must be
                            // equal, so a null previous or next subdivision requires null on the
                            // candidate too. Without one, only candidates whose Podrazd is null
                            // are kept.
                            if (podrazd != null)
                            {
                                objs = new ObjectBaseList(objs.FindAll(x =>
                                      (x as dynamic).Podrazd == podrazd && (x as dynamic).PrevPodrazd == prevpodrazd && (x as dynamic).NextPodrazd == nextpodrazd
                                  ));
                            }
                            else
                            {
                                objs = new ObjectBaseList(objs.FindAll(x => (x as dynamic).Podrazd == podrazd));

                            }

                            // ищем среди базовых версий изделий
                            props = new ObjectBaseList(objs.FindAll(x => (x as ObjectBase).Version == VersionType.Base));
                            // Base versions win. Non-base matches are used, with a warning, only
                            // when no base version remains after filtering.
                            if (props.Count == 0)
                            {
                                // если базовой версии не найдено то ищем не базовые версии
                                props = objs;
                                if (props.Count > 0)
                                    API.PrintWarning(String.Format("Не найдена базовая версия изделия c обозначением '{0}', но найдена небазовая версия - используем ее", Description), "", props.First);

                            }
                            else
                            {
                                // определяем будет ли использоваться первый объект в списке, если найдено больше одного
                                if (props.Count > 1)
                                    API.PrintWarning(String.Format("Найдено более одной базовой версии непомеченной на удаление c обозначением '{0}', используем созданную первой", Description), "", props.First);

                            }
                        }
                        else
                        {
                            // Article is queried only when the Description query itself returned
                            // nothing. A list emptied by the subdivision filter does not lead
                            // here, and Article matches are not filtered by subdivision.
                            if (!string.IsNullOrWhiteSpace(Article))
                            {
                                objs = new ObjectBaseList(Query.Create("SELECT * FROM Izdelie WHERE ParentObjId = ? AND Article = ?", ObjectType.Chapter, 0, Article).LoadRows().
                               FindAll(x => (x as ObjectBase).FlagExist(ObjectFlags.Delete) == false).
                              OrderBy(x => ((x as ObjectBase)).Id).
                               ToList()
                              );
                            }
                            if (objs.Count > 0)
                            {
                                props = new ObjectBaseList(objs.FindAll(x => (x as ObjectBase).Version == VersionType.Base));
                                if (props.Count == 0)
                                {
                                    // если базовой версии не найдено то ищем не базовые версии
                                    props = objs;
                                    if (props.Count > 0)
                                        API.PrintWarning(String.Format("Не найдена базовая версия изделия c артикулом '{0}', но найдена небазовая версия - используем ее", Article), "", props.First);
                                }
                                else
                                {
                                    // определяем будет ли использоваться первый объект в списке, если найдено больше одного
                                    if (props.Count > 1)
                                        API.PrintWarning(String.Format("Найдено более одной базовой версии непомеченной на удаление c артикулом '{0}', используем созданную первой", Article), "", props.First);

                                }
                                // This message is printed whenever the Article query found at
                                // least one row, base version or not.
                                API.PrintMessage("Используем изделие по артикулу " + Article, "", null);
                            }

                        }

                        // The first element of whichever list was chosen (its lowest Id) becomes
                        // the candidate.
                        izd = props.First as Row;
                    }
                }


                // The object type only matters when no stored version matches the requested
                // number.
                bool isIzd = (objtype == "Izdelie");
                if (izd != null && nomerVersion != null)
                {
                    // Latin A, B, C and E are swapped for their look-alike Cyrillic letters, so a
                    // requested "A2" can also match a stored Cyrillic "А2".
                    string nomerVersionCyr = nomerVersion.Replace("A", "А").Replace("B", "В").Replace("C", "С").Replace("E", "Е");
                    ObjectBaseList versions = ((Chapter)izd.ChapterElement).GetVersions(izd);
                    DBObject findedVersion = null;
                    // An exact match on the number as given is tried before the Cyrillic variant.
                    findedVersion = versions.Find(x => (x as dynamic).NomerVersion == nomerVersion);
                    if (findedVersion == null)
                    {
                        findedVersion = versions.Find(x => (x as dynamic).NomerVersion == nomerVersionCyr);
                        if(findedVersion != null)
                        {
                            API.PrintMessage("Найдена версия объекта  с русскими буквами в номере изменения вместо латинских, используем ее. " + findedVersion.ToString(), "", findedVersion);
                        }
                    }
                    // When no version matches, objects of any other type get a new version of the
                    // found product, with its TechMarshrut cleared. For objtype "Izdelie", the
                    // result becomes null instead, because findedVersion is null.
                    if (findedVersion == null && isIzd == false)
                    {
                        izd = izd.CreateVersion() as Row;
                        (izd as dynamic).TechMarshrut = null;
                    }
                    else
                    {
                        izd = findedVersion as Row;
                    }
                }
                // Without a version number, the row found by the searches is returned unchanged.
                findedRow = izd;

            }
            return findedRow;
        }

    }
}
