/*
 * Loads production orders and their OperTime records for the scheduler. LoadOperTimes builds one
 * parameterized query that ORs a placeholder per order id, adds a time-window filter when needed,
 * and loads the matching times as links. GetZakazs works the other way: it finds the distinct
 * parent ids of times inside a window and loads each as an order, logging and skipping those whose
 * chapter type is "Izdelie". The remaining methods either query active orders directly or pass the
 * full date span to a six-argument GetZakazs overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using Calculation.Database;
using Calculation.Service;
using Service;

namespace Proizvodstvo.Plugin.Client
{
	public partial class Sheduler
	{
		/// <summary>
		/// Builds one OperTime query for the given orders; with a schedule row, or with a range
		/// narrower than the full IxsafenDateTime span, only times inside [start, end] are returned.
		/// </summary>
		public LinkList LoadOperTimes(ObjectBaseList zakazs, DateTime start, DateTime end, Row shedule)
		{
			object[] ids = new object[zakazs.Count];
			string first = "";
			StringBuilder parents = new StringBuilder("(");

			// Each order adds one "?" and fills ids in the same order, so the placeholders and the
			// id parameters line up.
			for (int n = 0; n < zakazs.Count; n++)
			{
				ids[n] = zakazs[n].Id;
				if (n != 0)
				{
					parents.Append(" OR ");
				}

				parents.Append("Objects.ParentObjId = ?");
			}
			// With no orders the condition becomes "(1 = 0)", so the SQL stays valid and returns
			// no rows.
			if (zakazs.Count == 0)
			{
				parents.Append("1 = 0");
			}
			parents.Append(")");

			first = parents.ToString();

			Query q = null;

			if (shedule != null)
			{
				// Parameters must follow placeholder order, so the time values come before the ids
				// here. For two orders: [start, start, end, id1, id2].
				ArrayList pars = new ArrayList();
				pars.Add(start);
				pars.Add(start);
				pars.Add(end);
				pars.AddRange(ids);
				q = Query.Create(
					"SELECT * FROM Oper.OperTime WHERE (TimeStart >= ? OR TimeEnd >= ?) AND TimeEnd <= ? AND " +
					parents.ToString(), ObjectType.Price, pars.ToArray());
				q.LoadParents = false;
			}
			else
			{
				// A range covering the whole span needs no time filter, so only the ids are bound.
				if (start <= IxsafenDateTime.MinValue && end >= IxsafenDateTime.MaxTime)
				{
					ArrayList pars = new ArrayList();
					pars.AddRange(ids);
					q = Query.Create("SELECT * FROM Oper.OperTime WHERE  " + first, ObjectType.Price, pars.ToArray());
					q.LoadParents = false;
				}
				else
				{
					// Here the id list comes first in the SQL, so the ids come before the time
					// values.
					ArrayList pars = new ArrayList();
					pars.AddRange(ids);
					pars.Add(start);
					pars.Add(start);
					pars.Add(end);

					q = Query.Create("SELECT * FROM Oper.OperTime WHERE " + first + " AND (TimeStart >= ? OR TimeEnd >= ?) AND TimeEnd <= ? ",
						ObjectType.Price, pars.ToArray());
					q.LoadParents = false;
				}
			}

			LinkList times = DatabaseHelper.Connector.LoadLinks(q, IxsafenDateTime.MaxTime);

			return times;
		}

		private void LoadOperTimes1(Query q)
		{
			LinkList times = DatabaseHelper.Connector.LoadLinks(q, IxsafenDateTime.MaxTime);
		}

		private void LoadOperTimes2(Query q)
		{
			DataTable data = DatabaseHelper.Connector.LoadLinksData(q, IxsafenDateTime.MaxTime);
		}

		public ObjectBaseList GetZakazs(DateTime from, DateTime to)
		{
			// ParentObjId <> 0 leaves out times not attached to an order. ORDER BY TimeStart makes
			// ids collect in order of each order's earliest time.
			Query q = Query.Create("SELECT * FROM OperTime WHERE (TimeStart >= ? OR TimeEnd >= ?) AND TimeEnd <= ? AND ParentObjId <> ? ORDER BY TimeStart",
				ObjectType.Price, from, from, to, 0);

			q.LoadParents = false;

			ObjectBaseList operTimes = DatabaseHelper.Connector.LoadRows(q);
			List<int> ids = new List<int>();

			foreach (ObjectBase o in operTimes)
			{
				if (!ids.Contains(o.ParentObjId))
				{
					ids.Add(o.ParentObjId);
				}
			}

			ObjectBaseList zakazs = new ObjectBaseList();
			foreach (int n in ids)
			{
				// A null result from the load drops that id without any error.
				ObjectBase row = DatabaseHelper.Connector.LoadObject(n, typeof(ObjectBase), true, Part.GetChapter("Zakaz")) as ObjectBase;
				if (row != null)
				{
					if (row.Chapter.IChapter.Type == "Izdelie")
						LogManager.Add("GetZakazs Id = " + n.ToString() + "   " + row.Caption, false);
					else zakazs.Add(row);
				}
			}

			return zakazs;
		}

		public ObjectBaseList GetActiveZakazs()
		{
			Query q = Query.Create("SELECT * FROM Zakaz WHERE Active = ?",
				ObjectType.Price, true);

			return DatabaseHelper.Connector.LoadRows(q);
		}

		public ShedulerData GetActiveZakazs(bool recalc)
		{
			return GetZakazs(true, recalc, IxsafenDateTime.MinDataBaseValue, IxsafenDateTime.MaxTime, null, null);
		}

		public ShedulerData GetSelectedZakazs(ObjectBaseList zakazs, bool recalc)
		{
			return GetZakazs(false, recalc, IxsafenDateTime.MinDataBaseValue, IxsafenDateTime.MaxTime, zakazs, null);
		}
	}
}
