/*
 * Turns imported source objects (DObject) into database rows for blanks, technological processes,
 * routes, waste and purchased items. Each Set method reads Name and Code from the source, queries
 * for an existing row by Code with ParentObjId 0, and either reuses the first hit (flagging it
 * modified and moving it into the target chapter ch) or creates a new row in ch, then copies
 * fields with SetValue and saves it. The parentRow argument links results into a chain: a route
 * points to its Izdelie row, a process to its route, and a blank is only produced under a route.
 * FindOnlyByCode limits the fallback lookups in SetWaste and SetPocup.
 */
namespace Proizvodstvo.Plugin.Client.Import
{
	using System;
	using Calculation.Database;
	using Calculation.Service;
	using Calculation.Interfaces;
	using Calculation.Database.Service.Import;
	using System.Data;

	public partial class DObjectImportFromCADToPr : DObjectImportBase
	{


		/// <summary>
		/// Returns null and touches nothing unless parentRow lies in the route chapter; otherwise
		/// it returns the saved blank row, found by Code or newly created in ch.
		/// </summary>
		public Row SetZagotovka(Row parentRow, DObject obj, BaseChapter ch, string objtype)
		{
			if (parentRow.ChapterElement.Type != "TechMarshrut") //Раздел "Маршрут технологический (ТМ)"
				return null;

			Row row = null;
			string name = Convert.ToString(obj.GetValue("Name"));
			string code = Convert.ToString(obj.GetValue("Code"));
			if (string.IsNullOrEmpty(code)) code = name; //если он нулл то присвоим ему наименование детали

			Row baseRow = null;
			if (code != null)
			{
				// The query takes the first loaded row only, so several blanks sharing one Code
				// resolve to whichever comes first.
				baseRow = (Query.Create("SELECT * FROM Zagotovka WHERE ParentObjId = ? AND Code = ?", ObjectType.Version, 0, code).LoadRows().First as Row);				
			}
			if (baseRow != null)
			{
				baseRow.SetFlag(ObjectFlags.DocumentModified);
				// Assigning the chapter moves a blank found elsewhere into the chapter being
				// imported into.
				baseRow.Chapter = ch;
			}
			else
			{
				baseRow = ch.CreateObject() as Row;
				baseRow.SetFlag(ObjectFlags.DocumentModified);
			}

			Row material = null;
			if (obj.HasValue("MaterialCode"))
			{
				// Material is looked up in AllPocup by Code, then Article, Code1 and NamePDM, each
				// step only while nothing has matched; for example, an unmatched MaterialCode with
				// a matching MaterialArticle stops at Article.
				material = ((Part.ActivePart.FindChapter("AllPocup") as ChapterElement).GetBaseRow("Code", obj.GetValue("MaterialCode")) as Row);
			}
			if (material == null && obj.HasValue("MaterialArticle"))
			{
				material = ((Part.ActivePart.FindChapter("AllPocup") as ChapterElement).GetBaseRow("Article", obj.GetValue("MaterialArticle")) as Row);
			}
			if (material == null && obj.HasValue("MaterialCode1"))
			{
				material = ((Part.ActivePart.FindChapter("AllPocup") as ChapterElement).GetBaseRow("Code1", obj.GetValue("MaterialCode1")) as Row);
			}
			if (material == null && obj.HasValue("MaterialNamePDM"))
			{
				material = ((Part.ActivePart.FindChapter("AllPocup") as ChapterElement).GetBaseRow("NamePDM", obj.GetValue("MaterialNamePDM")) as Row);
				if (material == null)
				{
					// A new material is created in MaterOsn only when NamePDM is supplied and
					// every earlier key failed; without NamePDM an unmatched material stays null
					// and the blank's Material is set to null.
					material = Part.ActivePart.FindChapter("MaterOsn").CreateObject() as Row;
				}

			}


			if (material != null)
			{
				if (obj.HasValue("MaterialObjectType"))
				{
					// MaterialObjectType names the chapter the material is moved to, whether it
					// was found or just created.
					material.Chapter = Part.ActivePart.FindChapter((string)obj.GetValue("MaterialObjectType"));
				}
				if (obj.HasValue("MaterialNamePDM")) SetValue(material, "NamePDM", obj.GetValue("MaterialNamePDM"));
				if (obj.HasValue("MaterialCode")) SetValue(material, "Code", obj.GetValue("MaterialCode"));
				if (obj.HasValue("MaterialCode1")) SetValue(material, "Code1", obj.GetValue("MaterialCode1"));

				// The material is saved before the blank's Material field is pointed at it.
				material.Save(false);
			}
			SetValue(baseRow, "Material", material);


			// These fields are written on reused blanks too, so a repeated import overwrites the
			// stored values, including with nulls where the source has none.
			SetValue(baseRow, "Code", code);
			SetValue(baseRow, "Name", name);
			SetValue(baseRow, "Norma", obj.GetValue("Norma"));
			SetValue(baseRow, "NormaEd_Izm", obj.GetValue("NormaEd_Izm"));
			SetValue(baseRow, "ZagotL", obj.GetValue("ZagotL"));  //длина
			SetValue(baseRow, "ZagotB", obj.GetValue("ZagotB"));	//ширина
			SetValue(baseRow, "ZagotA", obj.GetValue("ZagotA"));	//толщина
			SetValue(baseRow, "ZagotKolvo", obj.GetValue("ZagotKolvo"));
			SetValue(baseRow, "MassaZagot", obj.GetValue("MassaZagot"));
			SetValue(baseRow, "ZagotSize", obj.GetValue("ZagotSize"));
			

			baseRow.Save(false);
			row = baseRow;

			return row;
		}


