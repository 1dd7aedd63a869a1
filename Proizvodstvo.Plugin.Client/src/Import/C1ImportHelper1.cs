/*
 * Pulls composition norms for one or more orders from the ERP connector and builds them into an
 * import tree of DObjects. Get1CObjects runs task_DoWork and then task_TaskCompleted, either as a
 * background task with progress or directly on the calling thread with a null sender. task_DoWork
 * calls the "Normi" method once per order and keeps only the returned items that match the order's
 * own child rows. It then either hands the merged tree back through e.Result or imports it at
 * once, depending on the plugin's ShowWindow option read through OpenForm. task_TaskCompleted
 * prepares the result and opens the import form when that option is on.
 */
using System.Collections.Generic;
using C1.Plugin;
using Calculation.Forms.Import;
using Calculation.Forms;
using System.ComponentModel;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Proizvodstvo.Plugin.Server;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Import
{
    public class C1ImportHelper1
    {

        /// <summary>
        /// Input for one order: MainObject must be a Calculation.Database.Row whose child rows
        /// supply quantities, and Codes are the codes sent as the ERP filter; Codes must not be
        /// null, since each code is enumerated.
        /// </summary>
        public class C1ImportHelper1Struct
        {
            public Calculation.Database.ObjectBase MainObject;
            private string[] codes;

            public string[] Codes
            {
                get { return codes; }
                set { codes = value; }
            }
        }

        /// <summary>
        /// Several orders are combined into one result tree; both overloads pass their argument
        /// unchanged, and task_DoWork tells a list from a single item by its type.
        /// </summary>
        public void Get1CObjects(List<C1ImportHelper1Struct> strs, bool inThread)
        {
            if (inThread)
            {
                Calculation.Forms.Task task = TaskForm.AddTask("Обновление данных по составу", false);
                task.DoWork += new DoWorkEventHandler(task_DoWork);
                task.TaskCompleted += new RunWorkerCompletedEventHandler(task_TaskCompleted);
                task.StartTask(strs);
            }
            else
            {
                DoWorkEventArgs doWorkEventArgs = new DoWorkEventArgs(strs);
                task_DoWork(null, doWorkEventArgs);
                // The completed args carry no error and no cancellation, so the error check in
                // task_TaskCompleted passes; an exception thrown in task_DoWork reaches the caller
                // instead.
                task_TaskCompleted(null, new RunWorkerCompletedEventArgs(doWorkEventArgs.Result, null, false));
            }
        }

        public void Get1CObjects(C1ImportHelper1Struct str, bool inThread)
        {
            if (inThread)
            {
                Calculation.Forms.Task task = TaskForm.AddTask("Обновление данных по составу", false);
                task.DoWork += new DoWorkEventHandler(task_DoWork);
                task.TaskCompleted += new RunWorkerCompletedEventHandler(task_TaskCompleted);
                task.StartTask(str);
            }
            else
            {
                DoWorkEventArgs doWorkEventArgs = new DoWorkEventArgs(str);
                task_DoWork(null, doWorkEventArgs);
                task_TaskCompleted(null, new RunWorkerCompletedEventArgs(doWorkEventArgs.Result, null, false));
            }
        }

        bool openForm = true;
        /// <summary>
        /// The getter reads the plugin's ShowWindow option on every access.
        /// </summary>
        public bool OpenForm
        {
            get
            {
                return C1Plugin.Instance.Options.ShowWindow;
            }
            set { openForm = value; }
        }

        Calculation.Service.DObject result;

        public Calculation.Service.DObject Result
        {
            get { return result; }
            set { result = value; }
        }

        void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Only a real task has handlers to detach; the direct path passes a null sender.
            if (sender != null)
            {
                Calculation.Forms.Task task = Calculation.Forms.Task.GetTask(sender);
                task.DoWork -= new DoWorkEventHandler(task_DoWork);
                task.TaskCompleted -= new RunWorkerCompletedEventHandler(task_TaskCompleted);
            }
            // A failed background run skips preparation and the form.
            if (e.Error != null)
                return;

            C1.Plugin.C1ImportHelper importhelper = new C1.Plugin.C1ImportHelper();

            importhelper.Prepare(e.Result as DObject);

            if (OpenForm)
                Calculation.Forms.Import.DObjectImportForm.Execute(e.Result as Calculation.Service.DObject, null, true);
        }

        const string OutputName = "Импорт из 1С";

        void task_DoWork(object sender, DoWorkEventArgs e)
        {
            Calculation.Forms.Task task = Calculation.Forms.Task.GetTask(sender);
            task.ReportProgress(0, "Получаем данные из 1C");

            // Argument is either one struct or a list, and a single struct is wrapped so the loop
            // below handles both cases alike.
            C1ImportHelper1Struct str = e.Argument as C1ImportHelper1Struct;
            List<C1ImportHelper1Struct> liststr = e.Argument as List<C1ImportHelper1Struct>;
            if (liststr == null)
            {
                liststr = new List<C1ImportHelper1Struct>();
                liststr.Add(str);
            }

            List<Calculation.Service.DObject> dobjects = new List<Calculation.Service.DObject>();

            int n = 0;

            foreach (C1ImportHelper1Struct value in liststr)
            {
                n++;
                string[] codes = value.Codes;

                dynamic filter = new DObject();

                // One filter child per code, asking for nested items over the whole period from
                // the minimum date up to the current time.
                foreach (string code in codes)
                {
                    dynamic child = filter.AddChild();
                    child.Code = code;
                    child.IncludeChilds = 1;
                    child.StartDate = Service.IxsafenDateTime.MinValue;
                    child.EndDate = Service.IxsafenDateTime.CurrentTime;
                }

                IERPConnector erpconnector = Service.ServiceProvider.GetService(typeof(IERPConnector)) as IERPConnector;
                DObject resultobj = erpconnector.ExecuteMethod("Normi", filter, true);

                // resultobj3 stands for the order itself, named and coded after MainObject;
                // matched ERP items become its children.
                DObject resultobj3 = new DObject();
                ((dynamic)resultobj3).Name = ((dynamic)value.MainObject).Name;
                ((dynamic)resultobj3).Code = ((dynamic)value.MainObject).Code;
                ((dynamic)resultobj3).GroupCode = "Заказ";
                ((dynamic)resultobj3).ObjectType = "Zakaz";

                foreach (Calculation.Service.DObject childmassivvanw in resultobj.Childs)
                {
                    Calculation.Service.DObject childmassiv = childmassivvanw;
                    // Pairs the ERP item with the order's first child row that has the same Code;
                    // items with no such row are left out of the order.
                    dynamic childobj = (value.MainObject as Calculation.Database.Row).ChildRows.Find((x) => ((dynamic)x).Code == ((dynamic)childmassivvanw).Code);

                    if (childobj != null)
                    {
                        ((dynamic)childmassiv).Kolvo = childobj.Kolvo;
                        // Items grouped as ПФ get their ObjectType cleared and are wrapped in a
                        // new Product node with quantity 1 and an empty code, which is added to
                        // the order in their place.
                        if (((dynamic)childmassiv).GroupCode == "ПФ")
                        {
                            ((dynamic)childmassiv).ObjectType = null;
                            childmassiv = new DObject();
                            ((dynamic)childmassiv).Code = "";
                            ((dynamic)childmassiv).GroupCode = "000000054";
                            ((dynamic)childmassiv).Name = ((dynamic)childmassivvanw).Name;
                            ((dynamic)childmassiv).ObjectType = "Product";
                            ((dynamic)childmassiv).Kolvo = 1;

                            childmassiv.AddChild(childmassivvanw);
                        }

                        resultobj3.AddChild(childmassiv);
                    }
                }

                // After clearing, the ERP result holds only the order node, so Childs[0] in the
                // merge below is that node.
                resultobj.Childs.Clear();

                resultobj.AddChild(resultobj3);

                dobjects.Add(resultobj);

                // Integer percent of orders done; with 3 orders this reports 33, 66 and 100.
                int proc = n * 100 / liststr.Count;
                task.ReportProgress(proc, "Получаем данные из 1C");
            }

            Calculation.Service.DObject result = new Calculation.Service.DObject();

            foreach (Calculation.Service.DObject resultobj2 in dobjects)
            {
                // FileType is overwritten for each order, so the last order's value remains.
                result.SetValue("FileType", resultobj2.TopParent.GetValue("FileType"));
                if (resultobj2.Childs.Count > 0)
                {
                    result.AddChild(resultobj2.Childs[0]);
                    if (liststr.Count > 0 && liststr[0].MainObject != null)
                    {
                        // The combined result is named after the Code column of the first order's
                        // row.
                        result.SetValue("Name", (liststr[0].MainObject as Calculation.Database.Row)["Code"]);
                    }
                }
            }

            // With the form on, the tree goes on to task_TaskCompleted; otherwise it is imported
            // here and e.Result stays unset.
            if (OpenForm)
            {
                e.Result = result;
            }
            else
            {
                // ImportInOneFile imports the merged tree in one call; otherwise each order's own
                // ERP result is imported separately.
                if (ProizvodstvoPlugin.Instance.Options.ImportInOneFile)
                {
                    DObjectImportHelper helper = new DObjectImportHelper();
                    helper.Import1(result, true, task);
                }
                else
                {
                    foreach (Calculation.Service.DObject resultobj2 in dobjects)
                    {
                        DObjectImportHelper helper = new DObjectImportHelper();
                        helper.Import1(resultobj2, true, task);
                    }
                }
            }
        }
    }
}
