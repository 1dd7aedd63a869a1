using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using Calculation;
using Service;
using Calculation.Database;
using Proizvodstvo.Enums;


using Proizvodstvo;
using Proizvodstvo.ObjectTypes;
using Calculation.Forms;
#if !FORD
using Proizvodstvo.Plugin.Client;
using Calculation.Controls;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraGrid;
using Proizvodstvo.Plugin.Client.Shedule;

namespace Proizvodstvo.Plugin.Client
{      
    public partial class Sheduler
    {
        #region Step1

        public void Step1(Calculation.Forms.Task task, ShedulerData sd, int level, List<PIzdPartia> izdelia)
        {

            // ЗАДАЧА 1 МАРТА - СТАВИМ ИЗДЕЛИЯМ СЛУЧАЙНЫЙ ЦВЕТ, ЕСЛИ ЦВЕТА В БД НЕТ
            Type b = typeof(System.Drawing.Color);
            List<System.Drawing.Color> cl = new List<System.Drawing.Color>();
            foreach (var p in b.GetProperties(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public))
            {
                System.Drawing.Color c1 = new System.Drawing.Color();
                object o = p.GetValue(c1);
                if (o is System.Drawing.Color)
                {
                    System.Drawing.Color c = (System.Drawing.Color)o;
                    if (c != System.Drawing.Color.Transparent)
                        cl.Add(c);
                }
            }

            Random r = new Random(DateTime.Now.Millisecond);
            for (int i = 0; i < izdelia.Count; i++)
            {
                PIzdPartia izd = izdelia[i];
                if (izd.SubZakaz != null && izd.PSubZakaz.IgnoreSubZakaz)
                    continue;
                var ix = izdelia[i].PIzdelie;
                if (ix.Color == 0)
                {
                    int r1 = r.Next(100, 250);
                    int r2 = r.Next(100, 250);
                    int r3 = r.Next(100, 250);
                    int rc = r.Next(0, 3);
                    switch (rc)
                    {
                        case 0:
                            r1 = r.Next(0, 150);
                            break;
                        case 1:
                            r2 = r.Next(0, 150);
                            break;
                        case 2:
                            r3 = r.Next(0, 150);
                            break;
                    }

                    ix.Color = (System.Drawing.Color.FromArgb(r1, r2, r3)).ToArgb();
                    
                }
            }




            Dictionary<Guid, POper> opers = new Dictionary<Guid, POper>();

            this.executableopers.Clear();
            
            
            foreach (KeyValuePair<Guid, PRabMesto> kv in this.SD.RabMesta)
            {
                if (!this.SO.Backward)
                kv.Value.Step1Last = this.SO.StartDate;
                else
                    kv.Value.Step1Last = this.SO.EndDate;
                kv.Value.LastAffected = null;
                kv.Value.SelOpers1.Clear();
            }
            Dictionary<Guid, int> Opers = new Dictionary<Guid, int>();

            for (int i = 0; i < izdelia.Count; i++)
            {

                PIzdPartia izd = izdelia[i];
                foreach (POper oper in izd.Opers)
                {

                  
                        if (this.SD.PSchedule != null && this.SD.PSchedule.GetCount1(oper) == -1 && !this.SO.CheckNotThisShedulleCompleted)
                        {


                        }
                        else
                        {


                            if (oper.KolvoForUse > 0)
                            {
                                if (oper.OperTimes.Count > 0)
                                {
                                    if (oper.KolvoCreated >= oper.Kolvo)
                                    {
                                        DateTime st = Strategy.GetOperTime(oper);
                                        //Операции у которых есть пред операция из другого партии учитываем, как выполненные
                                        //потом при создании новой партии из этой операции, пред операция будет считаться выполненной, 
                                        //  кроме как из этого задания а партии были уже созданы, таким операциям исправляем статус

                                        
                                           AddCompletedCount(oper.ParentOper.ObjectId, Guid.Empty, st, oper.KolvoCreated, false);
                                        
                                            AddCompletedCount(oper.ParentOper.ObjectId, izd.Row.ObjectId, st, oper.KolvoCreated, true);
                                        
                                    }
                                }
                            }
                            }
                        if ((this.SD.PSchedule == null) || (this.SD.PSchedule.GetCount1(oper) != -1))
                        {

                            bool add = true;
                            if ((this.SD.PSchedule != null) && (this.SD.PSchedule.Podrazd != null))
                            {
                                add = false;
                                Uchastok uch = oper.GetUchastok();
                                if (uch != null)
                                {
                                    if ((uch == this.SD.PSchedule.Podrazd) || (uch.Podrazd== this.SD.PSchedule.Podrazd))
                                    {
                                        add = true;
                                        
                                    }


                                }
                            }

                            if (oper.KolvoCreated >= oper.Kolvo)
                            {
                                add = false;
                            }

                            if (add)
                            {
                                opers[oper.Row.ObjectId] = oper;
                                this.executableopers[oper.Row.ObjectId] = oper;
                            }
                        }
                }
            }

            foreach (POper oper in opers.Values)
            {
                ProizvodstvoHandler.Instance.GetFullPrioritet(oper);
                oper.StartOnStep1 = DateTime.MaxValue;
                oper.StepCompleted = false;
                oper.InSelectedOpers = false;
            }

           

            int oldPrioritet = -1;

            double progress = 0;
            double totalCount = opers.Count;
            DeficitMode = SO.CheckMaterialsDeficit;
            task.ReportProgress((int)progress, "Расчет операций");
            GetSelRabMesta(opers.Values.ToList());

            while (opers.Count > 0)
            {

                PRabMesto firstRabMesto = Strategy.GetFirstRabMesto();
                if (firstRabMesto != null)
                {
                    POper oper = Strategy.GetCurrentOper(firstRabMesto);
                    if (oper != null)
                    {


                        PIzdPartia izd = oper.Partia;
                        DateTime start = oper.StartOnStep1;
                      
                        


                        DateTime startOriginal = start;
                        if (!SO.Backward)
                        {
                            if (start < this.SO.StartDate)
                                start = this.SO.StartDate;
                        }
                        else
                        {
                            if (start > this.SO.EndDate)
                                start = this.SO.EndDate;
                        }


                        DateTime end = this.CreateOperTimes(izd, oper, start, level, firstRabMesto.Row);

                        start = end;
                        oper.Step1RabMesta[firstRabMesto].End = start;
                        firstRabMesto.Step1Last = end;

                        firstRabMesto.RemoveSelOper(oper);

                        AfterFirstCalculateOper(firstRabMesto, oper, end);
                        bool closed = true;
                        foreach (KeyValuePair<PRabMesto, POper.Step1RabMestoClass> kv in oper.Step1RabMesta)
                        {
                            if (!kv.Value.Closed)
                            {
                                closed = false;
                                break;
                            }
                        }
                        if (closed)
                        {

                            start = end;
                            if (oper.OperTimes.Count > 0)
                            {
                                start = Strategy.GetOperTime(oper);
                            }


                            CheckMaterials(izd);
                           
                            if (Get_NextOper(oper) == Proizvodstvo.Enums.Enum_NextOper.Alternative)
                            {
                                if (!SO.CheckPrevCompleted)
                                {

                                        AddCompletedCount(oper.ParentOper.ObjectId, Guid.Empty, start,
                                            oper.PKolvoForUse,
                                            false);

                                    AddCompletedCount(oper.ParentOper.ObjectId, izd.Row.ObjectId, start,
                                        oper.PKolvoForUse,
                                        true);
                                }
                            }
                            else
                            {
                                foreach (POperTime p in oper.OperTimes)
                                {
                                    if (!SO.CheckPrevCompleted)
                                    {
                                            AddCompletedCount(oper.ParentOper.ObjectId, Guid.Empty, Strategy.GetOperTime(p),
                                                p.KolvoForUse,
                                                false);
                                        AddCompletedCount(oper.ParentOper.ObjectId, izd.Row.ObjectId, Strategy.GetOperTime(p),
                                            p.KolvoForUse,
                                            true);
                                    }

                                }

                            }


                            AddNextOpersToRabMesta(oper);

                        }
                       
                        if (closed)
                            opers.Remove(oper.Row.ObjectId);

                    }

                }
                else
                {
                    if (DeficitMode)
                    {
                        DeficitMode = false;
                        GetSelRabMesta(opers.Values.ToList());
                    }
                    else
                        break;
                }
            }

            sd.NotAffectedOpers = opers.Values.ToList();
            #region Если обратно - исправление дат

            if (this.SO.Backward)
            {
                bool update = false;

                foreach (PZakaz zakaz in sd.Zakazs)
                {
                    if (zakaz.EndBefore != IxsafenDateTime.MinValue)
                    {
                        DateTime rd =zakaz.GetRealEndDateTime(null);
                        DateTime rds = zakaz.GetRealStartDateTime(null);
                        if (zakaz.TempStartAfter == null)
                        {
                            if (rds != DateTime.MaxValue && rd != DateTime.MinValue)
                            {
                                if (rd < zakaz.EndBefore)
                                {
                                    zakaz.TempStartAfter = rds + (zakaz.EndBefore - rd) - new TimeSpan(1, 0, 0, 0);
                                    update = true;
                                }
                            }
                        }
                        else
                        {

                            TimeSpan ts = zakaz.EndBefore - rd;
                            int cnt = Math.Abs((int)ts.TotalDays);
                            if (rd < zakaz.EndBefore)
                            {
                                int cntpr = cnt/2;
                                if (cntpr > 0)
                                {

                                    zakaz.TempStartAfter += new TimeSpan(cntpr, 0, 0, 0);
                                    update = true;
                                }
                            }
                            else
                            {
                                int cntpr = cnt + 3;
                                zakaz.TempStartAfter -= new TimeSpan(cntpr, 0, 0, 0);
                                update = true;
                            }

                        }
                    }

                    foreach (PSubZakaz subzakaz in zakaz.SubZakazs.Values)
                    {
                        if (subzakaz.EndBefore != IxsafenDateTime.MinValue)
                        {
                            DateTime rd = zakaz.GetRealEndDateTime(subzakaz);
                            DateTime rds = zakaz.GetRealStartDateTime(subzakaz);
                            if (subzakaz.TempStartAfter == null)
                            {
                                if (rds != DateTime.MaxValue && rd != DateTime.MinValue && rd < subzakaz.EndBefore)
                                {
                                    subzakaz.TempStartAfter = rds + (subzakaz.EndBefore - rd) - new TimeSpan(1, 0, 0, 0);
                                    update = true;
                                }
                            }
                            else
                            {

                                TimeSpan ts = subzakaz.EndBefore - rd;
                                int cnt = Math.Abs((int)ts.TotalDays);
                                if (rd < subzakaz.EndBefore)
                                {
                                    int cntpr = cnt/2;
                                    if (cntpr > 0)
                                    {
                                        subzakaz.TempStartAfter += new TimeSpan(cntpr, 0, 0, 0);
                                        update = true;
                                    }

                                    
                                }
                                else
                                {
                                    int cntpr = cnt + 3;
                                    subzakaz.TempStartAfter -= new TimeSpan(cntpr, 0, 0, 0);
                                    update = true;
                                }

                            }
                        }


                    }
                }
                this.curStep1Count++;

              
                if (update)
                {
                    Shedule(task, sd, 1);
                }

            }
#endregion
        }

