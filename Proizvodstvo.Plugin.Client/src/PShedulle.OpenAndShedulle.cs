/*
 * Removes plan rows, saves virtual operation-time rows and opens or runs the scheduler for this
 * schedule. RemoveDocPlaneRow takes a row out of DocPlaneRows and out of its parent day-plan row,
 * then deletes it from the cache. SaveOperTimes stores flagged rows from virtualOperTimes as one
 * compressed binary property. Open and Shedulle both call LoadOptions before building a Sheduler
 * from SD and SO.
 */
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Service;
using PartNamespace2;
using Proizvodstvo.Plugin.Client.Shedule;
using Service;
using System;
using System.Collections.Generic;

namespace Proizvodstvo.Plugin.Client
{
    public partial class PShedulle : DBW_Schedule 
    {
        /// <summary>
        /// Удаляет строку из списка строк плана для данного документа и удаляет её из кэша
        /// </summary>
        /// <param name="row"></param>
        public void RemoveDocPlaneRow(Calculation.Database.Row row, bool checkExisting = true)
        {

            // Only rows without the ExternalObject flag are logged, with a stack trace showing
            // which caller removed them.
            if(!row.FlagExist(ObjectFlags.ExternalObject))
            {
                LogManager.Add("====================================================");
                LogManager.Add("RowRemoveDocPlaneRow " + row.GetFullCaption());
                LogManager.Add(Environment.StackTrace);

            }


            if (DocPlaneRows.Contains(row)) DocPlaneRows.Remove(row);

            // The parent day plan is found by ParentObjId; if it does not hold the row, the row
            // leaves DocPlaneRows but stays subscribed and cached.
            Calculation.Database.Row dayPlaneRow = FindDocDayPlane(row.ParentObjId);
            if ((dayPlaneRow != null) && dayPlaneRow.ChildRows.Contains(row))
            {
                // Unsubscribing first keeps r_Changed from firing for a row that is no longer in
                // the plan.
                row.Changed -= this.r_Changed;  //  Отписка события 
                dayPlaneRow.RemoveChildRow(row);
                SD.DBCache.DeleteObject(row);
            }
        }

        public void SaveOperTimes()
        {
            ObjectBaseList rows = new ObjectBaseList();

            foreach (POperTime endTime in virtualOperTimes.Values)
            {
                // Only rows flagged ExternalObject are saved; all others are skipped.
                if (endTime.Row.FlagExist(ObjectFlags.ExternalObject)) rows.Add(endTime.Row);
            }

            IxsafenStream stream = new IxsafenStream();
            SerializeHelper.Save(stream, rows);
            BinaryProperty prop = new BinaryProperty { Name = "VirtualOperTimes", Parent = this.Row, DataValue = Compress.CompressStream(stream) };
            DatabaseHelper.Connector.SaveProperty(prop);
        }

        public void Open()
        {
            Wait.ShowWaitForm();

            try
            {
                LoadOptions();
                
                // Material checks are switched off after LoadOptions, so the loaded options cannot
                // turn them back on for this open.
                SO.CheckMaterialsExist = false;
                SO.CheckMaterialsDeficit = false;


                Sheduler sheduler = new Sheduler(SD, SO);

                Load1(sheduler);


                ShedullerGraphicForm.Open(SD, SO);

            }
            finally
            {
                // The finally block hides the wait form even when loading throws.
                Wait.HideWaitForm();
            }
        }

       
        public void Shedulle()
        {

            LoadOptions();

            // This local ShedulerData shadows the SD that Open uses, so scheduling starts from
            // fresh data.
            ShedulerData SD = new ShedulerData();
            SD.PSchedule = this;


            Sheduler sheduler = new Sheduler(SD, SO);
            sheduler.Shedule(null, true);

        }
    }
}
