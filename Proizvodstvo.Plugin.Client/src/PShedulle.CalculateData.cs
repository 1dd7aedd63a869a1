/*
 * Rebuilds the schedule's lookup tables from its child rows and then spreads counts down to
 * operations. The first pass reads each child row that belongs to an order in SD.ZakazsRows and
 * files its quantity under the most specific linked object (operation, then batch, then item, then
 * order). For operation and batch rows it also records priority, start-after, item index and the
 * row itself. Later passes index the orders, gather every batch, resolve a count for each batch
 * and write it through SetCount1 to the batch's operations, the batch and its item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Database;
using PartNamespace2;
using Proizvodstvo.ObjectTypes;
using Proizvodstvo.Plugin.Server;

namespace Proizvodstvo.Plugin.Client
{
  public partial class PShedulle : DBW_Schedule
  {

    internal void CalculateData()
    {
      // Every table is cleared first, so each call rebuilds them from scratch rather than merging
      // with earlier results.
      countDict.Clear();
      countDict1.Clear();
      ChildRowsDict.Clear();
      itemIndexDict.Clear();
      prioritetDict.Clear();
      startAfterDict.Clear();
      izdPartiaDict.Clear();
      docizdelia.Clear();
      foreach (DBObject child in Row.ChildRows)
      {
        dynamic p = child;
        var za = p.Zakaz;
        if (SD.ZakazsRows.Contains(za))
        {
          var iz = p.Izdelie;
          var ip = p.IzdPartia;
          var op = p.Oper;
          var k1 = p.Kolvo;
          PsheduleCountData d = new PsheduleCountData();
          d.Count = (int)k1;
          Row garvaren1 = op;

          if (garvaren1 == null)
          {
            // A set Oper link whose row does not resolve makes the child row be skipped; only rows
            // with no operation link fall back to the batch or item.
            if ((child as IElementWithProperties).GetLinkValue("Oper") != Guid.Empty) continue;
            garvaren1 = ip ?? iz;
          }
          // With neither batch nor item the count is filed under the order, even when an operation
          // was found.
          if (ip == null && iz == null) garvaren1 = za;
          d.Obj = garvaren1;
          SetCount(garvaren1.ObjectId, d);
          // Guid.Empty marks an item that appears without a batch, so the item still has a key in
          // izdPartiaDict.
          if (iz != null)
          {
            if (ip != null)
            {
              izdPartiaDict[iz.ObjectId] = ip.ObjectId;
            }
            else
            {
              izdPartiaDict[iz.ObjectId] = Guid.Empty;
            }
          }
          string prioritet = p.Prioretet;
          if (op != null)
          {
            // Priority is stored only when the Prioretet property carries the Start flag.
            if ((child as IElementWithProperties).PropertyFlagExist("Prioretet", PropertyFlags.Start))
            {
              prioritetDict[op.ObjectId] = ProizvodstvoHandler.GetRealPrioretet(prioritet);
            }
            startAfterDict[op.ObjectId] = p.StartAfter;
            itemIndexDict[op.ObjectId] = p.ItemIndex;
            ChildRowsDict[op.ObjectId] = child as Row;
          }
          else if (ip != null)
          {
            // The first child row's item index is kept for a batch, while start-after and the row
            // are overwritten by later rows for the same batch.
            if (!itemIndexDict.ContainsKey(ip.ObjectId))
            {
              itemIndexDict[ip.ObjectId] = p.ItemIndex;
            }
            startAfterDict[ip.ObjectId] = p.StartAfter;
            ChildRowsDict[ip.ObjectId] = child as Row;
          }
        }
      }
      zakazsDict.Clear();
      foreach (var za in SD.Zakazs)
      {
        zakazsDict[za.Row.Id] = za;
      }
      var piarr = new List<PIzdPartia>();
      for (int zai = 0; zai < SD.Zakazs.Count; zai++)
      {
        var za = SD.Zakazs[zai];
        for (int izi = 0; izi < za.Izdelia.Count; izi++)
        {
          var iz = za.Izdelia[izi];
          foreach (var ip in iz.Partias)
          {
            piarr.Add(ip);
          }
          // docizdelia ends up holding only items that had their own child rows.
          if (izdPartiaDict.ContainsKey(iz.Row.ObjectId))
          {
            docizdelia.Add(iz);
          }
        }
      }
      var childCounts = new Dictionary<Guid, int>();
      for (int i = 0; i < piarr.Count; i++)
      {
        int count = -1;
        var p = piarr[i];
        count = SD.PSchedule.GetCount(p.Row.ObjectId);
        // Only batches with their own count feed SetChildCounts, which fills childCounts for the
        // next loop.
        if (count != -1)
        {
          SetChildCounts(p.Izdelie, p, childCounts, count);
        }
        else
        {
          count = SD.PSchedule.GetCount(p.PZakaz.Row.ObjectId);
          if (count != -1)
          {
            count = p.Kolvo;
          }
        }
      }
      for (int i = 0; i < piarr.Count; i++)
      {
        var p = piarr[i];
        int partiaCount = -1;
        if (SD.PSchedule != null)
        {
          partiaCount = SD.PSchedule.GetCount(p.Row.ObjectId);
          // Count lookup order: the batch's own count, then the batch's Kolvo if its order has a
          // count, then childCounts. For example, with no batch count, an order count of 5 and a
          // Kolvo of 3, partiaCount is 3.
          if (partiaCount == -1)
          {
            partiaCount = SD.PSchedule.GetCount(p.PZakaz.Row.ObjectId);
            if (partiaCount != -1)
            {
              partiaCount = p.Kolvo;
            }
            else
            {
              if (childCounts.ContainsKey(p.Row.ObjectId)) partiaCount = childCounts[p.Row.ObjectId];
            }
          }
        }
        if (p.SubZakaz != null && p.PSubZakaz.IgnoreSubZakaz) continue;
        Dictionary<Guid, POper> opersGuid = new Dictionary<Guid, POper>();
        foreach (POper op in p.Opers)
        {
          if (SD.PSchedule != null)
          {
            int opCount = SD.PSchedule.GetCount(op.Row.ObjectId);
            // An operation without its own count inherits partiaCount; if that is also -1, the
            // operation gets nothing.
            if (opCount == -1)
            {
              if (partiaCount == -1) continue;
              opCount = partiaCount;
              if (SD.PSchedule.Podrazd != null)
              {
                var up = op.GetUchastok();
                // The operation's section must be the schedule's department or belong to it.
                if (up == null || (up != SD.PSchedule.Podrazd && up.Podrazd != SD.PSchedule.Podrazd)) continue;
              }
              // Only the first operation per parent operation that passes the filter gets the
              // inherited batch count; later ones are skipped.
              if (opersGuid.ContainsKey(op.ParentOperId)) continue;
              opersGuid.Add(op.ParentOperId, op);
            }
            // The operation's count is also passed for its batch and item.
            SD.PSchedule.SetCount1(op.Row.ObjectId, opCount);
            SD.PSchedule.SetCount1(p.Row.ObjectId, opCount);
            SD.PSchedule.SetCount1(p.PIzdelie.Row.ObjectId, opCount);
          }
        }
      }

    }

  }
}
