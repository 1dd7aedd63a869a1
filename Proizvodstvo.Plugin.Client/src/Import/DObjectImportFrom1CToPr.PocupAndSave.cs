/*
 * Handlers for a 1C import: the row setters resolve a manager employee, a material group, a
 * quantity and an operation, and write each through SetProperty. CreatePocupLink stores the
 * matched operation row as an "Oper" tag, which SetPocupOper reads back; without that tag
 * SetPocupOper does nothing. The save hooks load an update script, pass each saved object to it,
 * then run its callbacks over zakazs, configure and batch-process those orders, and open them if
 * asked.
 */
using System;
using System.Dynamic;
using Calculation.Database.Service.Import;
using Calculation.Database.Service;
using Calculation.Service;
using Interfaces;
using Calculation.Database;
using Calculation.Database.Interfaces;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFrom1CToPr : DObjectImportBase
    {
		public void SetZakazOwner(Row parentRow, Row row, Link lnk, DObject obj)
		{
			string tabelNomer = Convert.ToString((obj as dynamic).OwnerTabelNumber);
			string ownerName = Convert.ToString((obj as dynamic).OwnerName);
			Row sotr = null;
			// The tabel number takes priority and the name is tried only when the number is empty;
			// if neither finds a row, sotr stays null and Manager is set to null.
			if(tabelNomer != "")
			{
				sotr = Query.CreateNormal
					("SELECT * FROM Sotrudnik WHERE TabelNomer = ?",
					 new object[]{tabelNomer})
					.LoadRows().First as Row;
			} 
			else if (ownerName != "")
			{
				sotr = Query.CreateNormal
					("SELECT * FROM Sotrudnik WHERE Name = ?",
					 new object[]{ownerName})
					.LoadRows().First as Row;
			}
			SetProperty(row,"Manager",sotr,false);
		}
		
		public void SetMaterialGroup(Row parentRow, Row row, Link lnk, DObject obj)
		{
			Row matGroup = FindMaterialGroup(obj);
			SetProperty(row,"MaterialGroup",matGroup,false);
		}
		
		public void SetPocupKolvo(Row parentRow, Row row, Link lnk, DObject obj)
		{
			double kolvoFrom1C = (lnk as dynamic).Kolvo;
			double kolvoPr = (obj as dynamic).Kolvo;
			// Only the rounded value is compared, so 2.0004 rounds to 2.000 and matches a link
			// Kolvo of 2, and nothing is written; 2.0006 rounds to 2.001, and the unrounded 2.0006
			// is written.
			kolvoPr = Math.Round(kolvoPr, 3, MidpointRounding.ToEven);
			if(kolvoPr != kolvoFrom1C)
			{
				SetProperty(lnk, "Kolvo", (obj as dynamic).Kolvo);
			}
		}

		public void SetPocupOper(Row parentRow, Row row, Link lnk, DObject obj)
		{
			if(obj.HasTag("Oper"))
			{
				// This is the ChildRow that CreatePocupLink stored for the matched operation link.
				Row lnk2 = obj.GetTag("Oper") as Row;
				if(lnk2 != null)
					(lnk as dynamic).Oper = lnk2;
				SetProperty(lnk,"Oper",lnk2,false);
			}
		}

		public bool CreatePocupLink(Row parent, Row row, DObject obj, LinkList links)
		{
			// The operation is matched by "Oper" first, falling back to "NomerOper"; each value is
			// tried against CodeGARVAREN before NomerOper.
			string opCode = Convert.ToString(obj.GetValue("Oper"));
			if(string.IsNullOrEmpty(opCode))
				opCode = Convert.ToString(obj.GetValue("NomerOper"));
			if(!string.IsNullOrEmpty(opCode))
			{
				Link opLink = links.FindChapterLinks("Oper").FindByProperty("CodeGARVAREN",opCode).First as Link;
				if(opLink == null)
					opLink = links.FindChapterLinks("Oper").FindByProperty("NomerOper",opCode).First as Link;
				if(opLink != null)
					obj.SetTag("Oper",opLink.ChildRow);
			}
			// Returns true whether or not an operation was matched; an unmatched object just gets
			// no tag.
			return true;		
		}

        public override void BeforeSave()
        {
            // The script may be null, so every later call to it checks for null first.
            updateScript = ScriptManager.Instance.GetScriptByName("ImportFrom1C.Script", true) as IScript2;
            base.BeforeSave();
            Reset();
        }

        public override void AfterSaveObject(DObject obj, Row row)
        {
            base.AfterSaveObject(obj, row);
            if (updateScript != null)
                updateScript.ExecuteMethod("AfterSaveObject", new object[] { obj, row });
        }

        public override void AfterSave()
        {
            base.AfterSave();

            foreach (Row r in zakazs)
                if (updateScript != null)
                    updateScript.ExecuteMethod("BeforeConfigureZakaz", new object[] { r });

            bool doOpen = false;

            // A true result from AfterConfigureZakaz for any one order sets doOpen, and then every
            // order is opened below.
            if (zakazs.Count > 0 && ProizvodstvoPlugin.Instance.Options.ConfigureZakaz)
            {
                PrTask.ConfigureZakazs(zakazs.Clone(), false, false);
                foreach (Row r in zakazs)
                    if (updateScript != null)
                        doOpen |= (bool)updateScript.ExecuteMethod("AfterConfigureZakaz", new object[] { r });

            }

            if(zakazs.Count > 0)
            {
                foreach(Row zakaz in zakazs)
                {
                    DObject obj = new DObject();
                    (obj as dynamic).Zakaz = (zakaz as dynamic).Code;
					IERPConnector iERPConnector = Service.ServiceProvider.GetService(typeof(IERPConnector)) as IERPConnector;

					// The batch chapter calls run only when the active part's script code is "AD",
					// once for each order.
					if(Part.ActivePart.ScriptCode == "AD")
					{
	                    (Part.ActivePart.FindChapter("Doc_ChangeMaterialsOper") as dynamic).BatchFrom1C(zakaz);
	                    (Part.ActivePart.FindChapter("Doc_ChangeOperRabMesto") as dynamic).BatchFrom1C(zakaz);
					}
                }
            }

            if (doOpen)
            {
                foreach (Row r in zakazs)
                {
                    API.Open(r);
                }
            }
            Reset();
        }
    }
}
