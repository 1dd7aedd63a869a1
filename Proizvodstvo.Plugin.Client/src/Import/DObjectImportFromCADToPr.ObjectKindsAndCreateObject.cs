/*
 * Builds database rows from imported CAD objects. CreateObject reads ObjectType from a DObject and
 * picks a chapter for it. It then lets the BeforeCreateObject script hook supply a row, or else
 * hands off to the Set method for that kind. After that it applies CreationTime and passes the row
 * through the AfterCreateObject hook. The Is methods sort links by the type of their child
 * chapter, and UpdateChilds reads CanUpdate flags to decide whether a child row may be updated.
 */
#define NODEBUG

using System;
using System.Collections.Generic;



using Calculation.Service;
using Calculation.Database.Service.Import;

using Calculation.Database;

using DevExpress.XtraEditors;
using Calculation.Database.Service;


namespace Proizvodstvo.Plugin.Client.Import
{
	public partial class DObjectImportFromCADToPr : DObjectImportBase
	{
		/// <summary>
		/// Returns true only for the AllPocup, Izdelie and Waste child chapters; obj and row are
		/// not read.
		/// </summary>
		public bool IsConstr(DObject obj, Row row, Link lnk)
		{
			if (lnk.ChildChapter.Type == "AllPocup" || lnk.ChildChapter.Type == "Izdelie" || lnk.ChildChapter.Type == "Waste")
				return true;
			else
				return false;
		}

		/// <summary>
		/// Returns true only for the six technology child chapter types listed; obj and row are not
		/// read.
		/// </summary>
		public bool IsTech(DObject obj, Row row, Link lnk)
		{
			if (lnk.ChildChapter.Type == "TechMarshrut" || lnk.ChildChapter.Type == "TechProcess" || lnk.ChildChapter.Type == "Zagotovka" || lnk.ChildChapter.Type == "Oper" || lnk.ChildChapter.Type == "RabMestoNorma" || lnk.ChildChapter.Type == "Perehod")
				return true;
			else
				return false;
		}

		/// <summary>
		/// Returns true only for AllPocup, so every link it accepts is also accepted by IsConstr.
		/// </summary>
		public bool IsPocup(DObject obj, Row row, Link lnk)
		{
			if (lnk.ChildChapter.Type == "AllPocup")
				return true;
			else
				return false;
		}

		/// <summary>
		/// Checks run in order: a null child row gives false, then a CanUpdate cell reading "нет"
		/// or "false" in any case gives false. Next, a CanUpdate value on obj decides the result
		/// through Convert.ToBoolean. If none of these apply, the result is true.
		/// </summary>
		bool UpdateChilds(Row row, Row childRow, DObject obj)
		{
			if (childRow == null)
				return false;
			if (childRow != null && Convert.ToString(childRow["CanUpdate"]).ToLower() == "нет")
				return false;
			if (childRow != null && Convert.ToString(childRow["CanUpdate"]).ToLower() == "false")
				return false;
			if (obj.HasValue("CanUpdate"))
			{
				return Convert.ToBoolean(obj.GetValue("CanUpdate"));
			}
			return true;
		}

		/// <summary>
		/// The base class returns false; subclasses can override it.
		/// </summary>
		protected virtual bool FindOnlyByCode
		{
			get { return false; }
		}