		/// <summary>
		/// Unlike SetZagotovka, no check is made on the parent's chapter, and the process is saved
		/// and returned in every case.
		/// </summary>
		public Row SetTechProcess(Row parentRow, DObject obj, BaseChapter ch, string objtype)
		{
			Row row = null;
			string name = Convert.ToString(obj.GetValue("Name"));
			string code = Convert.ToString(obj.GetValue("Code"));
			if (string.IsNullOrEmpty(code)) code = name; //если он нулл то присвоим ему наименование детали
			
			string version = Convert.ToString(obj.GetValue("NomerVersion")); //версия "А" или "-"

			Row baseRow = null;
			if (code != null)
			{
				baseRow = (Query.Create("SELECT * FROM TechProcess WHERE ParentObjId = ? AND Code = ?", ObjectType.Version, 0, code).LoadRows().First as Row);
			}
			if (baseRow != null)
			{
				baseRow.SetFlag(ObjectFlags.DocumentModified);
				baseRow.Chapter = ch;
			}
			else
			{
				baseRow = ch.CreateObject() as Row;
				baseRow.SetFlag(ObjectFlags.DocumentModified);

				// Code, Name and NomerVersion are set only on a newly created process; a reused
				// one keeps its own values and only gets its TechMarshrut link refreshed.
				SetValue(baseRow, "Code", code);
				SetValue(baseRow, "Name", name);
				SetValue(baseRow, "NomerVersion", version);

			}

			SetValue(baseRow, "TechMarshrut", parentRow);

			baseRow.Save(false);
			row = baseRow;

			return row;

		}

