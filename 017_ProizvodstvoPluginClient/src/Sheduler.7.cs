using System;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Calculation.DataBaseTables;
using BaseControls;
using Calculation.DataBaseTables.Part_1;
using Feature.Filter;
using Calculation.DataBaseTables.Part_2;
using Calculation.DataBaseTables.Part_3;
using Calculation.DataBaseTables.Part_Sklad;
using Calculation.Jurnal;
using Feature;
using Feature.Interface;
using Calculation.DataBaseTables.Part_13;
using Calculation.DataBaseTables.Part_4;
using Calculation.Documents;
using Tree;
using Calculation.DataBaseTables.Part_9;
using Calculation.DataBaseTables.Part_17;
using Calculation.Documents.Bank;
using Calculation.Documents.Buh;
using Calculation.Documents.Support;
using Calculation.DataBaseTables.Part_2_3_4_5;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using Service;
using Calculation.DataBaseTables.Part_29;
using Proizvodstvo.Plugin.Server;
using Calculation.DataBaseTables.Services;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using GanttChart;
using DevExpress.XtraGrid.Registrator;
using System.Linq.Expressions;
using C1Plugin.Client;
using DevExpress.XtraEditors;
using static Calculation.Classes.ChartColorScheme;
using DevExpress.XtraEditors.Repository;

namespace Proizvodstvo.Plugin.Client
{
    public partial class Sheduler
    {
        void GetStartEnd(Row row, ref DateTime from, ref DateTime to)
        {
            foreach (dynamic d in row.OwnLinks.FindChapterLinks("OperTime"))
                if (d.ChildRow != null)
                {
                    if (d.ChildRow.TimeStart != Service.IxsafenDateTime.MinValue)
                    {
                        if (d.ChildRow.TimeStart < from) from = d.ChildRow.TimeStart;
                    }
                    if (d.ChildRow.TimeEnd != Service.IxsafenDateTime.MaxTime)
                    {
                        if (d.ChildRow.TimeEnd > to) to = d.ChildRow.TimeEnd;
                    }
                }
        }
    }
}
