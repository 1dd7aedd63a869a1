/*
 * Builds summary views over production rows. GetSvodn hands off to CreateLinks, which walks each
 * source row's link tree through GetLinks1. Quantities multiply down each level and are summed per
 * child product, and only links matching the requested SvodnType are kept on a new Izdelie-chapter
 * row. CreatePodrazquadeDor expands a summary row's items into one object per operation, tagged
 * with workplace, section and material, and passes them grouped by section to API.CreateComplect.
 * GroupLinks uses SvodnLinksComparer to put equal links next to each other and merges each run
 * into one copied link with summed quantities or times.
 */
using Calculation.Database;
using Service;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client
{
  public class SvodnViews
  {
    /// <summary>
    /// counts, when given, must hold one multiplier per entry of rows, matched by index.
    /// </summary>
    public static ObjectBase GetSvodn(ObjectBaseList rows, SvodnType type, List<double> counts = null)
    {
      return CreateLinks(rows, type, counts);
    }

    /// <summary>
    /// Creates one object in ch per operation of each item linked from SvodnRow and fills it from
    /// the operation's first RabMestoNorma link. It then groups the objects by section and passes
    /// one group per section, each paired with mainRow, to API.CreateComplect.
    /// </summary>
    public static void CreatePodrazquadeDor(Row mainRow, Row SvodnRow, BaseChapter ch)
    {
      LinkList Links = new LinkList();
      ObjectBaseList rows = new ObjectBaseList();
      foreach (Calculation.Database.Link link in SvodnRow.OwnLinks)
      {
        dynamic StepRow = link.ChildRow;
        LinkList links = (link.ChildRow as Row).OwnLinks.FindChapterLinks("Oper");
        foreach (Calculation.Database.Link link2 in links)
        {
          dynamic row = ch.CreateObject();
          row.Zakaz = StepRow.ParentObject;
          row.Izdelie = StepRow;
          // Kolvo comes from the summary link, not the operation link, so every operation of an
          // item gets the item's summary quantity.
          row.Kolvo = ((dynamic)link).Kolvo;
          var oper = link2.ChildRow as Row;
          row.Oper = oper;
          row.NomerOper = ((dynamic)oper).NomerOper;
          // Only the first RabMestoNorma link is used; with none, RabMesto, Uchastok and Material
          // stay unset.
          Calculation.Database.Link RM = oper.OwnLinks.FindChapterLinks("RabMestoNorma").First as Calculation.Database.Link;
          if (RM != null)
          {
            Row ms = ((dynamic)RM.ChildRow).RabMesto;
            row.RabMesto = ms;
            if (ms != null)
            {
              Row out1 = ((dynamic)ms).Uchastok;
              row.Uchastok = out1;
              if (out1 != null && ((dynamic)out1).Name == "Заготовительный")
              {
                // For the Заготовительный section the material is the first MaterOsn link's child,
                // falling back to the first AllPocup link's child.
                var out2 = (StepRow as Row).OwnLinks.FindChapterLinks("MaterOsn").First as Calculation.Database.Link ??
                           (StepRow as Row).OwnLinks.FindChapterLinks("AllPocup").First as Calculation.Database.Link;
                if (out2 != null)
                {
                  row.Material = out2.ChildRow;
                }
              }
            }
          }

          rows.Add(row);
        }
      }

      List<Point> Links2 = new List<Point>();
      // GroupBy keeps the order of first appearance, so sorting by section name first makes the
      // groups come out in name order. Rows with no section sort first under the empty name and
      // form their own null-key group.
      var rg = rows.OrderBy(x => ((dynamic)x).Uchastok != null ? ((dynamic)x).Uchastok.Name : "").GroupBy(x => ((dynamic)x).Uchastok)
        .Select(ug => new { Uchastok = ug.Key, Rows = ug });
      List<object[]> lg = new List<object[]>();

      ObjectBaseList rowsg = new ObjectBaseList();
      foreach (var g in rg)
      {
        var vkey = g.Uchastok;
        DBObjectList rows2 = new DBObjectList();
        foreach (var t in g.Rows)
        {
          rows2.Add(t);
        }

        // The Заготовительный group is moved to the front; the other groups keep name order.
        if (g.Uchastok != null && g.Uchastok.Name == "Заготовительный")
          lg.Insert(0, new object[] {rows2, vkey});
        else
          lg.Add(new object[] {rows2, vkey});
        // mainRow is added once per group, so rowsg and lg have equal length and line up by index.
        rowsg.Add(mainRow);
      }

      API.CreateComplect("План на месяц по участкам", null, rowsg, lg, new[] {"DocReport.MonthPlane"}, false, true);
    }

    /// <summary>
    /// Sums the link tree of every source row into GrLinks, keyed by child ProductId. Only links
    /// whose child chapter matches type are then attached to a new row of the Izdelie chapter; a
    /// SvodnType value not checked here keeps all links.
    /// </summary>
    private static ObjectBase CreateLinks(ObjectBaseList rows, SvodnType type, List<double> counts = null)
    {
      var chapter = Part.ActivePart.FindChapter(GuidHelper.Izdelie);
      var newrow = chapter.CreateObject() as Row;
      LinkList links = new LinkList();
      LinkList grouplinks = null;
      Dictionary<Guid, Link> ALinks = new Dictionary<Guid, Link>();
      Dictionary<Guid, Link> GrLinks = new Dictionary<Guid, Link>();
      for (int i = 0; i < rows.Count; i++)
      {
        Row row = rows[i] as Row;
        // Without counts, each source row counts once.
        double count = counts != null ? counts[i] : 1;
        GetLinks1(newrow, row, ALinks, GrLinks, count);
      }

      foreach (var kp in GrLinks)
      {
        var l = kp.Value;
        if (type == SvodnType.Material && !PConsts.IsMaterial(l.ChildChapter))
          continue;
        if (type == SvodnType.Pocup && !PConsts.IsPocup(l.ChildChapter))
          continue;
        if (type == SvodnType.Product && !PConsts.IsProduct(l.ChildChapter))
          continue;
        if (type == SvodnType.Oper && !PConsts.IsOper(l.ChildChapter))
          continue;
        newrow.AddLink(kp.Value);
      }

      return newrow;
    }

    /// <summary>
    /// Orders links by child chapter id. Within one chapter, operations are ordered by OperType
    /// value and then by Razryd as text, and other rows by ChildRowId. GroupLinks treats a zero
    /// result as the same group, so different operations with equal OperType and Razryd merge.
    /// </summary>
    public class SvodnLinksComparer : IComparer<DBObject>
    {
      public static int Compare(Link x, Link y)
      {
        var a = x;
        var b = y;
        {
          if (a.ChildChapter.ChapterId != b.ChildChapter.ChapterId)
            return a.ChildChapter.ChapterId.CompareTo(b.ChildChapter.ChapterId);
          else
          {
            if ((a.ChildChapter as Chapter).ChapterElement.ProductId == GuidHelper.Oper &&
                (b.ChildChapter as Chapter).ChapterElement.ProductId == GuidHelper.Oper)
            {
              var avalue = (a.ChildRow as IElementWithProperties).GetLinkValue("OperType");
              var bvalue = (b.ChildRow as IElementWithProperties).GetLinkValue("OperType");
              if (avalue != bvalue)
                return avalue.CompareTo(bvalue);
              else
              {
                var aval = Convert.ToString((a.ChildRow as Row)["Razryd"]);
                var bval = Convert.ToString((b.ChildRow as Row)["Razryd"]);
                return aval.CompareTo(bval);
              }
            }
            else
            {
              return a.ChildRowId.CompareTo(b.ChildRowId);
            }
          }
        }
      }

      public int Compare(DBObject x, DBObject y)
      {
        return Compare(x as Link, y as Link);
      }
    }

    /// <summary>
    /// Sorts a copy of links so that comparer-equal links are adjacent, then walks them once,
    /// starting a new copied link on SvodnRow at each change and summing into it. Operation links
    /// sum TSh scaled by the source row's KolIzd, and TPz unscaled. Other links sum Kolvo scaled by
    /// KolIzd, so Kolvo 2 with KolIzd 3 plus Kolvo 1 with no KolIzd gives 7.
    /// </summary>
    private static LinkList GroupLinks(Row SvodnRow, LinkList links, SvodnType type)
    {
      LinkList groupLinks = new LinkList();
      groupLinks.AddRange(links);
      groupLinks.Sort(new SvodnLinksComparer());
      LinkList bd = new LinkList();
      Link cl = null;
      Link l = null;
      for (int i = 0; i < groupLinks.Count; i++)
      {
        bool b1 = false;
        l = groupLinks[i] as Link;
        if (type == SvodnType.Material && !PConsts.IsMaterial(l.ChildChapter))
        {
          continue;
        }
        if (type == SvodnType.Pocup && !PConsts.IsPocup(l.ChildChapter))
        {
          continue;
        }
        if (type == SvodnType.Product && !PConsts.IsProduct(l.ChildChapter))
        {
          continue;
        }
        if (type == SvodnType.Oper && !PConsts.IsOper(l.ChildChapter))
        {
          continue;
        }

        // Because the list is sorted, comparing with the current group link is enough to detect a
        // new group.
        if (cl == null)
          b1 = true;
        else if (SvodnLinksComparer.Compare(l, cl) != 0)
          b1 = true;
        if (b1)
        {
          // The group link and its child row are new objects of the same runtime types, so the
          // sums below are written to the copies rather than to the source link or row.
          cl = Activator.CreateInstance(l.GetType()) as Link;
          cl.AutoLoad = false;
          cl.Row = SvodnRow;
          Row row = l.ChildRow.Chapter.CreateObject() as Row;
          row.AutoLoad = false;
          row.CopyDataFields(l.ChildRow);
          var lks = row.Links;

          cl.ChildRow = row;
          cl.CopyDataFields(l);
          bd.Add(cl);
        }

        if (((cl.ChildChapter as Chapter).ChapterElement.ProductId) == GuidHelper.Oper)
        {
          var newrow = cl.ChildRow as Row;
          var oldrow = l.ChildRow as Row;
          if (b1)
          {
            // CopyDataFields above also copied the first source's times, so they are zeroed before
            // the first addition to avoid counting it twice.
            newrow["Trud"] = 0;
            newrow["TSh"] = 0;
            newrow["TPz"] = 0;
          }

          var val1 = Convert.ToDouble(newrow["TSh"]);
          var val2 = Convert.ToDouble(oldrow["TSh"]);
          double ki = 1;
          if ((l.Row as Row)["KolIzd"] != null)
            ki = Convert.ToDouble((l.Row as Row)["KolIzd"]);
          newrow["TSh"] = val1 + val2 * ki;
          val2 = Convert.ToDouble(oldrow["TPz"]);
          newrow["TPz"] = Convert.ToDouble(newrow["TPz"]) + val2;
        }
        else
        {
          // Same reset for Kolvo, which CopyDataFields copied from the first link.
          if (b1)
            cl["Kolvo"] = 0;
          var val1 = Convert.ToDouble(cl["Kolvo"]);
          var val2 = Convert.ToDouble(l["Kolvo"]);
          double ki = 1;
          if ((l.Row as Row)["KolIzd"] != null)
            ki = Convert.ToDouble((l.Row as Row)["KolIzd"]);
          cl["Kolvo"] = val1 + val2 * ki;
        }
      }

      return bd;
    }

    /// <summary>
    /// Walks row's own links depth first, skipping children whose chapter Type is IzdPartia, and
    /// adds each child's quantity to one shared link per child ProductId in grouplink. Quantities
    /// multiply down the tree: with initialCount 2, a link Kolvo 3 gives 6, and a Kolvo 4 link
    /// below it gives 24. Every visited source link is also stored in link by ObjectId.
    /// </summary>
    private static void GetLinks1(Row svodnRow, Row row, Dictionary<Guid, Link> link, Dictionary<Guid, Link> grouplink,
      double initialCount)
    {
      foreach (Calculation.Database.Link link2 in row.OwnLinks)
      {
        if (link2.ChildRow.Chapter.Type == "IzdPartia")
          continue;
        var count = initialCount;
        var valuePr = Convert.ToDouble(link2["Kolvo"]);
        // A zero Kolvo acts as a multiplier of 1, passing the parent's count through.
        if (valuePr != 0)
          count = initialCount * valuePr;
        Link newlink = null;
        if (grouplink.ContainsKey(link2.ChildRow.ProductId))
        {
          newlink = grouplink[link2.ChildRow.ProductId];
        }
        else
        {
          // The first link seen for a product becomes its summary link. It has the same runtime
          // type and template, is owned by svodnRow, points at the original child row, and takes
          // the product id as its ObjectId.
          newlink = Activator.CreateInstance(link2.GetType()) as Link;

          newlink.LinkTemplate = link2.LinkTemplate;
          newlink.AutoLoad = false;
          newlink.Row = svodnRow;
          newlink.ChildRow = link2.ChildRow;
          newlink.ObjectId = link2.ChildRow.ProductId;
          grouplink[link2.ChildRow.ProductId] = newlink;
        }

        var value = Convert.ToDouble(newlink["Kolvo"]);
        newlink["Kolvo"] = value + count;

        link[link2.ObjectId] = link2;
        // Passing the scaled count makes each child's own links multiply by every quantity above
        // it.
        GetLinks1(svodnRow, link2.ChildRow as Row, link, grouplink, count);
      }
    }
  }
}
