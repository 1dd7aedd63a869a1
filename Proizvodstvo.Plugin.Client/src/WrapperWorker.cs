/*
 * Builds an in-memory scheduling model from database rows. GetZakaz takes an order row, walks its
 * link tree to collect each distinct product row along with the links that use it, and wraps every
 * product through GetIzdelie. GetIzdelie builds the product's operations through GetOper and its
 * batches through GetPartia, and GetOper attaches work-place norms, operation times and shared
 * PSbor objects. Products and PSbor objects are cached by ObjectId in the ShedulerData
 * dictionaries, so the ShedulerData property must be set before these methods run. ListWrapper
 * turns a list of rows into objects of a given type through their one-argument constructor.
 */
using System;
using System.Collections.Generic;

using Service;
using Calculation;
using Calculation.Database;
using System.ComponentModel;
using System.Data.SqlClient;
using Proizvodstvo.Plugin.Client.Shedule;
using Proizvodstvo.ObjectTypes;

namespace Proizvodstvo.Plugin.Client
{
  using Plugin;

  using Calculation.Database;
  using Proizvodstvo.ObjectTypes;
  using DevExpress.XtraPrinting;


  /// <summary>
  /// Используется для упаковки объектов в обертки.
  /// </summary>
  class WrapperWorker
  {
    /// <summary>
    /// Shared caches for the whole model: GetIzdelie reads and fills PIzdelia, and GetOper reads
    /// and fills PSbors.
    /// </summary>
    ShedulerData sd = null;

    public ShedulerData ShedulerData
    {
      get { return sd; }
      set { sd = value; }
    }

    Shedule.ShedulerOptions so;

    public Proizvodstvo.Plugin.Client.Shedule.ShedulerOptions SO
    {
      get { return so; }
      set { so = value; }
    }

    /// <summary>
    /// Метод для упаковки объекта заказа в соответствующий тип.
    /// </summary>
    /// <param name="row">Строка заказа.</param>
    /// <returns>Упакованный объекта.</returns>
    public PZakaz GetZakaz(ContentObjectRow row)
    {
      // Precondition: only order rows are accepted, and the exception text names the actual row
      // type and the row caption.
      if (!(row.BaseRow is Zakaz)) 
      {
        throw new Exception("row.BaseRow " + row.BaseRow.GetType().FullName + "  " + row.Caption);
      }

      PZakaz zakaz = new PZakaz(ShedulerData, row.BaseRow);
      zakaz.ContentObjectRow = row;
      ObjectBaseList izdelia = new ObjectBaseList();

      // Получение масива соответствия.
      Dictionary<Row, LinkList> applicabilities = new Dictionary<Row, LinkList>();
      // Fills izdelia with each distinct product under the order and applicabilities with the
      // links pointing to each one. The list is then sorted with higher Level first and, within a
      // level, lower Prioretet first, so Level 2/Prioretet 1 comes before Level 2/Prioretet 5,
      // which comes before Level 1/Prioretet 0.
      GetAllIzdelia(izdelia, applicabilities, row.BaseRow as Row);
      // Получение сортированно масива заготовок по уровням.
      izdelia.Sort(new string[] { "Level", "Prioretet" }, new ListSortDirection[] { ListSortDirection.Descending, ListSortDirection.Ascending }, false);

      ObjectBaseList productsIzdelia = new ObjectBaseList();
      GetProductsIzdelia(productsIzdelia, row.BaseRow as Row);
      productsIzdelia.Searchable = true;

      foreach (Row izdRow in izdelia)
      {
        // A product already cached in ShedulerData is returned as is, keeping the PZakaz of the
        // order that first built it.
        PIzdelie pIzd = GetIzdelie(izdRow, zakaz);

        pIzd.MainIzdelie = productsIzdelia.FindByObjectId((pIzd.Row as Row).ObjectId) != null;
        zakaz.AddIzdelie(pIzd, -1);

        LinkList pLink = new LinkList();
        //Если удалось достать соответсвие, то приваиваем его заготовке.
        if (!applicabilities.TryGetValue(izdRow, out pLink))
        {
          // TryGetValue sets the out value to null when the key is missing, so an empty list is
          // put in its place and every product ends up with a non-null ParentIzdelia.
          pLink = new LinkList();
        }
        pIzd.ParentIzdelia = pLink;
      }      
      
      zakaz.LoadZakazOptions();
      
      return zakaz;
    }