		/// <summary>
		/// Finds the route by Code or creates it in ch, fills author, dates and links, and returns
		/// it saved; a found route is checked out first.
		/// </summary>
		public Row SetTechMarshrut(Row parentRow, DObject obj, BaseChapter ch, string objtype)
		{
			Row row = null;
			string name = Convert.ToString(obj.GetValue("Name"));
			string code = Convert.ToString(obj.GetValue("Code"));
			if (string.IsNullOrEmpty(code)) code = name; //если он нулл то присвоим ему наименование детали
																			
			string version = Convert.ToString(obj.GetValue("NomerVersion")); //версия "А" или "-"

			Row baseRow = null;
			if (code != null)
			{
				baseRow = (Query.Create("SELECT * FROM TechMarshrut WHERE ParentObjId = ? AND Code = ?", ObjectType.Version, 0, code).LoadRows().First as Row);
			}
			if (baseRow != null)
			{
				// A route held by another user (nonzero UserId other than the current user's)
				// aborts the whole call with NotifyException before any field changes.
				if (baseRow.UserId != 0 && baseRow.UserId != User.CurrentUser.Id)
					throw new NotifyException("Маршрут обработки " + name + " взят на изменение другим пользователем");
				baseRow.CheckOut();
				baseRow.SetFlag(ObjectFlags.DocumentModified);
				baseRow.Chapter = ch;
			}
			else
			{
				baseRow = ch.CreateObject() as Row;
				baseRow.SetFlag(ObjectFlags.DocumentModified);
			}

			if (obj.HasValue("Razrab"))
			{				
				// The developer is resolved in Sotrudnik by Code, then Code1, then CodePDM; if all
				// three fail, null is written and the field is cleared.
				ObjectBase obase = (Part.ActivePart.FindChapter("Sotrudnik") as ChapterElement).GetRow("Code", obj.GetValue("Razrab"));
				if (obase == null)
				{
					obase = (Part.ActivePart.FindChapter("Sotrudnik") as ChapterElement).GetRow("Code1", obj.GetValue("Razrab"));
				}
				if (obase == null)
				{
					obase = (Part.ActivePart.FindChapter("Sotrudnik") as ChapterElement).GetRow("CodePDM", obj.GetValue("Razrab"));
				}
				SetValue(baseRow, "Razrab", obase);
			}
			if (obj.HasValue("LastCorrector"))
			{
				// An empty LastCorrector leaves the stored value untouched, whereas an empty
				// Razrab still runs the lookup and may write null.
				if (!string.IsNullOrEmpty(Convert.ToString(obj.GetValue("LastCorrector"))))
				{
					ObjectBase obase = (Part.ActivePart.FindChapter("Sotrudnik") as ChapterElement).GetRow("Code", obj.GetValue("LastCorrector"));
					if (obase == null)
					{
						obase = (Part.ActivePart.FindChapter("Sotrudnik") as ChapterElement).GetRow("Code1", obj.GetValue("LastCorrector"));
					}
					if (obase == null)
					{
						obase = (Part.ActivePart.FindChapter("Sotrudnik") as ChapterElement).GetRow("CodePDM", obj.GetValue("LastCorrector"));
					}
					SetValue(baseRow, "LastCorrector", obase);
				}
			}
			if (obj.HasValue("RazrabDate"))
			{
				SetValue(baseRow, "RazrabDate", obj.GetValue("RazrabDate"));
			}

			if (obj.HasValue("LastCorrectDate"))
			{
				SetValue(baseRow, "LastCorrectDate", obj.GetValue("LastCorrectDate"));
			}
			if (obj.HasValue("Actual"))
			{
				SetValue(baseRow, "Actual", obj.GetValue("Actual"));
			}
				
			// These four fields are written on new and reused routes alike; Izdelie ties the route
			// to parentRow.
			SetValue(baseRow, "Izdelie", parentRow);
			SetValue(baseRow, "Code", code);
			SetValue(baseRow, "Name", name);
			SetValue(baseRow, "NomerVersion", version);

			// A new route is created taken for change, as a found one is checked out above: the import checks it in.
			if (baseRow.IsNew)
				baseRow.Create(true);
			else
				baseRow.Save(false);
			row = baseRow;

			return row;

		}

