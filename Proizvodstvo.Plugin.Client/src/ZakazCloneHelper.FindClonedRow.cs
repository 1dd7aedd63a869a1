/*
 * Finds the row in a cloned parent that corresponds to a source row. The base lookup runs first,
 * and per-type rules run only when it finds nothing. Operations match by an "ID."-prefixed code,
 * then by operation type and number. Transitions and tech processes match by a parent link back to
 * the source's object id. Workplace norms match by workplace or item index.
 */
using System;
using Calculation.Database;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client
{
  public partial class ZakazCloneHelper : CloneHelper
  {
    protected override Row FindClonedRow(Row newParentRow, Row row, Link link, ref bool handled)
    {
      // The type-specific branches below run only when this base lookup returns null.
      Row result = base.FindClonedRow(newParentRow, row, link, ref handled);
      if (result == null)
      {
        if (row.ChapterElement.Type == "Izdelie")
          result = FindClonedIzdelie(row);
        if (row.ChapterElement.Type == "Oper")
        {
          string code = "ID." + row.Id;
		  var opers = newParentRow.OwnLinks.FindChapterLinks("Oper").ToObjectsList();
          Row oper = opers.Find(x => ((dynamic)x).Code == code) as Row;
          // If no operation carries the source id code and the source has a tech process, the
          // candidate's tech process must also link back to it through ParentTechProcess.
          if (oper == null)
          {
             if (((dynamic)row).TechProcess != null)
               oper = opers.Find(x => (((dynamic)x).OperType == ((dynamic)row).OperType) && (((dynamic)x).NomerOper == ((dynamic)row).NomerOper) && (((dynamic)x).TechProcess != null) && (((dynamic)x).TechProcess.GetLinkValue("ParentTechProcess") == ((dynamic)row).TechProcess.ObjectId)) as Row;
             else
               oper = opers.Find(x => (((dynamic)x).OperType == ((dynamic)row).OperType) && (((dynamic)x).NomerOper == ((dynamic)row).NomerOper)) as Row;
          }
          result = oper;
        }
        if (row.ChapterElement.Type == "Perehod")
        {
          Row perehod = newParentRow.OwnLinks.FindChapterLinks("Perehod").ToObjectsList()
            .Find(x => ((dynamic)x).GetLinkValue("ParentPerehod") == row.ObjectId) as Row;
          result = perehod;
        }
        if (row.ChapterElement.Type == "RabMestoNorma")
        {
          // Matching either the workplace or the item index is enough, and the first such row is
          // taken.
          Row rabMestoNorma = newParentRow.OwnLinks.FindChapterLinks("RabMestoNorma").ToObjectsList()
            .Find(x => (((dynamic)x).RabMestoPlan == ((dynamic)row).RabMesto) || (((dynamic)x).ItemIndex == ((dynamic)row).ItemIndex)) as Row;
          result = rabMestoNorma;
        }
        if (row.ChapterElement.Type == "TechProcess")
        {
          Row techProcess = newParentRow.OwnLinks.FindChapterLinks("TechProcess").ToObjectsList()
            .Find(x => (x as IElementWithProperties).GetLinkValue("ParentTechProcess") == row.ObjectId) as Row;
          result = techProcess;
        }
      }
      // Error2 is set on any returned row, whether the base lookup or this override found it.
      if (result != null)
        result.SetFlag(ObjectFlagsTemp.Error2);

      return result;
    }
  }
}
