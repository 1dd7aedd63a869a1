/*
 * Provides row-level import hooks: attaching a sub-order row to its parent, answering the
 * item-version hook, clearing cached lookup collections, and storing a material unit conversion
 * when the source carries a coefficient other than one.
 */
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Service;
using System;
using System.Collections.Generic;


namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {

        public void SetSubZakazObject(Row parentRow, Row row, DObject obj)
        {
            row.ParentObject = parentRow;
        }

        public bool SetIzdelieVersion(Row parentRow, Row row, DObject obj)
        {
            // Returns false for every input without reading its arguments.
            return false;
        }


        private void Reset()
        {
            materialGroupDict.Clear();
            // This field is set to null rather than cleared, unlike the other collections.
            izdDescriptions = null;
            izdelia.Clear();
            operTypesDict.Clear();
            rabMestoDict.Clear();
            zakazs.Clear();
        }

        public void SetPocupObject1(Row parentRow, Row row, DObject obj)
        {
            if (obj.HasValue("KoefMaterial"))
            {
                dynamic source = obj;
                double koef = Convert.ToDouble(source.KoefMaterial);
                // A coefficient of exactly 1 writes nothing.
                if (koef != 1)
                {
                    ObjectBaseList edIzms = ((dynamic)Part.ActivePart.FindChapter("EdIzm")).GetMaterialEdIzms(row);
                    // Reuses an existing conversion whose two units both match the source;
                    // otherwise a new one is created and tied to this row.
                    dynamic mat = edIzms.Find(x => ((dynamic)x).Ed_Izm1 == source.EdIzm && ((dynamic)x).Ed_Izm2 == source.KolvoEdIzm);
                    if (mat == null)
                    {
                        mat = Part.ActivePart.FindChapter("MaterialsEdIzm").CreateObject();
                        mat.Material = row;
                    }
                    // Fields are rewritten even on a reused entry; for example, koef 12 stores
                    // Kolvo1 as 1 and Kolvo2 as 12.
                    mat.Ed_Izm1 = source.EdIzm;
                    mat.Kolvo1 = 1;
                    mat.Ed_Izm2 = source.KolvoEdIzm;
                    mat.Kolvo2 = koef;
                    mat.Save();
                }
            }
        }
    }
}
