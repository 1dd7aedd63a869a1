/*
 * Colours schedule grid cells by the state of each row object and decides which commands are shown
 * and enabled. The cell handler reads the row through dynamic binding and matches column names.
 * Later checks on the same column replace earlier colours. Status enables two report commands
 * unconditionally and shows other commands in its namespace only while the grid has focus.
 */
using System;
using Calculation;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {
        private void grid_GetCellTagEvent(object sender, CellTagEventArgs e)
        {
            // Dynamic binding resolves properties such as KolvoInPartia at runtime, so a row type
            // lacking them throws when the cell is painted.
            dynamic o = e.Object;
            if (e.CellTag.ColumnName == "CompletedKolvo.O")
            {
                if (o.KolvoInPartia < o.CompletedKolvo)
                    e.CellTag.BackColor = ControlPaint.Dark(ProizvodstvoPlugin.Instance.Options.СompletedColor);
            }

            if (e.CellTag.ColumnName == "RabMesto.O" && (e.Object as ObjectBase).ParentObjId != 0)
            {
                e.CellTag.BackColor = Color.CadetBlue;
            }

            // A CompletedPrev of -1 skips this orange check entirely.
            if (e.CellTag.ColumnName == "ItemApplied.O" && !(e.Object as ObjectBase).ReadOnly &&
                o.CompletedPrev != -1 && o.CompletedPrev < o.Kolvo)
                e.CellTag.BackColor = Color.Orange;

            if (e.CellTag.ColumnName == "ItemApplied.O" && ((e.Object as ObjectBase).IsChanged ||
                                                            (e.Object as ObjectBase).IsNew))
                e.CellTag.BackColor = Color.Yellow;

            // Checked last, so an applied row shows blue even when it is also changed, new or
            // short.
            if (e.CellTag.ColumnName == "ItemApplied.O" && o.ItemApplied)
            {
                e.CellTag.BackColor = Color.DeepSkyBlue;
            }
        }

        public override bool Status(Command sender)
        {
            switch (sender.CommandName)
            {
                case "PTableView.CreateDocDayPlanes":
                    sender.Visible = true;
                    sender.Enabled = true;
                    return true;
                case "PTableView.CreateUchastokReport":
                    sender.Visible = true;
                    sender.Enabled = true;
                    return true;
                default:
                    // Only Visible is set here, so Enabled keeps whatever value it already had.
                    if (sender.CommandName.StartsWith("PTableView."))
                    {
                        sender.Visible = grid.ContainsFocus;
                        return true;
                    }
                    break;
            }

            // False tells the caller this control does not handle the command.
            return false;
        }
    }
}
