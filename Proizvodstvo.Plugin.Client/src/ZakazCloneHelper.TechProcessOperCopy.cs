/*
 * Clones a technological-process operation or an order object into a new document under a new
 * mark, then adjusts the cloned child operations. LoadFromTechProcessOper clones the source row,
 * runs Apply, attaches the copy under the resulting order and saves it. Apply walks the operations
 * linked by ParentId, resets their numbering and converts their line codes. Save persists those
 * operations and clears the copied row's current-operation link.
 */
using Calculation;
using Calculation.Database;
using Calculation.Database.Service;
using DevExpress.XtraTreeList;
using Proizvodstvo.Plugin.Server;
using System.Collections.Generic;

namespace Proizvodstvo.Plugin.Client
{
  public partial class ZakazCloneHelper : CloneHelper
  {
    public ZakazCloneHelper()
    {
      filterFunction = null;
    }
    ZakazInfo tpi;
    TechProcessOper row;
    public string calcCode;
    public int calcLine;
    string newOperMarkDefault;
    public void LoadFromTechProcessOper(TechProcessOper techProcessOper, string newMarka, string newOperMark = "", TechProcessOper.OperTypeEnum newOperType = TechProcessOper.OperTypeEnum.ItemIndex, int newNomerOper = 0, string newOperLinkName = "CurrentOperation")
    {
      // The embedded document is loaded under the new mark before the row is cloned.
      LoadFromTechProcess(techProcessOper.EmbeddedDocument, newMarka, true);
      row = techProcessOper.Clone();
      newOperMarkDefault = newOperMark;
      // Number-based types take newNomerOper and zero ItemIndex; the other types keep ItemIndex
      // and zero NomerOper.
      switch (newOperType)
      {
        case TechProcessOper.OperTypeEnum.ABSWithNomerOper:
        case TechProcessOper.OperTypeEnum.NomerOper:
          techProcessOper.ItemIndex = 0;
          techProcessOper.OperType = newOperType;
          techProcessOper.NomerOper = newNomerOper;
          break;
        case TechProcessOper.OperTypeEnum.ABSWithItemindex:
        case TechProcessOper.OperTypeEnum.ItemIndex:
        case TechProcessOper.OperTypeEnum.Variable:
          techProcessOper.OperType = newOperType;
          techProcessOper.NomerOper = 0;
          break;
      }
      Apply();
      // After Apply, the copy is reparented, saved to obtain an ObjectId, and tpi is rebuilt from
      // that id.
      row.ParentId = this.tpi.Id;
      row.EmbeddedDocument = this.tpi.TechProcessObject.ObjectId;
      row.Save();
      tpi = new ZakazInfo(row.ObjectId);
      row.Load();
    }
    public void LoadFromZakaz(string newMarka, int objectID)
    {
      LoadFromTechProcess(Container.GetObjectBase(objectID) as Calculation.Database.IElementWithProperties, newMarka, true);
    }
    /// <summary>
    /// Operations linked by ParentId; filled by Apply and reused by Save.
    /// </summary>
    List<TechProcessOper> opers;
    public override void Apply()
    {
      base.Apply();
      opers = new List<TechProcessOper>();
      ClonedObject.GetLinkObjectLinkList("ParentId").BindingData(opers);
      foreach (TechProcessOper oper in opers)
      {
        oper.OperType = TechProcessOper.OperTypeEnum.ItemIndex;
        oper.NomerOper = 0;
        if (!string.IsNullOrEmpty(oper.LineCode))
          oper.LineCode = ZakazCardHelper.OldLineCodeToNew(oper.LineCode, calcCode, calcLine, 0, newOperMarkDefault);
      }
    }

    public override void Save()
    {
      base.Save();
      ClonedObject.GetLinkObjectLinkList("ParentId").BindingData(opers);
      foreach (TechProcessOper oper in opers)
        oper.Save();
      // row is only set by LoadFromTechProcessOper, so after LoadFromZakaz this step is skipped.
      if (row != null)
        row.CurrentZakazOperId = 0;
    }
  }
}