        private void CheckMaterials(PIzdPartia izd)
        {
            if (!SO.CheckMaterialsExist)
                return;
            if (partiasDict.ContainsKey(izd.Row.ObjectId))
                return;

           
            bool hasDeficit = false;

            if (this.SD.PSchedule != null)
            {
                ScheduleVirtualRow virtualrow = this.SD.PSchedule.FindVirtualRowByPartia(izd.Row);
                if (virtualrow != null && virtualrow.HasDeficit)
                {
                    hasDeficit = true;
                }
            }

            if (!hasDeficit)
            {

                double holded_count = 0;


                DateTime resrce =
                    GetResource(izd.PZakaz.Row.ObjectId, izd.PZakaz.Row.ObjectId, 1, false,
                        out holded_count);

                if (resrce == DateTime.MaxValue)
                {
                    resrce =
                        GetResource(izd.PZakaz.Row.ObjectId, izd.Izdelie.ObjectId, 1, false,
                            out holded_count);
                    if (resrce == DateTime.MaxValue)
                    {
                        foreach (Link mat in izd.Materials)
                        {
                            double kolvo = ((dynamic)mat).Kolvo;
                            if (kolvo > 0)
                            {
                                holded_count = 0;
                                resrce =
                                    GetResource(izd.PZakaz.Row.ObjectId, mat.ChildRow.ProductId, kolvo, true,
                                        out holded_count);
                                if (resrce == DateTime.MaxValue)
                                {
                                    // Нет такого материала 
                                    double deficit = kolvo - holded_count;
                                    hasDeficit = true;
                                    ((dynamic)mat).Deficit = deficit;
                                }

                            }
                        }
                    }
                }


            }


            izd.HasDeficit = hasDeficit;
            partiasDict[izd.Row.ObjectId] = izd;
        }
        #endregion
        private DateTime firstRabMestoTime = DateTime.MaxValue;