    /// <summary>
    /// Wraps a batch row and its operations, which are sorted by POpersSorter and registered both
    /// on the batch and on the order. izd.PZakaz must already be set; GetIzdelie assigns it before
    /// calling here.
    /// </summary>
    public PIzdPartia GetPartia(Row row, PIzdelie izd)
    {
      PIzdPartia partia = new PIzdPartia(row);

      partia.PIzdelie = izd;

      if (partia.SubZakazGuid != Guid.Empty)
      {
        partia.PSubZakaz = (izd.PZakaz.SubZakazs.ContainsKey(partia.SubZakazGuid)) ? izd.PZakaz.SubZakazs[partia.SubZakazGuid] : null;
      }

      LinkList lsOpers = row.OwnLinks.FindChapterLinks(Part.ActivePart.FindChapter(GuidHelper.Oper));
      lsOpers.Sort(new POper.POpersSorter());

      foreach (Link link in lsOpers)
      {
        POper oper = GetOper(link.ChildRow as Row, partia);

        partia.AddOper(oper, -1);

        izd.PZakaz.Opers.Add(oper);
      }

      // FirstOper and LastOper become the first and last operations that have work places, and
      // only those operations are calculatable. For example, with A (none), B (yes), C (yes), D
      // (none) the result is First B, Last C, Calculatable [B, C]. If no operation has work
      // places, both stay null.
      if (partia.Opers.Count > 0)
      {
        partia.FirstOper = null;
        partia.LastOper = null;

        for (int i = 0; i < partia.Opers.Count; i++)
        {
          POper poper = partia.Opers[i] as POper;

          if (poper.HasRabMesta)
          {
            if (partia.FirstOper == null)
              partia.FirstOper = poper;

            partia.CalculatableOpers.Add(poper);
            izd.PZakaz.CalculatableOpers.Add(poper);

            partia.LastOper = poper;
          }
        }
      }


      partia.UpdateOpers();

      return partia;
    }

    public PIzdelie GetIzdelie(Row row, PZakaz zakaz)
    {
      // The new product is put in the cache before its operations and batches are loaded. The lock
      // on row makes another thread asking for the same row wait until construction finishes.
      lock (row)
      {
        lock (ShedulerData.PIzdelia)
        {
          if (ShedulerData.PIzdelia.ContainsKey(row.ObjectId))
            return ShedulerData.PIzdelia[row.ObjectId];
        }

        PIzdelie pIzdelie = new PIzdelie(row);
        // The call is bound at run time, so a row type without GetMainMaterial fails only when
        // this line runs.
        pIzdelie.MainMaterial = ((dynamic)pIzdelie.Row).GetMainMaterial();
        pIzdelie.PZakaz = zakaz;

        lock (ShedulerData.PIzdelia)
        {
          ShedulerData.PIzdelia[row.ObjectId] = pIzdelie;
        }

        LinkList lsOpers = row.OwnLinks.FindChapterLinks(Part.ActivePart.FindChapter(GuidHelper.Oper));
        lsOpers.Sort(new POper.POpersSorter());

        foreach (Link link in lsOpers)
        {
          // Product-level operations belong to no batch, so null is passed and the owning product
          // is set afterwards.
          POper oper = GetOper(link.ChildRow as Row, null);

          oper.PIzdelie = pIzdelie;

          pIzdelie.Opers.Add(oper);
        }

        // Gives the same result as the single loop in GetPartia: all operations with work places
        // are calculatable, FirstOper is the earliest of them and LastOper the latest.
        if (pIzdelie.Opers.Count > 0)
        {
          pIzdelie.FirstOper = null;
          pIzdelie.LastOper = null;

          for (int i = 0; i < pIzdelie.Opers.Count; i++)
          {
            POper poper = pIzdelie.Opers[i];

            if (poper.HasRabMesta)
            {
              pIzdelie.CalculatableOpers.Add(poper);
            }
          }

          for (int i = 0; i < pIzdelie.Opers.Count; i++)
          {
            POper poper = pIzdelie.Opers[i];

            if (poper.HasRabMesta)
            {
              pIzdelie.FirstOper = poper;
              break;
            }

          }

          pIzdelie.LastOper = null;

          for (int i = pIzdelie.Opers.Count - 1; i >= 0; i--)
          {
            POper poper = pIzdelie.Opers[i];

            if (poper.HasRabMesta)
            {
              pIzdelie.LastOper = poper;
              break;
            }

          }

        }

        // Batches are taken in ascending ItemIndex order and added to both the product and the
        // order. A cache hit returns before this point, so a product shared by two orders adds its
        // batches only to the first order's Partias.
        LinkList lsPartias = row.OwnLinks.FindChapterLinks(Part.ActivePart.FindChapter("IzdPartia"));
        lsPartias.Sort("ItemIndex", ListSortDirection.Ascending, false);

        foreach (Link link in lsPartias)
        {
          PIzdPartia partia = GetPartia(link.ChildRow as Row, pIzdelie);

          partia.PIzdelie = pIzdelie;

          pIzdelie.Partias.Add(partia);
          zakaz.Partias.Add(partia);
        }

        return pIzdelie;
      }
    }

