/*
 * A grid of coefficients for one content row, with two commands: replace a coefficient with a
 * row-owned copy, or drop that copy to restore its parent. Execute swaps the coefficient in
 * Object's child rows and Coefficients list, refreshes the grid through View's tree handler, then
 * reselects the affected coefficient. Status enables a command only for a single selected
 * Coefficient, chosen by whether its ParentObjId equals Object.BaseRow.Id. Object and View must be
 * assigned before any command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Database;
using Calculation.BaseControls;

namespace Calculation.Controls.RowEditor
{
    class CoefCardViewGrid : IxsafenDataGridView
    {
        /// <summary>
        /// Row whose child rows and Coefficients list the commands edit; BaseRow.Id decides which
        /// coefficients belong to it.
        /// </summary>
        internal ContentObjectRow Object;
        internal CoefsObjectView View;

        public CoefCardViewGrid()
            : base()
        {
            InsertCommand("AddLink", "Заменить коэффициент", ImageLoader.LoadImage("pawn_new.png"), "Add");
            InsertCommand("RemoveLink", "Удалить замену", ImageLoader.LoadImage("pawn_delete.png"), "Add");

            //создаем обязательную для этого грида фильтрацию
            Grid.FilterName = "CoefCardViewGrid";
        }

        public override bool Execute(Command sender)
        {
            switch (sender.CommandName)
            {
                case "AddLink":
                    {
                        // Status enables AddLink only when exactly one Coefficient is selected, so
                        // index 0 is the target.
                        Coefficient coef = Grid.Selected[0] as Coefficient;
                        Coefficient newCoef = Object.CreateCoefWrapper(coef);
                        Object.AddChildRow(newCoef);

                        // Removing then adding keeps Coefficients the same length, with the new
                        // coefficient standing in for the old one.
                        Object.Coefficients.Remove(coef);
                        Object.Coefficients.Add(newCoef);

                        // The grid is rebuilt from the tree's current node, so the selection must
                        // be set afterwards or it would be lost.
                        View.koefTree_AfterSelect(null, new IxsafenTreeViewEventArgs(View.koefTree.SelectedNode));
                        DBObjectList list = new DBObjectList();
                        list.Add(newCoef);
                        Grid.Selected = list;
                        if (Grid.Selected.Count > 0)
                            Grid.ScrollToNode(Grid.SelectedRows[0]);
                        UpdateStatus();
                        return true;
                    }
                case "RemoveLink":
                    {
                        Coefficient newCoef = Grid.Selected[0] as Coefficient;
                        // Only a coefficient this row owns is undone; otherwise nothing changes
                        // and just its parent is reselected.
                        if (Object.ChildRows.Contains(newCoef))
                        {
                            Object.RemoveChildRow(newCoef);

                            Object.Coefficients.Remove(newCoef);
                            Object.Coefficients.Add(newCoef.Parent);

                            // Recorded through AddDeleted rather than just dropped from the lists.
                            Object.AddDeleted(newCoef);
                        }

                        View.koefTree_AfterSelect(null, new IxsafenTreeViewEventArgs(View.koefTree.SelectedNode));
                        DBObjectList list = new DBObjectList();
                        list.Add(newCoef.Parent);
                        Grid.Selected = list;
                        if (Grid.SelectedRows.Count > 0)
                            Grid.ScrollToNode(Grid.SelectedRows[0]);
                        UpdateStatus();
                        return true;
                    }
            }


            return base.Execute(sender);
        }

        public override bool Status(Command sender)
        {
            bool current = true;
            bool enable = true;

            switch (sender.CommandName)
            {
                case "AddLink":
                    {
                        // Enabled only for a coefficient not yet owned by this row; RemoveLink
                        // tests the opposite, so at most one of the two is ever enabled.
                        current = (Grid.Selected != null && Grid.Selected.Count == 1) && (Grid.Selected[0] is Coefficient) && (Grid.Selected[0] as Coefficient).ParentObjId != Object.BaseRow.Id;
                        break;
                    }
                case "RemoveLink":
                    {
                        current = (Grid.Selected != null && Grid.Selected.Count == 1) && (Grid.Selected[0] is Coefficient) && (Grid.Selected[0] as Coefficient).ParentObjId == Object.BaseRow.Id;
                        break;
                    }
                default:
                    return base.Status(sender);
            }
            sender.Enabled = current;
            // Both commands stay visible; only Enabled changes.
            sender.Visible = enable;
            return true;
        }
    }
}
