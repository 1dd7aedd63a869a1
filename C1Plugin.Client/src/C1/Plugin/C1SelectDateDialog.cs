/*
 * Shows a window that imports material prices from an external service into database objects and
 * logs each result. Execute or the refresh button calls RefreshData. RefreshData clears the log,
 * asks the connector for prices per object code within a date range, and hands each code's list to
 * RefreshMaterial. RefreshMaterial finds the object by code and drops repeated prices via
 * GetMaterials and MaterCenaComparer. For each remaining price it reuses or creates a dated
 * version, checks it out if needed, writes the price, saves and checks in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.BaseControls;
using Calculation.Database;
using DevExpress.XtraBars;
using Calculation.Interfaces;
using System.Collections;
using C1Common;

namespace C1.Plugin
{
    /// <summary>
    /// Диалог выбора даты обработки заказов. Говорит о выборе самых поздних цен на материалы
    /// </summary>
    public class C1SelectDateDialog : BaseControls.IxsafenForm
    {
        private IxsafenGroupControl alnezaHeader1;
        private IxsafenPanel ixsafenPanel1;
        private DateTimePicker dateTimePicker1;
        private DateTimePicker dateTimePicker2;
        private IxsafenLabel alnezaLabel2;
        private IxsafenLabel alnezaLabel1;
        private IxsafenButton bRefresh;
        private IxsafenPanel ixsafenPanel2;
        private EventsControl eventsControl1;
        private IxsafenTextBox tbIzdelie;
        private IxsafenLabel alnezaLabel3;
        private System.ComponentModel.IContainer components = null;

        public DateTimePicker DateTimePicker { get => dateTimePicker1; set => dateTimePicker1 = value; }

        /// <summary>
        /// The start date defaults to now; refreshes use only the date part of both pickers.
        /// </summary>
        public C1SelectDateDialog()
        {
            InitializeComponent();

            dateTimePicker1.Value = DateTime.Now;
        }

        /// <summary>
        /// An empty code field sends a null map, so RefreshData collects no object codes. Otherwise
        /// it sends a one-entry map keyed by the typed code, with an empty ObjectId. Both dates are
        /// cut to midnight, and all prices are requested.
        /// </summary>
        private void bRefresh_Click(object sender, EventArgs e)
        {
           Dictionary<string, CenaData> cd = null;
            if (tbIzdelie.Text != String.Empty)
            {
                cd = new Dictionary<string, CenaData>();
                CenaData data = new CenaData();
                data.Code = tbIzdelie.Text;
                data.ObjectId = Guid.Empty;
                cd[tbIzdelie.Text] = data;
            }

            RefreshData(cd, dateTimePicker1.Value.Date, dateTimePicker2.Value.Date, true);
        }

        // выполняем диалог
        public static void Execute(Dictionary<string, CenaData> cenaData, DateTime from, DateTime to, bool allPrices)
        {
            C1SelectDateDialog dlg = new C1SelectDateDialog();

            // Show does not block, so the window is already on screen when RefreshData starts
            // filling its log.
            dlg.Show();

            dlg.RefreshData(cenaData, from, to, allPrices);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        /// <summary>
        /// Each call starts with an empty log. Only the map's keys reach the service. For each
        /// returned code, the matching map entry is passed on, or null when the map lacks that
        /// code.
        /// </summary>
        public void RefreshData(Dictionary<string, CenaData> cenaData, DateTime from, DateTime to, bool allPrices)
        {
            eventsControl1.ClearEvents();
            C1Server service = C1Plugin.Instance.GetC1Connector();
            List<string> objectCodes = new List<string>();
            if (cenaData != null)
            {
                foreach (KeyValuePair<string, CenaData> pair in cenaData)
                {
                    objectCodes.Add(pair.Key);
                }
            }

            // The result maps an object code to its materials; the loop below walks the codes in
            // this result, not objectCodes.
            var materialsByObject = service.GetLastCena(objectCodes, from, to, allPrices);
            foreach (KeyValuePair<string, List<C1Material>> pair in materialsByObject)
            {
                CenaData data = null;
                if (cenaData != null && cenaData.ContainsKey(pair.Key)) data = cenaData[pair.Key];
                RefreshMaterial(pair.Key, pair.Value, data);
                eventsControl1.Refresh();
            }
        }

        /// <summary>
        /// Получить материалы, удалив все с одинаковыми ценами, кроме одной
        /// </summary>
        /// <param name="materials"></param>
        /// <returns></returns>
        private List<C1Material> GetMaterials(List<C1Material> materials)
        {
            List<C1Material> result = new List<C1Material>();
            // Sorting a copy leaves the caller's list in its original order.
            List<C1Material> materialsTemp = new List<C1Material>();
            materialsTemp.AddRange(materials);
            // Sorting puts equal prices next to each other with the latest date first, so keeping
            // the first of each run keeps the newest date for each price. Example: (10, 1 Mar),
            // (12, 1 Feb), (10, 1 Jan) sorts to (10, 1 Mar), (10, 1 Jan), (12, 1 Feb) and yields
            // (10, 1 Mar), (12, 1 Feb).
            materialsTemp.Sort(new MaterCenaComparer());

            result.Add(materialsTemp[0]);

            C1Material cenaPrevMaterail = materialsTemp[0];
            for (int i = 1; i < materialsTemp.Count; i++)
            {
                C1Material mater = materialsTemp[i];

                if (!(mater.Cena == cenaPrevMaterail.Cena))
                    result.Add(mater);

                cenaPrevMaterail = mater;
            }

            return result;
        }

        /// <summary>
        /// Обновление для одного материала
        /// </summary>
        /// <param name="code"></param>
        /// <param name="materials"></param>
        /// <param name="cd"></param>
        private void RefreshMaterial(string code, List<C1Material> materials, CenaData cd)
        {
            // Looks the object up by its Code property within the active part; when no object
            // matches, nothing is written or logged.
            ObjectBase obj = QueryCommands.GetBaseRow("Code", "qwer", PropertyType.Text, code, DataSchema.Instance.ActivePart.Id);
            if (obj != null)
            {
                // отфильтруем цены
                List<C1Material> _materials = GetMaterials(materials);

                // создаем версии и ставим цены
                foreach (C1Material material in _materials)
                {
                    // Each price is handled in its own try, so a failure is logged and the loop
                    // goes on with the next price.
                    try
                    {
                        bool isNew = true;
                        bool isEdit = false;
                        // проверяем, нет ли уже версии на эту дату
                        // если нет, то создаем новую версию
                        ObjectBase lastObj = QueryCommands.GetLastRow(obj.ProductId, obj.Chapter, material.Date);
                        // A version created on the same calendar day as the price is reused rather
                        // than adding a second version for that day.
                        if (lastObj != null && lastObj.CreationTime.Date == material.Date.Date)
                        {
                            // больше не будем создавать
                            isNew = false;
                        }
                        if (isNew)
                        {
                            // создаем версию
                            ObjectCreateOptions options = new ObjectCreateOptions(false, false, false);
                            options.Time = material.Date;
                            options.Edit = true;
                            lastObj = DatabaseHelper.Connector.CreateVersion(obj, options);
                            isEdit = true;
                        }
                        // A row whose UserId is not the current user's is checked out first; this
                        // also sets isEdit so the finally block checks it in.
                        if (lastObj.UserId != DatabaseHelper.Connector.CurrentUser.Id)
                        {
                            lastObj = DatabaseHelper.Connector.CheckOut(lastObj);
                            isEdit = true;
                        }
                        // Check-in sits in finally, so a version opened here is released even when
                        // setting or saving the price throws; isNew tells CheckIn whether the
                        // version was created in this pass.
                        try
                        {
                            ((lastObj as Row)).Chapter = obj.Chapter;
                            ObjectHelper.SetProperty(lastObj as Row, "Cena", material.Cena);

                            DatabaseHelper.Connector.SaveRow(lastObj);
                        }
                        finally
                        {
                            // выполняем операции с версией
                            if (isEdit)
                                DatabaseHelper.Connector.CheckIn(lastObj, isNew);
                        }

                        eventsControl1.CreateLogItem(new ImportEvent(String.Format("Объект {0} обновлен", obj.ToString()), EventResult.Sucessful));
                    }
                    catch (Exception e)
                    {
                        eventsControl1.CreateLogItem(new ImportEvent(String.Format("Ошибка при обновлении объекта {0} : {1}", obj.ToString(), e.Message), EventResult.Error));
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout top to bottom: a header, a panel holding both date pickers, the
        /// refresh button and the code field, and an event log that fills the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this.alnezaHeader1 = new IxsafenGroupControl();
            this.ixsafenPanel1 = new IxsafenPanel();
            this.tbIzdelie = new IxsafenTextBox();
            this.alnezaLabel3 = new IxsafenLabel();
            this.bRefresh = new IxsafenButton();
            this.alnezaLabel2 = new IxsafenLabel();
            this.alnezaLabel1 = new IxsafenLabel();
            this.dateTimePicker2 = new DateTimePicker();
            this.dateTimePicker1 = new DateTimePicker();
            this.ixsafenPanel2 = new IxsafenPanel();
            this.eventsControl1 = new EventsControl();
            ((System.ComponentModel.ISupportInitialize)(this.alnezaHeader1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.SuspendLayout();
            // 
            // alnezaHeader1
            // 
            this.alnezaHeader1.Dock = DockStyle.Top;
            this.alnezaHeader1.Location = new System.Drawing.Point(0, 0);
            this.alnezaHeader1.Name = "alnezaHeader1";
            this.alnezaHeader1.Size = new System.Drawing.Size(402, 32);
            this.alnezaHeader1.TabIndex = 2;
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.tbIzdelie);
            this.ixsafenPanel1.Controls.Add(this.alnezaLabel3);
            this.ixsafenPanel1.Controls.Add(this.bRefresh);
            this.ixsafenPanel1.Controls.Add(this.alnezaLabel2);
            this.ixsafenPanel1.Controls.Add(this.alnezaLabel1);
            this.ixsafenPanel1.Controls.Add(this.dateTimePicker2);
            this.ixsafenPanel1.Controls.Add(this.dateTimePicker1);
            this.ixsafenPanel1.Dock = DockStyle.Top;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 32);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(402, 75);
            this.ixsafenPanel1.TabIndex = 3;
            // 
            // tbIzdelie
            // 
            this.tbIzdelie.Location = new System.Drawing.Point(84, 47);
            this.tbIzdelie.Name = "tbIzdelie";
            this.tbIzdelie.Size = new System.Drawing.Size(100, 20);
            this.tbIzdelie.TabIndex = 6;
            this.tbIzdelie.Text = "01А000049";
            // 
            // alnezaLabel3
            // 
            this.alnezaLabel3.Location = new System.Drawing.Point(3, 50);
            this.alnezaLabel3.Name = "alnezaLabel3";
            this.alnezaLabel3.Size = new System.Drawing.Size(65, 13);
            this.alnezaLabel3.TabIndex = 5;
            this.alnezaLabel3.Text = "Код изделия";
            // 
            // bRefresh
            // 
            this.bRefresh.Location = new System.Drawing.Point(263, 15);
            this.bRefresh.Name = "bRefresh";
            this.bRefresh.Size = new System.Drawing.Size(90, 25);
            this.bRefresh.TabIndex = 4;
            this.bRefresh.Text = "Обновить";
            this.bRefresh.Click += new EventHandler(this.bRefresh_Click);
            // 
            // alnezaLabel2
            // 
            this.alnezaLabel2.Location = new System.Drawing.Point(3, 19);
            this.alnezaLabel2.Name = "alnezaLabel2";
            this.alnezaLabel2.Size = new System.Drawing.Size(7, 13);
            this.alnezaLabel2.TabIndex = 3;
            this.alnezaLabel2.Text = "C";
            // 
            // alnezaLabel1
            // 
            this.alnezaLabel1.Location = new System.Drawing.Point(123, 19);
            this.alnezaLabel1.Name = "alnezaLabel1";
            this.alnezaLabel1.Size = new System.Drawing.Size(13, 13);
            this.alnezaLabel1.TabIndex = 2;
            this.alnezaLabel1.Text = "По";
            // 
            // dateTimePicker2
            // 
            // Mono draws no days in a calendar of the picker's own font; it draws them in a drop-down's (menu) font.
            this.dateTimePicker2.CalendarFont = System.Drawing.SystemFonts.MenuFont;
            this.dateTimePicker2.Format = DateTimePickerFormat.Short;
            this.dateTimePicker2.Location = new System.Drawing.Point(154, 18);
            this.dateTimePicker2.Name = "dateTimePicker2";
            this.dateTimePicker2.Size = new System.Drawing.Size(91, 20);
            this.dateTimePicker2.TabIndex = 1;
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.CalendarFont = System.Drawing.SystemFonts.MenuFont;
            this.dateTimePicker1.Format = DateTimePickerFormat.Short;
            this.dateTimePicker1.Location = new System.Drawing.Point(26, 18);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(91, 20);
            this.dateTimePicker1.TabIndex = 0;
            // 
            // ixsafenPanel2
            // 
            this.ixsafenPanel2.Controls.Add(this.eventsControl1);
            this.ixsafenPanel2.Dock = DockStyle.Fill;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 107);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(402, 180);
            this.ixsafenPanel2.TabIndex = 4;
            // 
            // eventsControl1
            // 
            this.eventsControl1.Dock = DockStyle.Fill;
            this.eventsControl1.Location = new System.Drawing.Point(0, 0);
            this.eventsControl1.Name = "eventsControl1";
            this.eventsControl1.Size = new System.Drawing.Size(402, 180);
            this.eventsControl1.TabIndex = 0;
            // 
            // C1SelectDateDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(402, 287);
            this.Controls.Add(this.ixsafenPanel2);
            this.Controls.Add(this.ixsafenPanel1);
            this.Controls.Add(this.alnezaHeader1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "C1SelectDateDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.alnezaHeader1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            this.ixsafenPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ResumeLayout(false);
        }
    }

    // компаратор для материалов выбираем последние цены
    public class MaterCenaComparer : IComparer<C1Material>
    {
        #region IComparer<Material> Members

        /// <summary>
        /// Orders by price ascending and, for equal prices, by date descending; GetMaterials relies
        /// on this to keep the newest entry per price.
        /// </summary>
        public int Compare(C1Material x, C1Material y)
        {
            int cmp = x.Cena.CompareTo(y.Cena);
            if (cmp == 0)
                return -x.Date.CompareTo(y.Date); // сортируем по убыванию
            else
                return cmp;
        }

        #endregion
    }

    // компаратор для сравнения версий
    public class VersionComparer : IComparer<DBObject>
    {
        #region IComparer<DBGuid> Members

        /// <summary>
        /// Orders versions by creation time descending, latest first, reading both arguments as
        /// ObjectBase.
        /// </summary>
        public int Compare(DBObject x, DBObject y)
        {
            ObjectBase ob0 = (x as ObjectBase);
            ObjectBase ob1 = (y as ObjectBase);
            return -ob0.CreationTime.CompareTo(ob1.CreationTime); // чтобы было по убыванию, т.е. сначала более поздние даты
        }

        #endregion
    }

}
