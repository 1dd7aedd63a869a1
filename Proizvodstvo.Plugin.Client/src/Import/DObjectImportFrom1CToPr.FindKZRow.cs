/*
 * Builds and creates a "Doc_KZ_Row" row for an imported object, attaching it to the parent's
 * imported counterpart and copying its old and new materials and counts.
 */
using System;
using Calculation.Database;
using System.Windows.Forms;
using Calculation.Service;
using Calculation.Database.Service.Import;

namespace Proizvodstvo.Plugin.Client.Import
{
	public partial class DObjectImportFrom1CToPr : DObjectImportBase
	{
		private Row FindKZRow(DObject obj, ObjectBase parentRow, LinkList parentLinks)
		{
			Row newElement = null;

			var chap = Part.GetChapter("Doc_KZ_Row") as ChapterElement;
			
			dynamic sourceObj = obj;
			newElement = CreateObject(chap);
			newElement.ParentObject = GetImportedObject(obj.Parent);
			// Each code is looked up in "AllPocup" first, then in "Izdelie"; if neither matches,
			// the material stays null.
			Row matFrom = (Part.GetChapter("AllPocup") as ChapterElement).GetBaseRow("Code", Convert.ToString(sourceObj.Old));
			if (matFrom == null) matFrom = (Part.GetChapter("Izdelie") as ChapterElement).GetBaseRow("Code", Convert.ToString(sourceObj.Old));

			Row matTo = (Part.GetChapter("AllPocup") as ChapterElement).GetBaseRow("Code", Convert.ToString(sourceObj.New));
			if (matTo == null) matTo = (Part.GetChapter("Izdelie") as ChapterElement).GetBaseRow("Code", Convert.ToString(sourceObj.New));
			
			// These properties are bound at run time, so a missing member throws only when it is
			// assigned.
			dynamic element = newElement;
			element.MatFrom = matFrom;
			element.MatTo = matTo;

			element.KolvoFrom = sourceObj.CountOld;
			element.KolvoTo = sourceObj.CountNew;
			newElement.Create(true);
			return newElement;
		}
	}
}