		protected virtual Row CreateObject(Row parentRow, DObject obj)
		{
			Row row = null;
			var type = (string)obj.GetValue("Type");
			var obtype = (string)obj.GetValue("ObjectType");
			// Only when Type is empty does this map a Latin ObjectType code to a Cyrillic type
			// code, for example "Det" becomes "ДЕТ".
			if (string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(obtype))
			{
				switch (obtype)
				{
					case "Sb":
						type = "СБЕ";
						break;
					case "Det":
						type = "ДЕТ";
						break;
					case "StandartIzd":
						type = "КРП";
						break;
					case "Pocup":
						type = "ПОК";
						break;
					case "MaterOsn":
						type = "МАТ";
						break;
					case "MaterVs":
						type = "ВСМ";
						break;
					case "Waste":
						type = "ОТХ";
						break;
				}
			}
			BaseChapter ch = null;
			// Both Cyrillic and Latin codes map to the same chapter, and "RabMesto" maps to the
			// "RabMestoNorma" chapter. An ObjectType not listed here leaves ch null, so the method
			// returns null before any script hook runs.
			switch (obtype)
			{
				case "СБЕ":
				case "Sb":
					ch = Part.GetChapter("Sb");
					break;
				case "ДЕТ":
				case "ДЕТ2":
				case "Det":
					ch = Part.GetChapter("Det");
					break;
				case "ПРИОБ":
				case "ПРИОБР":
				case "AllPocup":
					ch = Part.GetChapter("AllPocup");
					break;
				case "ПОК":
				case "Pocup":
					ch = Part.GetChapter("Pocup");
					break;
				case "КРП":
				case "StandartIzd":
					ch = Part.GetChapter("StandartIzd");
					break;
				case "МАТ":
				case "MaterOsn":
					ch = Part.GetChapter("MaterOsn");
					break;
				case "ВСМ":
				case "MaterVs":
					ch = Part.GetChapter("MaterVs");
					break;
				case "СБЕ1":
					ch = Part.GetChapter("Sb");
					break;
				case "ДЕТ1":
					ch = Part.GetChapter("Det");
					break;
				case "КОМ":
				case "ИЗД":
				case "Izdelie":
					ch = Part.GetChapter("Izdelie");
					break;
				case "ОТХ":
				case "Waste":
					ch = Part.GetChapter("Waste");
					break;
				case "TechMarshrut":
					ch = Part.GetChapter("TechMarshrut");
					break;
				case "TechProcess":
					ch = Part.GetChapter("TechProcess");
					break;
				case "Zagotovka":
					ch = Part.GetChapter("Zagotovka");
					break;
				case "Oper":
					ch = Part.GetChapter("Oper");
					break;
				case "RabMesto":
					ch = Part.GetChapter("RabMestoNorma");
					break;
				case "Perehod":
					ch = Part.GetChapter("Perehod");
					break;
				case "Podrazd":
					ch = Part.GetChapter("Podrazd");
					break;
			}
			if (ch == null)
				return null;
			// If the hook returns null or something that is not a Row, the built-in creation below
			// runs instead.
			row = CADScript.ExecuteMethod("BeforeCreateObject", new object[] { GetFileType(obj), obj }) as Row;
			if (row == null)
			{
				// Kinds that have a chapter but no case here, such as AllPocup or ПРИОБ, leave row
				// null, so only the AfterCreateObject hook can supply a row for them.
				switch (obtype)
				{
					case "СБЕ":
					case "ДЕТ":
					case "СБЕ1":
					case "ДЕТ1":
					case "ДЕТ2":
					case "КОМ":
					case "Sb":
					case "Det":
					case "Izdelie":
						row = SetIzdelie(parentRow, obj, ch, obtype);
						break;
					case "ПОК":
					case "КРП":
					case "МАТ":
					case "ВСМ":
					case "Pocup":
					case "StandartIzd":
					case "MaterOsn":
					case "MaterVs":
						row = SetPocup(parentRow, obj, ch, obtype);
						break;
					case "ОТХ":
					case "Waste":
						row = SetWaste(parentRow, obj, ch, obtype);
						break;
					case "TechMarshrut":
						row = SetTechMarshrut(parentRow, obj, ch, obtype);
						break;
					case "TechProcess":
						row = SetTechProcess(parentRow, obj, ch, obtype);
						break;
					case "Zagotovka":
						row = SetZagotovka(parentRow, obj, ch, obtype);
						break;
					case "Oper":
						row = SetOper(parentRow, obj, ch, obtype);
						break;
					case "RabMesto":
						row = SetRabMesto(parentRow, obj, ch, obtype);
						break;
					case "Perehod":
						row = SetPerehod(parentRow, obj, ch, obtype);
						break;
					case "Podrazd":
						row = SetPodrazd(parentRow, obj, ch, obtype);
						break;
				}
			}
			// CreationTime is cast straight to DateTime, so a value of any other type throws here.
			if (row != null && obj.HasValue("CreationTime"))
			{
				row.CreationTime = (DateTime)obj.GetValue("CreationTime");
				row.Save(false);
			}
			// The hook's result replaces row, so a hook that returns null or a non-Row discards
			// the created row.
			row = CADScript.ExecuteMethod("AfterCreateObject", new object[] { GetFileType(obj), obj, row }) as Row;
			return row;
		}

		/// <summary>
		/// Finds a subdivision by code, or creates one, and marks it Exist. The code falls back to
		/// the name when it is empty. An existing row is moved into ch; a new row gets Code and
		/// Name and is stored in podrazds under that code.
		/// </summary>
		public Row SetPodrazd(Row parentRow, DObject obj, BaseChapter ch, string objtype)
		{
			Row row = null;
			string name = Convert.ToString(obj.GetValue("Name"));
			string code = Convert.ToString(obj.GetValue("Code"));
			if (string.IsNullOrEmpty(code))
				code = name;
			Row nrow = null;
			if (code != null)
			{
				nrow = GetPodrazd(code);
			}
			if (nrow != null)
			{
				nrow.SetFlag(ObjectFlags.Exist);
				nrow.Chapter = ch;
			}
			else
			{
				nrow = ch.CreateObject() as Row;
				nrow.SetFlag(ObjectFlags.Exist);
				SetValue(nrow, "Code", code);
				SetValue(nrow, "Name", name);
				podrazds[code] = nrow;
			}
			nrow.Save(false);
			row = nrow;
			return row;
		}

		/// <summary>
		/// Looks through the Perehod links of a clone of parentRow for a row whose Caption equals
		/// the name. It reuses that row, or creates a new one with that Caption. Text is always
		/// overwritten with the name, and ItemIndex is copied only when obj has one.
		/// </summary>
		public Row SetPerehod(Row parentRow, DObject obj, BaseChapter ch, string objtype)
		{
			Row row = null;
			string name = Convert.ToString(obj.GetValue("Name"));
			Row nrow = parentRow.Clone(false, false) as Row;
			List<DBObject> perehods = nrow.OwnLinks.FindChapterLinks("Perehod").ToObjectsList();
			// Caption is read through dynamic, and Find returns the first match, so later
			// duplicates are ignored.
			Row perehod = perehods.Find(x => ((dynamic)x).Caption == name) as Row;
			if (perehod != null)
			{
				perehod.SetFlag(ObjectFlags.Exist);
				perehod.Chapter = ch;
			}
			else
			{
				perehod = ch.CreateObject() as Row;
				perehod.SetFlag(ObjectFlags.Exist);
				SetValue(perehod, "Caption", name);
			}
			SetValue(perehod, "Text", name);
			if (obj.HasValue("ItemIndex"))
			{
				int itemindex = Convert.ToInt32(obj.GetValue("ItemIndex"));
				SetValue(perehod, "ItemIndex", itemindex);
			}
			perehod.Save(false);

			row = perehod;
			return row;
		}
	}
}