		/// <summary>
		/// Looks up waste by Code, then, unless FindOnlyByCode is set, by Article and then Name,
		/// using only nonempty keys; an unmatched item is created in ch and reported.
		/// </summary>
		public Row SetWaste(Row parentRow, DObject obj, BaseChapter ch, string objtype)
		{
			Row row = null;
			string name = Convert.ToString(obj.GetValue("Name"));
			string code = Convert.ToString(obj.GetValue("Code"));
			string article = Convert.ToString(obj.GetValue("Article"));

			Row baseRow = null;
			if (baseRow == null && !string.IsNullOrEmpty(code))
				baseRow = (Query.Create("SELECT * FROM Waste WHERE ParentObjId = ? AND Code = ?", ObjectType.Version, 0, code).LoadRows().First as Row);
			if (baseRow == null && !FindOnlyByCode)
			{	
				if (baseRow == null && !string.IsNullOrEmpty(article))
					baseRow = (Query.Create("SELECT * FROM Waste WHERE ParentObjId = ? AND Article = ?", ObjectType.Version, 0, article).LoadRows().First as Row);
				if (baseRow == null && !string.IsNullOrEmpty(name))
					baseRow = (Query.Create("SELECT * FROM Waste WHERE ParentObjId = ? AND Name = ?", ObjectType.Version, 0, name).LoadRows().First as Row);
			}

			if (baseRow != null)
			{
				baseRow.SetFlag(ObjectFlags.DocumentModified);
				baseRow.Chapter = ch;
			}
			else
			{
				baseRow = ch.CreateObject() as Row;
				baseRow.SetFlag(ObjectFlags.DocumentModified);
				// The output entry carries the new row so the created waste can be reached from
				// the message.
				API.PrintOutput($"Создан отход {obj.GetValue("Name")}", EventResult.Finish, "Новый отход", baseRow);
			}

			if (baseRow != null)
			{
				if (baseRow.FlagExist(ObjectFlags.DocumentModified))
				{
					
					if (obj.HasValue("Article")) SetValue(baseRow, "Article", obj.GetValue("Article"));						
					if (obj.HasValue("Ed_Izm")) SetValue(baseRow, "Ed_Izm", obj.GetValue("Ed_Izm"));
					// EdIzm is applied after Ed_Izm, so when the source has both, EdIzm ends up in
					// the field.
					if (obj.HasValue("EdIzm")) SetValue(baseRow, "Ed_Izm", obj.GetValue("EdIzm"));
					
					// Name is written without a HasValue check, so a missing source name
					// overwrites the stored one.
					SetValue(baseRow, "Name", obj.GetValue("Name"));
					if (obj.HasValue("Code")) SetValue(baseRow, "Code", obj.GetValue("Code"));
				}
				baseRow.Save(false);
			}
			row = baseRow;

			return row;

		}
		//Расчетная модель Приобретаемое изделие(пи)
		public Row SetPocup(Row parentRow, DObject obj, BaseChapter ch, string objtype)
		{
			// Resolves a purchased item by a chain of keys, optionally picks or creates a specific
			// version, fills its fields and returns it saved; returns null when nothing matches
			// and ch is AllPocup itself.
			Row row = null;
			string code = Convert.ToString(obj.GetValue("Code"));
			string name = Convert.ToString(obj.GetValue("Name"));
			string namepdmObj = Convert.ToString(obj.GetValue("NamePDM"));  //обозначение (для PDM)
			string description = Convert.ToString(obj.GetValue("Description"));
			string codePDM = Convert.ToString(obj.GetValue("CodePDM"));
			// CodeGARVAREN takes precedence over CodePDM when both are present. The value is matched
			// against the CodeGARVAREN column.
			if (obj.HasValue("CodeGARVAREN")) codePDM = Convert.ToString(obj.GetValue("CodeGARVAREN"));

			string article = Convert.ToString(obj.GetValue("Article"));
			string nomerVersion = null;
			// nomerVersion stays null unless the source has a value; a non-null value both widens
			// the lookup and triggers version selection below.
			if (obj.GetValue("NomerVersion") != null)
				nomerVersion = Convert.ToString(obj.GetValue("NomerVersion"));
			Row kl = null;

			Row baseRow = null;
			if (baseRow == null && !string.IsNullOrEmpty(code))
				baseRow = (Query.Create("SELECT * FROM AllPocup WHERE ParentObjId = ? AND Code = ?", ObjectType.Version, 0, code).LoadRows().First as Row);
			// A version number allows lookup beyond Code even when FindOnlyByCode is set. The
			// later keys are tried in order, CodeGARVAREN, Article, Description, Name and NamePDM, and
			// the first match wins.
			if (baseRow == null && (!FindOnlyByCode || nomerVersion != null))
			{
				if (baseRow == null && !string.IsNullOrEmpty(codePDM))
					baseRow = (Query.Create("SELECT * FROM AllPocup WHERE ParentObjId = ? AND CodeGARVAREN = ?", ObjectType.Version, 0, codePDM).LoadRows().First as Row);
				if (baseRow == null && !string.IsNullOrEmpty(article))
					baseRow = (Query.Create("SELECT * FROM AllPocup WHERE ParentObjId = ? AND Article = ?", ObjectType.Version, 0, article).LoadRows().First as Row);
				if (baseRow == null && !string.IsNullOrEmpty(description))
					baseRow = (Query.Create("SELECT * FROM AllPocup WHERE ParentObjId = ? AND Description = ?", ObjectType.Version, 0, description).LoadRows().First as Row);
				if (baseRow == null && !string.IsNullOrEmpty(name))
					baseRow = (Query.Create("SELECT * FROM AllPocup WHERE ParentObjId = ? AND Name = ?", ObjectType.Version, 0, name).LoadRows().First as Row);
				if (baseRow == null && !string.IsNullOrEmpty(namepdmObj))
					baseRow = (Query.Create("SELECT * FROM AllPocup WHERE ParentObjId = ? AND NamePDM = ?", ObjectType.Version, 0, namepdmObj).LoadRows().First as Row);				
			}

			if (baseRow != null && nomerVersion != null)
			{

				// Latin A, B, C and E are swapped for their Cyrillic look-alikes so a version
				// stored with Cyrillic letters can still match; "A" becomes Cyrillic "А", other
				// characters stay as they are.
				string nomerVersionCyr = nomerVersion.Replace("A", "А").Replace("B", "В").Replace("C", "С").Replace("E", "Е");
				// поищем версию 
				var vers = baseRow.ChapterElement.GetVersions(baseRow);
				DBObject verso = null;
				// An exact match on the version string is tried before the Cyrillic variant.
				verso = vers.Find(x => ((dynamic)x).NomerVersion == nomerVersion);						
					
				if (verso == null)
				{
					verso = vers.Find(x => ((dynamic)x).NomerVersion == nomerVersionCyr);
					if (verso != null)
					{
						API.PrintMessage("Найдена версия объекта  с русскими буквами в номере изменения вместо латинских, используем ее. " + verso.ToString(), "", verso);
					}
				}
				
				if (verso == null)
				{					
					// When neither spelling matches any version, a new version of the found row is
					// created and becomes the row filled below.
					baseRow = baseRow.CreateVersion() as Row;
				}
				else
				{					
					baseRow = verso as Row;
				}

			}

			if (baseRow != null)
			{
				baseRow.SetFlag(ObjectFlags.DocumentModified);
				bool updateChapterExist = true;
				// UpdateChapter false keeps a found item in its current chapter; when ch is
				// AllPocup the chapter is never reassigned.
				if (obj.HasValue("UpdateChapter")) updateChapterExist = Convert.ToBoolean(obj.GetValue("UpdateChapter"));
				if (updateChapterExist && ch.Type != "AllPocup")
					baseRow.Chapter = ch;
			}
			else
			{
				// Items are created only in chapters other than AllPocup; for AllPocup an error is
				// printed and baseRow stays null, so the method returns null.
				if (ch.Type != "AllPocup")
				{
					baseRow = ch.CreateObject() as Row;
					baseRow.SetFlag(ObjectFlags.DocumentModified);
					API.PrintOutput($"Создано приобретаемое изделие {obj.GetValue("Name")}", EventResult.Finish, "Новое приобретаемое изделие", baseRow);
				}
				else
				{
					API.PrintOutput($"Не найдено приобретаемое изделие {obj.GetValue("Name")}", EventResult.Error, "", baseRow);
				}				
			}

			if (baseRow != null)
			{
				if (baseRow.FlagExist(ObjectFlags.DocumentModified) && kl == null)
				{
					if (obj.HasValue("CodeGARVAREN")) SetValue(baseRow, "CodeGARVAREN", obj.GetValue("CodeGARVAREN"));
					// Description1 is written into CodeGARVAREN after the CodeGARVAREN value, so
					// when both are present Description1 is what remains.
					if (obj.HasValue("Description1")) SetValue(baseRow, "CodeGARVAREN", obj.GetValue("Description1"));
					if (obj.HasValue("Article")) SetValue(baseRow, "Article", obj.GetValue("Article"));						
					if (obj.HasValue("Ed_Izm")) SetValue(baseRow, "Ed_Izm", obj.GetValue("Ed_Izm"));
					if (obj.HasValue("EdIzm")) SetValue(baseRow, "Ed_Izm", obj.GetValue("EdIzm"));						
					// Description and Name are written whether or not the source has them; Name is
					// written again under its HasValue check.
					SetValue(baseRow, "Description", obj.GetValue("Description"));
					SetValue(baseRow, "Name", obj.GetValue("Name"));						
					if (obj.HasValue("Name")) SetValue(baseRow, "Name", obj.GetValue("Name"));
					if (obj.HasValue("NomerVersion")) SetValue(baseRow, "NomerVersion", obj.GetValue("NomerVersion"));
					if (obj.HasValue("NamePDM")) SetValue(baseRow, "NamePDM", obj.GetValue("NamePDM"));
					if (obj.HasValue("Weight")) SetValue(baseRow, "Weight", obj.GetValue("Weight"));
					if (obj.HasValue("Code")) SetValue(baseRow, "Code", obj.GetValue("Code"));
					if (obj.HasValue("MaterialColor")) SetValue(baseRow, "MaterialColor", obj.GetValue("MaterialColor"));
					if (obj.HasValue("MaterialGroupCode") || obj.HasValue("MaterialGroupName"))
					{
						// The material group is looked up by Code, then by Name, without a
						// ParentObjId filter; if neither finds one, a group is created with both
						// values and saved.
						string codeMg = Convert.ToString(obj.GetValue("MaterialGroupCode"));
						string nameMg = Convert.ToString(obj.GetValue("MaterialGroupName"));

						Row materGroup = null;
						if (!string.IsNullOrEmpty(codeMg) || !string.IsNullOrEmpty(nameMg))
						{
							if (!string.IsNullOrEmpty(codeMg))
								materGroup = (Query.Create("SELECT * FROM MaterialGroup WHERE Code = ?", ObjectType.Version, codeMg).LoadRows().First as Row);
							if (materGroup == null && !string.IsNullOrEmpty(nameMg))
								materGroup = (Query.Create("SELECT * FROM MaterialGroup WHERE Name = ?", ObjectType.Version, nameMg).LoadRows().First as Row);
							if (materGroup == null)
							{
								materGroup = CreateObject(Part.GetChapter("MaterialGroup"));
								SetProperty(materGroup, "Code", Convert.ToString(obj.GetValue("MaterialGroupCode")));
								SetProperty(materGroup, "Name", Convert.ToString(obj.GetValue("MaterialGroupName")));
								materGroup.Save(false);
							}
						}
						// When both group values are empty, materGroup stays null and the item's
						// MaterialGroup is cleared.
						SetValue(baseRow, "MaterialGroup", materGroup);

					}
				}
				// The item is saved even when the field block above was skipped.
				baseRow.Save(false);
			}
			row = baseRow;

			return row;
		}

	}
}
