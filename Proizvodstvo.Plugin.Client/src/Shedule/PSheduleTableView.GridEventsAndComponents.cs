/*
 * The view fills a schedule grid with rows that wrap operation times, colours each row by its
 * status and opens a card on double click. CreateTableItem builds a row from the table chapter and
 * calculates it, and GetSelectedOperTime reads the operation time back from the first selected
 * row. Row colours come from the plugin options each time the grid asks for a row's tag.
 */
using Calculation.Database;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner;
using Calculation.Controls.FormsDesigner.Controls;
using GanttChart;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {

         public POperTime GetSelectedOperTime()
         {
             // Returns null when nothing is selected, so callers must check the result.
             if (this.grid.Selected.Count == 0)
                 return null;
             // Only the first selected row is read, and any other selected rows are ignored.
             dynamic selected = this.grid.Selected[0];
             return (POperTime)selected.OperTime;
         }
        private Row CreateTableItem(POperTime time)
        {
            dynamic row = tableView.Chapter.CreateObject();
            // The row stores time.Row rather than the POperTime itself, and Calculate runs after
            // this so derived cells can use it.
            row.OperTime = time.Row;
            (row as Row).Calculate();
            return row;
        }
        public ShedullerGraphicForm Form
        {
            get { return form; }
            set
            {
                form = value;
            }
        }
        private void Grid_GetAllRowTagEvent(object sender, CellTagEventArgs e)
        {
            dynamic row = e.Object;
            if (row != null)
            {
                // Status 3 uses the completed colour, darkened when KolvoInPartia is below
                // CompletedKolvo, for example 10 against 12.
                if (row.OperStatus == 3)
                {
                    if (row.KolvoInPartia < row.CompletedKolvo)
                        e.RowTag.BackColor = ControlPaint.Dark(ProizvodstvoPlugin.Instance.Options.СompletedColor);
                    else
                        e.RowTag.BackColor = ProizvodstvoPlugin.Instance.Options.СompletedColor;
                }
                if (row.OperStatus == 2)
                    e.RowTag.BackColor = ProizvodstvoPlugin.Instance.Options.StartedColor;
                if (row.OperStatus == 1)
                    e.RowTag.BackColor = ProizvodstvoPlugin.Instance.Options.CalculatedColor;
                if (row.OperStatus == 4)
                    e.RowTag.BackColor = ProizvodstvoPlugin.Instance.Options.SettedColor;
                // This check comes last, so a row with no Oper gets the ProstoiStyle colour
                // whatever its status.
                if (row.Oper == null)
                    e.RowTag.BackColor = ProizvodstvoPlugin.Instance.Options.ProstoiStyle.Color;
            }
        }

        private void grid_GridMouseDoubleClick(object sender, MouseEventArgs e)//ДВОЙНОЙ КЛИК ПО ТАБЛИЦЕ
        {
            if (this.grid.Selected.Count > 0)
            {
                this.grid.Grid.Execute(new Command("OpenCard"));
            }
        }

        private void Grid_GetCustomCard(object sender, DBObjectEventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // The base class is disposed in every case, even when there are no components.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

    }
}