        private Dictionary<PRabMesto, List<SomeRabMestoClass>> waitDictionary = new Dictionary<PRabMesto, List<SomeRabMestoClass>>();

        private Dictionary<Guid, POper> executableopers = new Dictionary<Guid, POper>();

        internal bool DeficitMode = true;


        #region Constructors

        public Sheduler()
        {



        }
        public Sheduler(ShedulerData sd, ShedulerOptions so)
        {
            SD = sd;
            SO = so;
        }
#endregion


        public bool NeedUpdateMaterials
        {
            get
            {
                return updateMaterials;
            }
            set
            {
                updateMaterials = value;
            }
        }

        public ShedulerStrategy Strategy { get => strategy; set => strategy = value; }

        int MaxStep1Count = 10;
        int curStep1Count = 0;
        private bool updateMaterials = false;

        #region SO
        internal ShedulerOptions SO = null;
        #endregion

        private Dictionary<Guid, Dictionary<Guid, List<ResourceCount>>> resources = new Dictionary<Guid, Dictionary<Guid, List<ResourceCount>>>();

        private Dictionary<Guid, PIzdPartia> partiasDict = new Dictionary<Guid, PIzdPartia>();

        private Dictionary<Guid, List<CreatedCount>> endTimes = new Dictionary<Guid, List<CreatedCount>>();

