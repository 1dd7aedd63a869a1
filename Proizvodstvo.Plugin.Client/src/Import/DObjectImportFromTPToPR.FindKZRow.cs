/*
 * Turns an imported object into a saved Doc_KZ_Row row that links the old and new materials and
 * their quantities, looking each code up first in AllPocup, then Izdelie.
 */
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Service;
using System;

namespace Proizvodstvo.Plugin.Client.Import
{
	public partial class DObjectImportFromTPToPR : DObjectImportBase
	{
		private Row FindKZRow(DObject obj, ObjectBase parentRow, LinkList parentLinks)
		{
			Row row = null;
			// Old, New, CountOld and CountNew are bound at run time, so a missing property throws.
			dynamic source = obj;
			row = (Part.GetChapter("Doc_KZ_Row") as ChapterElement).CreateObject() as Row;
			row.ParentObject = base.GetImportedObject(obj.Parent);
			Row row2 = (Part.GetChapter("AllPocup") as ChapterElement).GetBaseRow("Code", Convert.ToString(source.Old));
			// If neither chapter has the code, MatFrom is set to null.
			if (row2 == null)
			{
				row2 = (Part.GetChapter("Izdelie") as ChapterElement).GetBaseRow("Code", Convert.ToString(source.Old));
			}
			Row row3 = (Part.GetChapter("AllPocup") as ChapterElement).GetBaseRow("Code", Convert.ToString(source.New));
			if (row3 == null)
			{
				row3 = (Part.GetChapter("Izdelie") as ChapterElement).GetBaseRow("Code", Convert.ToString(source.New));
			}
			dynamic target = row;
			target.MatFrom = row2;
			target.MatTo = row3;
			target.KolvoFrom = source.CountOld;
			target.KolvoTo = source.CountNew;
			// Saved only after links and quantities are set.
			row.Create(true);
			return row;
		}
	}
}
