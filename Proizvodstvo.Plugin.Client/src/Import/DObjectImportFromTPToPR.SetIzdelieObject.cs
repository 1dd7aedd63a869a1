/*
 * Copies one imported item onto a database row and links that row to its parent, its technology
 * process and its specification. It first walks up the item's Parent chain to decide whether the
 * item is a child. A child gets a parent id and possibly a parent item from the shared izdelia
 * map. Any other item is stored in that map under its code. Process and specification rows are
 * found among the row's links or created, marked actual, and every other link in the same chapter
 * is marked not actual. Blank fields are then copied to the row and to the process row, which is
 * saved last.
 */
using System;
using System.Data;
using Calculation.Database.Service.Import;
using System.Linq;
using OfficeOpenXml;
using Calculation.Database.Service;

using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.Import
{
    /// <summary>
    /// Выделено в отдельный класс потому что этот метод используется разными импортами
    /// </summary>
    public partial class DObjectImportFromTPToPR : Calculation.Database.Service.Import.DObjectImportBase
    {
        /// <summary>
        /// row receives the values, obj is the imported source item, and parentRow supplies the
        /// parent id.
        /// </summary>
        public void SetIzdelieObject(Calculation.Database.Row parentRow, dynamic row, dynamic obj)
        {
            var o = obj;
            var isChild = false;
            // The check includes obj itself, so an item that carries PrSetAsParent counts as a
            // child just as one under such an ancestor does.
            while (!isChild && (o != null))
            {
                isChild |= o.GetValue("PrSetAsParent") != null;
                o = o.Parent;
            }
            // A null or whitespace-only Code falls back to Description; the result is the key used
            // for izdelia.
            string KempCode = obj.Code;
            if ((KempCode == null) || (KempCode.Trim() == string.Empty))
                KempCode = obj.Description;

            if (isChild)
            {
                // Under a "Zakaz" parent the parent row itself becomes the parent; otherwise its
                // own parent id is passed on.
                int pr = parentRow.ParentObjId;
                if (parentRow.ChapterElement.Type == "Zakaz")
                    pr = parentRow.Id;
                row.ParentObjId = pr;

                // A match exists only if an earlier non-child item with the same code was stored;
                // otherwise ParentIzdelie is left untouched.
                Row parI = izdelia.ContainsKey(KempCode) ? izdelia[KempCode] : null;
                if (parI != null)
                     row.ParentIzdelie = parI;
            }
            else
            {
                // A later non-child with the same code replaces the entry, so the last one
                // processed wins.
                izdelia[KempCode] = row;
            }

            string tpname = obj.TP;

            string NomerVersion = "";
            // NomerVersion stays empty when absent and is also copied onto a newly created
            // specification.
            if (obj.HasValue("NomerVersion")
            )
               NomerVersion = obj.GetValue("NomerVersion").ToString();

            row.NomerVersion = NomerVersion;
            dynamic rcheck = null;
            if (tpname != null)
            {
                string tpcode = obj.TPCode;

                // Processes are matched by Code, and a new one is created and linked only when
                // none matches.
                ObjectBaseList existing = row.OwnLinks.FindChapterLinks("TechProcess").ToObjectsList();
                rcheck = existing.Find(x => ((dynamic)x).Code == tpcode) as Row;

                if (rcheck == null)
                {
                    rcheck = Part.GetChapter("TechProcess").CreateObject() as Row;
                    rcheck.Name = tpname;
                    rcheck.Code = tpcode;
                    rcheck.BarCodeEx = obj.TPBarcode;
                    rcheck.ParentObject = row.ParentObject;
                    row.AddLink(rcheck);
                }

                // Each other linked process is marked not actual and saved at once, while the
                // chosen one is saved only at the end, after the blank fields are set.
                foreach (dynamic additional in existing)
                    if (additional != rcheck)
                    {
                        additional.Actual = false;
                        additional.Save(false);
                    }

                rcheck.Actual = true;
                // The tag makes the chosen process row reachable from obj.
                obj.SetTag("TechProcess", rcheck);

            }

            string specName = obj.SpecCode;
            
            if (specName != null)
            {
                        // Specifications are matched by Name rather than Code and, unlike the
                        // process row, are saved right here.
                        ObjectBaseList existing = row.OwnLinks.FindChapterLinks("Specification").ToObjectsList();
                dynamic rcheckS = existing.Find(x => ((dynamic)x).Name == specName) as Row;

                if (rcheckS == null)
                {
                    rcheckS = Part.GetChapter("Specification").CreateObject() as Row;
                    rcheckS.Name = specName;

                    rcheckS.NomerVersion = NomerVersion;

                    rcheckS.ParentObject = row.ParentObject;
                    row.AddLink(rcheckS);
                }

                foreach (dynamic additional in existing)
                    if (additional != rcheckS)
                    {
                        additional.Actual = false;
                        additional.Save(false);
                    }

                rcheckS.Actual = true;
                obj.SetTag("Specification", rcheckS);
                rcheckS.Save(false);
            }

            string sbuffer;
            sbuffer = obj.ZagotL;
            if (sbuffer != null)
            {
                // Only digits and punctuation survive, so "L=120.5 mm" becomes "120.5" because '='
                // is a symbol, not punctuation.
                sbuffer = new string(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(sbuffer.ToCharArray(), c => char.IsDigit(c) || char.IsPunctuation(c))));


                row.ZagotL = IxsafenDoubleConverter.Parse(sbuffer);
                if (rcheck != null) 
                    rcheck.ZagotL= IxsafenDoubleConverter.Parse(sbuffer);

            }

            sbuffer = obj.ZagotB; 
            if (sbuffer != null)
            {
                sbuffer = new string(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(sbuffer.ToCharArray(), c => char.IsDigit(c) || char.IsPunctuation(c))));


                row.ZagotB = IxsafenDoubleConverter.Parse(sbuffer);
                if (rcheck != null)
                    rcheck.ZagotB = IxsafenDoubleConverter.Parse(sbuffer);
            }

            sbuffer =  obj.ZagotA; 
            if (sbuffer != null)
            {
                sbuffer = new string(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(sbuffer.ToCharArray(), c => char.IsDigit(c) || char.IsPunctuation(c))));


                row.ZagotA = IxsafenDoubleConverter.Parse(sbuffer);
                if (rcheck != null)
                    rcheck.ZagotA = IxsafenDoubleConverter.Parse(sbuffer);
            }
            sbuffer = obj.ZagotD; 
            if (sbuffer != null)
            {
                sbuffer = new string(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(sbuffer.ToCharArray(), c => char.IsDigit(c) || char.IsPunctuation(c))));


                row.ZagotD = IxsafenDoubleConverter.Parse(sbuffer);
                if (rcheck != null)
                    rcheck.ZagotD = IxsafenDoubleConverter.Parse(sbuffer);
            }
            
                 sbuffer = obj.ZagotKolvo; 
                 if (sbuffer != null)
                 {
                     sbuffer = new string(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(sbuffer.ToCharArray(), c => char.IsDigit(c) || char.IsPunctuation(c))));


                     row.ZagotKolvo = IxsafenDoubleConverter.Parse(sbuffer);

                     if (rcheck != null)
                         rcheck.ZagotKolvo = IxsafenDoubleConverter.Parse(sbuffer);
                 }
                 sbuffer = obj.ZagotSize;
                 if (sbuffer != null)
                 {
                     // Size is kept as trimmed text without filtering.
                     row.ZagotSize = sbuffer.Trim();

                     if (rcheck != null)
                         rcheck.ZagotSize = sbuffer.Trim();
                 }
               
                    // These four values go only to the process row and are copied as they are,
                    // including null.
                    if (rcheck != null)
                        rcheck.ZagotOwner = obj.ZagotOwner;
                


                if (rcheck != null)
                    rcheck.ZagotMarshrut = obj.ZagotMarshrut;
                

                if (rcheck != null)
                    rcheck.Pripusk = obj.Pripusk;
                
                if (rcheck != null)
                    rcheck.KolvoDopZagot = obj.KolvoDopZagot;
                


            // This one save stores the process row's new values whether it was found or created.
            if (rcheck != null) rcheck.Save(false);
        }

    }
}
