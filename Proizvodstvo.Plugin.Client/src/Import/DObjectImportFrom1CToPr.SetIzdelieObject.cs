/*
 * Imports one product record from a 1C source object into a production row. It decides the row's
 * parent, records the row in the shared izdelia dictionary keyed by product code, and finds or
 * creates the linked technological process and specification. The found or created process and
 * specification become actual, and every other linked one is marked not actual. Blank measurements
 * are then copied onto both the row and the process row, and the process row is saved last.
 * Because izdelia is shared across calls, a row that needs swapping finds its parent product only
 * if that product was imported earlier.
 */
using System;
using System.Linq;
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Database.Service;
using Calculation.Service;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {
        /// <summary>
        /// Fills row from obj; parentRow supplies the parent id when obj or one of its ancestors
        /// carries a PrSetAsParent value.
        /// </summary>
        public void SetIzdelieObject(Row parentRow, dynamic row, dynamic obj)
        {
            // Walks obj and then its Parent chain, stopping at the first object whose
            // PrSetAsParent value is not null.
            var loop = obj;
            bool needSwap = false;
            while (!needSwap && loop != null)
            {
                needSwap |= loop.GetValue("PrSetAsParent") != null;
                loop = loop.Parent;
            }

            string izdNumb = obj.Code;
            // A null or whitespace-only Code falls back to Description, so products without a code
            // are keyed by their description.
            if (izdNumb == null || izdNumb.Trim() == string.Empty)
            {
                izdNumb = obj.Description;
            }

            if (needSwap)
            {
                var oid = parentRow.ParentObjId;
                // Under a Zakaz row the order itself becomes the parent; otherwise the row takes
                // parentRow's own parent.
                if (parentRow.ChapterElement.Type == "Zakaz")
                    oid = parentRow.Id;
                row.ParentObjId = oid;

                // A code not yet in izdelia leaves ParentIzdelie untouched rather than failing.
                Row izd = izdelia.ContainsKey(izdNumb) ? izdelia[izdNumb] : null;
                if (izd != null)
                {
                    row.ParentIzdelie = izd;
                }
            }
            else
            {
                // A duplicate code overwrites the earlier entry, so later swapped rows attach to
                // the last product registered under it.
                izdelia[izdNumb] = row;
            }
            string tpCode = obj.TP, version = "";

            // Without NomerVersion the version stays an empty string; the same value is given to a
            // newly created specification.
            if (obj.HasValue("NomerVersion")) version = obj.GetValue("NomerVersion").ToString();
            row.NomerVersion = version;

            dynamic tpRow = null;

            if (tpCode != null)
            {
                string tpCodeValue = obj.TPCode;
                // Existing process links are matched on TPCode, while TP only names a newly
                // created process.
                ObjectBaseList tps = row.OwnLinks.FindChapterLinks("TechProcess").ToObjectsList();

                tpRow = tps.Find(x => ((dynamic)x).Code == tpCodeValue) as Row;
                if (tpRow == null)
                {
                    tpRow = CreateObject(Part.GetChapter("TechProcess"));
                    tpRow.Name = tpCode;
                    tpRow.Code = tpCodeValue;
                    tpRow.BarCodeEx = obj.TPBarcode;

                    tpRow.ParentObject = row.ParentObject;

                    AddLink(row, tpRow);
                }

                // tps was read before AddLink, so a newly created process is not in it; each other
                // linked process is saved as not actual.
                foreach (dynamic p in tps)
                {
                    if (p != tpRow)
                    {
                        p.Actual = false;
                        p.Save(false);
                    }
                }
                tpRow.Actual = true;
                obj.SetTag("TechProcess", tpRow);
            }

            string specCode = obj.SpecCode;

            if (specCode != null)
            {
                ObjectBaseList specs = row.OwnLinks.FindChapterLinks("Specification").ToObjectsList();
                // Specifications are matched on Name, not Code, against SpecCode.
                dynamic specRow = specs.Find(x => ((dynamic)x).Name == specCode) as Row;
                if (specRow == null)
                {
                    specRow = CreateObject(Part.GetChapter("Specification"));
                    specRow.Name = specCode;
                    specRow.NomerVersion = version;
                    specRow.ParentObject = row.ParentObject;

                    AddLink(row, specRow);
                }

                foreach (dynamic spec in specs)
                {
                    if (spec != specRow)
                    {
                        spec.Actual = false;
                        spec.Save(false);
                    }
                }
                specRow.Actual = true;
                obj.SetTag("Specification", specRow);

                // The specification is saved and checked in here, while the process row is saved
                // only at the end, after the measurements are set on it.
                specRow.Save(false);
                if (specRow.CanCheckIn())
                    specRow.CheckIn(false);
            }

            string rashod = obj.ZagotL;
            if (rashod != null)
            {
                // Keeps only digits and punctuation before parsing, so "12,5 mm" becomes "12,5";
                // letters, spaces and unit symbols are dropped. The same filter is repeated for
                // each measurement below.
                rashod = new string(rashod.ToCharArray().Where(c => char.IsDigit(c) || char.IsPunctuation(c)).ToArray());
                row.ZagotL = IxsafenDoubleConverter.Parse(rashod);
                if (tpRow != null)
                {
                    tpRow.ZagotL = IxsafenDoubleConverter.Parse(rashod);
                }                
            }

            rashod = obj.ZagotB;
            if (rashod != null)
            {
                rashod = new string(rashod.ToCharArray().Where(c => char.IsDigit(c) || char.IsPunctuation(c)).ToArray());
                row.ZagotB = IxsafenDoubleConverter.Parse(rashod);
                if (tpRow != null)
                {
                    tpRow.ZagotB = IxsafenDoubleConverter.Parse(rashod);
                }
            }

            rashod = obj.ZagotA;
            if (rashod != null)
            {
                rashod = new string(rashod.ToCharArray().Where(c => char.IsDigit(c) || char.IsPunctuation(c)).ToArray());
                row.ZagotA = IxsafenDoubleConverter.Parse(rashod);
                if (tpRow != null)
                {
                    tpRow.ZagotA = IxsafenDoubleConverter.Parse(rashod);
                }                
            }

            rashod = obj.ZagotD;
            if (rashod != null)
            {
                rashod = new string(rashod.ToCharArray().Where(c => char.IsDigit(c) || char.IsPunctuation(c)).ToArray());
                row.ZagotD = IxsafenDoubleConverter.Parse(rashod);
                if (tpRow != null)
                {
                    tpRow.ZagotD = IxsafenDoubleConverter.Parse(rashod);
                }
            }

            rashod = obj.ZagotKolvo;
            if (rashod != null)
            {
                rashod = new string(rashod.ToCharArray().Where(c => char.IsDigit(c) || char.IsPunctuation(c)).ToArray());
                row.ZagotKolvo = IxsafenDoubleConverter.Parse(rashod);
                if (tpRow != null)
                {
                    tpRow.ZagotKolvo = IxsafenDoubleConverter.Parse(rashod);
                }
            }

            rashod = obj.ZagotSize;
            if (rashod != null)
            {
                // The size is only trimmed, not filtered, because it is stored as text.
                row.ZagotSize = rashod.Trim();
                if (tpRow != null)
                {
                    tpRow.ZagotSize = rashod.Trim();
                }
            }

            // These fields are copied only when a process row exists, and are copied even when obj
            // holds null for them.
            if (tpRow != null)
            {
                tpRow.ZagotOwner = obj.ZagotOwner;
            }

            if (tpRow != null)
            {
                tpRow.ZagotMarshrut = obj.ZagotMarshrut;
            }

            if (tpRow != null)
            {
                tpRow.Pripusk = obj.Pripusk;
            }

            if (tpRow != null)
            {
                tpRow.KolvoDopZagot = obj.KolvoDopZagot;
            }

            // The process row is saved without check-in, unlike the specification.
            if (tpRow != null)
                tpRow.Save(false);
        }
    }
}