        private Dictionary<Guid, List<CreatedCount>> endTimesPartia = new Dictionary<Guid, List<CreatedCount>>();

        public void UpdateMaterials()
        {
            NeedUpdateMaterials = true;
            if (this.SO == null)
            {
                ShedulerOptions SO = ShedulerData.LoadOptions();
                SO.StartDate = IxsafenDateTime.CurrentTime;
                this.SO = SO;
            }


            this.SO.LoadMaterials = true;
            this.SO.CheckMaterialsExist = false;
            
            if (SD != null && this.SD.PSchedule != null)
            {
                PShedulle psh = this.SD.PSchedule;
                psh.Load1(this);
                this.SD = psh.SD;
            }
            if (SD == null)
            {
                ShedulerData SD = this.GetZakazs(true, true, this.SO.StartDate, IxsafenDateTime.MaxTime);
                this.SD = SD;
            }

        }

        public void Shedule()
        {
            Calculation.Database.Service.DBMessagesService.Lock(true);
            try
            {
                if (this.SO == null)
                {
                    ShedulerOptions options = ShedulerData.LoadOptions();
                    options.StartDate = IxsafenDateTime.CurrentTime;
                    options.EndDate = IxsafenDateTime.MaxTime;
                    this.SO = options;
                }

                if (SD != null && this.SD.PSchedule != null)
                {
                    PShedulle psh = this.SD.PSchedule;
                    psh.Load1(this);
                    this.SD = psh.SD;
                }
                if (SD == null)
                {
                    ShedulerData data = this.GetZakazs(true, true, this.SO.StartDate, IxsafenDateTime.MaxTime);
                    this.SD = data;
                    this.SD.InternalData = true;
                }
                else
                {
                    this.SD.InternalData = false;
                }
                SD.SO = SO;
                if (this.task == null)
                    this.task = new Calculation.Forms.Task(true);
                Shedule(this.task, SD, 0);
                AfterShedulle();
                SD.DBCache.ContentObjectRow.Save(false);
                SD.Save();
            }
            finally
            {
                Calculation.Database.Service.DBMessagesService.Unlock();
                if (SD != null && SD.InternalData)
                {
                    SD.Dispose();
                    SD = null;
                }
            }
        }

