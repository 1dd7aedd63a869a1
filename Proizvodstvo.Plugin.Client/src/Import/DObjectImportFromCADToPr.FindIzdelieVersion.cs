/*
 * Finds the version of a product row that matches an imported CAD object by its version number and
 * either its article or, when no article is given, its description, retrying with Cyrillic
 * lookalike letters in the version number.
 */
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Service;
using Excel;
using System;
using System.Windows.Forms;
using API = Calculation.Database.API;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromCADToPr : DObjectImportBase
    {
        /// <summary>
        /// Returns null when nothing matches or when the match is not a Row.
        /// </summary>
        public Row FindIzdelieVersion(Row izd, DObject obj, BaseChapter ch, string objtype)
        {
            var c = Convert.ToString(obj.GetValue("Code"));
            var descr = Convert.ToString(obj.GetValue("Description"));
            var article = Convert.ToString(obj.GetValue("Article"));
            var nomerVersion = Convert.ToString(obj.GetValue("NomerVersion"));
            // Latin A, B, C and E are swapped for their identical-looking Cyrillic letters, so a
            // version typed as "1A" in Latin can still match a stored "1А" in Cyrillic.
            var nomerVersionCyr = nomerVersion
                .Replace("A", "А")
                .Replace("B", "В")
                .Replace("C", "С")
                .Replace("E", "Е");
            ObjectBaseList versions = ((Chapter)izd.ChapterElement).GetVersions(izd);
            DBObject findedVersion = null;
            // The exact version number is tried first, and the Cyrillic form only when that fails;
            // a message is printed only when the Cyrillic form is what matched.
            if (!string.IsNullOrWhiteSpace(article))
            {
                findedVersion = versions.Find(x => ((dynamic)x).NomerVersion == nomerVersion && ((dynamic)x).Article == article);
                if (findedVersion == null)
                {
                    findedVersion = versions.Find(x => ((dynamic)x).NomerVersion == nomerVersionCyr && ((dynamic)x).Article == article);
                    if (findedVersion != null)
                    {
                        API.PrintMessage("Найдена версия объекта  с русскими буквами в номере изменения вместо латинских, используем ее. " + findedVersion.ToString(), "", findedVersion);
                    }
                }
            }
            // Description matching runs only when the article is blank, so an object with an
            // unmatched article is never matched by description.
            if (findedVersion == null && !string.IsNullOrWhiteSpace(descr) && string.IsNullOrWhiteSpace(article))
            {
                findedVersion = versions.Find(x => ((dynamic)x).NomerVersion == nomerVersion && ((dynamic)x).Description == descr);
                if (findedVersion == null)
                {
                    findedVersion = versions.Find(x => ((dynamic)x).NomerVersion == nomerVersionCyr && ((dynamic)x).Description == descr);
                    if (findedVersion != null)
                    {
                        API.PrintMessage("Надена версия объекта  с русскими буквами в номере изменения вместо латинских, используем ее. " + findedVersion.ToString(), "", findedVersion);
                    }
                }
            }
            return findedVersion as Row;
        }
    }
}