    /// <summary>
    /// Builds an operation, attaches a PSbor already in the cache, and loads its times only when it
    /// has a parent operation, sorted by TimeStart.
    /// </summary>
    public POper GetOper(Row row, PIzdPartia partia)
    {
      POper oper = new POper(row, partia);

      if (oper.Sbor != null)
      {
        if (ShedulerData.PSbors.ContainsKey(oper.Sbor.ObjectId))
          oper.PSbor = ShedulerData.PSbors[oper.Sbor.ObjectId];
      }

      oper.ShedulerData = ShedulerData;

      LinkList lsOperTimes = row.OwnLinks.FindChapterLinks(Part.ActivePart.FindChapter(GuidHelper.OperTime));

      if (oper.ParentOper != null)
      {
        lsOperTimes.Sort("TimeStart", ListSortDirection.Ascending, false);
        foreach (Link link in lsOperTimes)
        {
          POperTime opTime = GetOperTime(link.ChildRow as Row, oper);
          oper.AddOperTime(opTime, false, false);
        }
      }

      // HasRabMesta becomes true only for a used operation with at least one norm that has a work
      // place, has UseNorma set and has a nonzero TPz or TSh. A norm with TPz 0 and TSh 0 is still
      // added to RabMestaNormi but does not set the flag.
      oper.HasRabMesta = false;
      if (oper.UseOper)
      {
        LinkList lsRMNorms = row.OwnLinks.FindChapterLinks(Part.ActivePart.FindChapter("RabMestoNorma"));

        // When the operation has no norms of its own, it uses its parent operation's norms.
        if (lsRMNorms.Count == 0 && oper.ParentOper != null)
        {
          lsRMNorms = oper.ParentOper.OwnLinks.FindChapterLinks(Part.ActivePart.FindChapter("RabMestoNorma"));
        }

        foreach (Link link in lsRMNorms)
        {
          if (link.ChildRow is Row)
          {
            PRabMestoNorma rmn = new PRabMestoNorma(link.ChildRow as Row);
            if (((link.ChildRow as Row)["RabMesto"] as Row) != null)
            {
              oper.RabMestaNormi.Add(rmn);
              if ((rmn.TPz != 0 || rmn.TSh != 0) && rmn.UseNorma)
              {
                oper.HasRabMesta = true;
              }
            }
          }
        }
      }

      // The operation is added to the shared PSbor before the times are computed. A newly created
      // PSbor loads its own times through LoadPSbor, while an existing one only recomputes them to
      // take the new operation into account.
      if (oper.Sbor != null)
      {
        PSbor ps = null;
        bool fr = false;
        if (!ShedulerData.PSbors.ContainsKey(oper.Sbor.ObjectId))
        {
          ps = new PSbor(oper.Sbor);
          ps.ShedulerData = ShedulerData;
          ShedulerData.PSbors[oper.Sbor.ObjectId] = ps;
          fr = true;
        }
        else 
        {
          ps = ShedulerData.PSbors[oper.Sbor.ObjectId];
        }

        ShedulerData.PSbors[oper.Sbor.ObjectId].Opers.Add(oper);

        {
          if (fr)
            LoadPSbor(ps);
          else
            ps.GetOperTimes();
        }
      }


      return oper;
    }