        public void Shedule(ShedullerGraphicForm oldform, bool showDialog)
        {
            Calculation.Database.API.ClearEvents(NotFoundOpers);
            Calculation.Database.API.ClearEvents(NotResources);
            Calculation.Database.API.ClearEvents(NotTime);

            ShedulerOptions SO = this.SO;
            DialogResult dr = DialogResult.OK;
            if (showDialog)
            {
                SheduleMasterDialog smd = new SheduleMasterDialog(this, this.SO);
                dr = smd.ShowDialog(ServiceManager.Instance.MainForm);
                SO = smd.Options;
            }
            if (dr == DialogResult.OK)
            {
                if (oldform != null)
                {
                    // Очищаем данные о предыдущей отрисовке графика, чтобы уборщик мусора удалил все объекты из памяти
                    oldform.sd = null;
                    oldform.Close();
                }

                bool noTask = oldform != null;
                Calculation.Forms.Task task = TaskForm.AddTask("Расчет расписания", false);
                task.DoWork += new DoWorkEventHandler(task_DoWork);
                task.TaskCompleted += new RunWorkerCompletedEventHandler(task_TaskCompleted);
                task.StartTask(new object[] { SO, noTask });

            }
        }
        private void BeforeShedulle()
        {


            if (SD.PSchedule != null)
            {
                this.SD.PSchedule.UpdateRowsTimeStart();
            }

            foreach (PZakaz zakaz in SD.Zakazs)
            {
                zakaz.BeforeShedulle();
                foreach (PIzdelie izd in zakaz.Izdelia)
                {

                    izd.BeforeShedulle();
                    foreach (POper oper in izd.Opers)
                    {
                        oper.BeforeShedulle();
                    }
                    foreach (PIzdPartia izdp in izd.Partias)
                    {
                        izdp.BeforeShedulle();
                        foreach(POper po in izdp.Opers)
                        {
                            po.BeforeShedulle();
                        }
                    }
                }
            }
            foreach (PRabMesto rm in SD.RabMesta.Values)
            {
                rm.BeforeShedulle();
               
            }
        }

        private void AfterShedulle()
        {
            foreach (PZakaz zakaz in SD.Zakazs)
            {
                zakaz.AfterShedulle();
                foreach (PIzdelie izd in zakaz.Izdelia)
                {

                    izd.AfterShedulle();
                    foreach (POper oper in izd.Opers)
                    {
                        oper.AfterShedulle();
                    }
                    foreach (PIzdPartia izdp in izd.Partias)
                    {
                        izdp.AfterShedulle();
                        foreach (POper po in izdp.Opers)
                        {
                            po.AfterShedulle();
                        }
                    }
                }
            }
            foreach (PRabMesto rm in SD.RabMesta.Values)
            {
                rm.AfterShedulle();
            }
        }
        
        
#region ТАСК
        private void task_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Calculation.Forms.Task task = Calculation.Forms.Task.GetTask(sender);
                SO = (e.Argument as Array).GetValue(0) as ShedulerOptions;
                bool noTask = (bool)(e.Argument as Array).GetValue(1);
                this.task = task;
                if (!noTask)
                {
                    if (this.SD != null && this.SD.PSchedule != null)
                    {
                        PShedulle psh = this.SD.PSchedule;
                        psh.Load1(this);
                        this.SD = psh.SD;
                    }
                }
                if (SD == null)
                {
                    ShedulerData SD = this.GetZakazs(true, true, this.SO.StartDate, IxsafenDateTime.MaxTime);
                    this.SD = SD;
                }
                SD.SO = SO;
                task.ReportProgress(10, "Начало расчета");
                BeforeShedulle();
                Shedule(task, SD, 0);
                AfterShedulle();
                e.Result = SD;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }


#endregion
#region ГЕТ

        public static ShedulerData GetZakazs1(bool active, bool recalc, DateTime from, DateTime to,
            ObjectBaseList zakazs = null, Row shedule = null)
        {
            Sheduler s = new Sheduler(new ShedulerData(), new ShedulerOptions());
            return s.GetZakazs(active, recalc, from, to, zakazs, shedule);
        }
#endregion
    }
}
#endif
