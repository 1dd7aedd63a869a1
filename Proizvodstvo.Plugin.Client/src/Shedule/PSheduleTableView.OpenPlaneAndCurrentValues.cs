/*
 * Supports a schedule table control. Its commands act on a working row set, which is the checked
 * grid rows or, if none are checked, the selected rows. It can open the parent plans of those rows
 * and mark as checked the grid rows that match a condition. It also lists the context menu
 * commands the view accepts and exposes the current date, shift, master and section taken from the
 * table's current row.
 */
using Calculation.Database;
using Calculation.Interfaces;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using Proizvodstvo.Plugin.Server;
using Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Shedule
{
	public partial class PSheduleTableView:Calculation.Controls.IxsafenUserControl
    {
        /// <summary>
        /// Replaces the tree's checked set with every row of grid.RowSource that satisfies pr, so
        /// rows that fail it end up unchecked; a RowSource that is not a List&lt;DBObject&gt; makes
        /// the cast throw.
        /// </summary>
        private void Check(Predicate<ObjectBase> pr)
        {
            var c = new DBObjectList();
            foreach (dynamic t in (List<DBObject>)grid.RowSource)
            {
                if (pr(t)) c.Add(t);
            }
            grid.Tree.Checked = c;
        }

        public void Execute_OpenPlane()
        {
            // Only rows with a nonzero ParentObjId count, and Distinct keeps each parent once.
            var rq = Rows.Where(x => (x as Row).ParentObjId != 0).Select(x => (x as Row).ParentObject).Distinct().ToList();
            // Several parents are wrapped in one in-memory, read-only group row that links to each
            // of them; a single parent opens directly, and none opens nothing.
            if (rq.Count > 1)
            {
                var g = Part.GetChapter("DocDayPlaneGroup").CreateObject() as Row;
                g.SetFlag(ObjectFlags.Memory);
                foreach (dynamic q in rq)
                {
                    g.AddLink(q);
                }
                g.ReadOnly = true;
                API.Open(g);
            }
            else if (rq.Count == 1)
                API.Open(rq[0]);
        }

        public override bool CanShowInContextMenu(ICommand sender)
        {
            switch (sender.CommandName)
            {
                // Each listed command is shown; any other command defers to the base class.
                case "PTableView.ReplaceMaterial": return true;
                case "PTableView.HaveMaterial": return true;
                case "PTableView.NotHaveMaterial": return true;
                case "PTableView.Planes": return true;
                case "PTableView.SplitTime": return true;
                case "PTableView.Checking": return true;
                case "PTableView.Check.Today": return true;
                case "PTableView.Check.CreatedToday": return true;
                case "PTableView.Check.NotFinished": return true;
                case "PTableView.CreateDocDayPlanes": return true;
                case "PTableView.RemoveFromPlane": return true;
                case "PTableView.CreateUchastokReport": return true;
                case "PTableView.OpenPlane": return true;
                case "PTableView.ZakazCompliting": return true;
                case "PTableView.PShedulleRabMestaReport": return true;
                case "PTableView.ReplaceRabMesto": return true;
				case "PTableView.ReplaceRabMestoInOper": return true;
            }

            return base.CanShowInContextMenu(sender);
        }


        ObjectBaseList Rows
        {
            get
            {
                ObjectBaseList v = new ObjectBaseList();
                // Any checked row makes the selection ignored entirely.
                if (grid.Grid.Grid.Checked.Count > 0) v.AddRange(grid.Grid.Grid.Checked);
                else v.AddRange(grid.Selected);

                return v;
            }
        }

        DateTime CurrentDate { get { return IxsafenDateTime.CurrentTime.Date; } }
        int CurrentSmena { get { return tableView.Row.Smena; } }
		Row CurrentMaster { get { return tableView.Row.Master; } }

		Row CurrentUchastok
		{
			get
			{
				dynamic row = sd.PSchedule.Row;
				// Returns Podrazd only when its chapter type is "Uchastok"; a null or other
				// subdivision gives null.
				if(row.Podrazd != null)
				{
					var podrazd = row.Podrazd;
					var type = ((BaseChapter)(podrazd as Row).ChapterElement).Type;
					if(type == "Uchastok")
						return podrazd as Row;
				}
				return null;
			}
		}
	}
}