    /// <summary>
    /// Loads the PSbor's own times in TimeStart order and then derives the combined operation
    /// times.
    /// </summary>
    public void LoadPSbor(PSbor sbor)
    {
      LinkList lsOperTimes = (sbor.Row as Row).OwnLinks.FindChapterLinks(Part.ActivePart.FindChapter(GuidHelper.OperTime));
      lsOperTimes.Sort("TimeStart", ListSortDirection.Ascending, false);

      foreach (Link link in lsOperTimes)
      {
        POperTime opTime = GetOperTime(link.ChildRow as Row, null);

        sbor.AddOperTime(opTime, true, true);
      }

      sbor.GetOperTimes();
    }


    public POperTime GetOperTime(Row row, POper oper)
    {
      POperTime po = new POperTime(row);

      return po;
    }

    /// <summary>
    /// Times are added in link order without sorting, unlike the times in GetOper and LoadPSbor.
    /// </summary>
    public PRabMesto GetRabMesto(Row row)
    {
      PRabMesto rm = new PRabMesto(row);
      rm.ShedulerData = ShedulerData;

      rm.Update = false;
      
      LinkList lsOperTimes = (row as Row).OwnLinks.FindChapterLinks(Part.ActivePart.FindChapter(GuidHelper.OperTime));

      foreach (Link link in lsOperTimes)
      {
        POperTime opTime = GetOperTime(link.ChildRow as Row, null);
        rm.AddOperTime(opTime);
      }

      rm.Update = true;

      return rm;
    }

    /// <summary>
    /// Skips SubZakaz branches entirely. A "Product" row contributes its direct product children
    /// and is not descended further, while any other row is searched recursively through each of
    /// its links.
    /// </summary>
    internal void GetProductsIzdelia(ObjectBaseList rows, Row row)
    {
      if (row == null) return;
      if (rows == null) rows = new ObjectBaseList();

      if ((row.ChapterElement as BaseChapter).Type != "SubZakaz")
      {
        LinkList ls = row.OwnLinks;
        foreach (Link link in ls)
        {
          if ((row.ChapterElement as BaseChapter).Type == "Product")
          {
            if ((link.ChildChapterId == GuidHelper.Izdelie) && (rows.FindByObjectId(link.ChildRow.ObjectId) == null))
            {
              rows.Add(link.ChildRow);
            }
          }
          else
          {
            GetProductsIzdelia(rows, link.ChildRow as Row);
          }

        }
      }
    }

    /// <summary>
    /// Descends through every link, including into product rows, so nested products are also
    /// collected; SubZakaz branches are skipped.
    /// </summary>
    internal void GetAllIzdelia(ObjectBaseList rows, Dictionary<Row, LinkList> applicabilities, Row row)
    {
      if (row == null) return;
      if (rows == null) rows = new ObjectBaseList();

      if ((row.ChapterElement as BaseChapter).Type != "SubZakaz")
      {
        LinkList ls = row.OwnLinks;
        foreach (Link link in ls)
        {
          // An ObjectId already in rows is not added again, so each product appears once; every
          // link to a product is kept in applicabilities as a parent usage.
          if (link.ChildChapterId == GuidHelper.Izdelie)
          {
            var d = link.ChildRow as Row;
            if (!applicabilities.ContainsKey(d))
            {
              applicabilities[d] = new LinkList();
            }
            bool listed = false;
            // A product reached along several paths of the link graph is visited more than once,
            // and this check keeps the same link from being recorded twice.
            foreach (Link l in applicabilities[d])
              if (l == link) listed = true;
            if (!listed)
              applicabilities[d].Add(link);
            if (rows.FindByObjectId(d.ObjectId) == null)
              rows.Add(d);
          }
          GetAllIzdelia(rows, applicabilities, link.ChildRow as Row);
        }
      }
    }



  }

  /// <summary>
  /// Each object is cast to IElementWithProperties and passed to T's constructor. T needs a
  /// constructor taking that single argument, and an object without that interface makes the cast
  /// throw.
  /// </summary>
  class ListWrapper<T>
  {
    public List<T> GetObjects(ObjectBaseList objs)
    {
      List<T> list = new List<T>();

      foreach (DBObject obj in objs)
      {
        IElementWithProperties row = (IElementWithProperties)obj;
        T t = (T)Activator.CreateInstance(typeof(T), new object[] { row });

        list.Add(t);
      }
      return list;
    }

  }

}
