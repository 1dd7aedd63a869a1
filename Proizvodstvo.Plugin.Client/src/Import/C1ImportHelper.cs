/*
 * Builds requests for an ERP connector taken from the service provider and hands the returned
 * object tree either to an import form or straight to an importer. There are two flows:
 * Get1CObjects runs task_DoWork and then task_TaskCompleted, and Get1CKZObjects runs task_DoWorkKZ
 * and then task_TaskCompletedKZ. Each work handler stores the response both in the event result
 * and in Result. The completion handlers run only in threaded mode, so synchronous callers must
 * read Result and import it themselves, for example through ImportZakazs. OpenForm chooses between
 * showing the form and importing directly.
 */
using C1.Plugin;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Forms;
using Calculation.Forms.Import;
using Calculation.Service;
using Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Import
{
	public class C1ImportHelper
	{

		private DObject result;
		private const string OutputName = "Импорт из 1С";
		/// <summary>
		/// Null means no override, so the getter falls back to the plugin's ShowWindow option.
		/// </summary>
		private bool? openForm;
		/// <summary>
		/// Only task_TaskCompleted passes this to Import; the other import paths always pass true.
		/// </summary>
		private bool inTask = true;

		public void Get1CKZObjects(C1ImportKZHelperStruct str, bool inThread)
		{
			if (inThread)
			{
				Task task = TaskForm.AddTask("Обновление данных по составу", false);
				task.DoWork += task_DoWorkKZ;
				task.TaskCompleted += task_TaskCompletedKZ;
				task.StartTask(str);
			}
			else
			{
				// The synchronous branch passes a null sender and only fills Result; nothing is
				// imported.
				task_DoWorkKZ(null, new DoWorkEventArgs(str));
			}
		}

		public void Get1CObjects(C1ImportHelperStruct str, bool inThread)
		{
			if (inThread)
			{
				Task task = TaskForm.AddTask("Обновление данных по составу", false);
				task.DoWork += task_DoWork;
				task.TaskCompleted += task_TaskCompleted;
				task.StartTask(str);
			}
			else
			{
				task_DoWork(null, new DoWorkEventArgs(str));
			}
		}

		public bool OpenForm
		{
			get
			{
				if (openForm.HasValue)
					return openForm.Value;
				else
					return C1Plugin.Instance.Options.ShowWindow;
			}
			set
			{
				openForm = value;
			}
		}

		public bool InTask
		{
			get
			{
				return inTask;
			}

			set
			{
				inTask = value;
			}
		}

		public DObject Result
		{
			get
			{
				return result;
			}

			set
			{
				result = value;
			}
		}

		private void task_TaskCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Both handlers are detached first, so they are removed even when the work failed and
			// the method returns early.
			Task task = Task.GetTask(sender);
			task.DoWork -= task_DoWork;
			task.TaskCompleted -= task_TaskCompleted;
			// On a failed request the method returns without importing anything.
			if (e.Error != null)
				return;
			// Prepare runs before both the form and the direct import; the KZ completion skips
			// this step.
			C1.Plugin.C1ImportHelper h = new C1.Plugin.C1ImportHelper();
			h.Prepare(e.Result as DObject);

			if (OpenForm)
				DObjectImportForm.Execute(e.Result as DObject, null, true);
			else
			{
				DObjectImportHelper importHelper = new DObjectImportHelper();
				importHelper.Import(e.Result as DObject, true, InTask);
			}
		}
		public void ImportZakazs(DObject obj)
		{
			C1.Plugin.C1ImportHelper h = new C1.Plugin.C1ImportHelper();
			h.Prepare(obj);

			if (OpenForm)
				DObjectImportForm.Execute(obj, null, true);
			else
			{
				DObjectImportHelper importHelper = new DObjectImportHelper();
				importHelper.Import(obj, true, true);
			}
		}
		private void task_TaskCompletedKZ(object sender, RunWorkerCompletedEventArgs e)
		{
			Task task = Task.GetTask(sender);
			task.DoWork -= task_DoWorkKZ;
			task.TaskCompleted -= task_TaskCompletedKZ;
			if (e.Error != null)
				return;

			if (OpenForm)
				DObjectImportForm.Execute(e.Result as DObject, null, true);
			else
			{
				DObjectImportHelper importHelper = new DObjectImportHelper();
				importHelper.Import(e.Result as DObject, true, true);
			}
		}
		private void task_DoWorkKZ(object sender, DoWorkEventArgs e)
		{
			C1ImportKZHelperStruct str = e.Argument as C1ImportKZHelperStruct;


			// The request carries the order code, the real code and the date range from the
			// argument.
			dynamic root = new DObject();
			root.Code = str.ZakazCode;
			root.RealCode = str.RealZakazCode;
			root.StartDate = str.Start;
			root.EndDate = str.End;
			IERPConnector con = ServiceProvider.GetService(typeof(IERPConnector)) as IERPConnector;
			DObject result = con.ExecuteMethod("Cards", root, true);
			// Every returned child whose Zakaz equals the requested code gets RealZakaz set to the
			// real code. For example, with ZakazCode "A" and RealZakazCode "B", only rows with
			// Zakaz "A" receive RealZakaz "B"; other rows are left unchanged.
			foreach (dynamic obj in result.Childs)
			{
				var zak = obj.Zakaz;
				if (zak == str.ZakazCode)
				{
					obj.RealZakaz = str.RealZakazCode;
				}
			}


			e.Result = result;
			Result = result;


		}
		private void task_DoWork(object sender, DoWorkEventArgs e)
		{
			C1ImportHelperStruct str = e.Argument as C1ImportHelperStruct;
			string[] codes = str.Codes;
			// The flags are sent as 1 or 0. For example, Sostav true, OnlyGP false and KZ true
			// give IncludeChilds 1, IncludeOnlyGP 0 and IncludeKZ 1 on every request child.
			int inclChild = str.Sostav ? 1 : 0;
			int onlygp = str.OnlyGP ? 1 : 0;
			int isKZ = str.KZ ? 1 : 0;

			dynamic main = new DObject();
			// One request child is added per code, so an empty Codes array sends a request with no
			// children.
			foreach (string code in codes)
			{
				dynamic req = main.AddChild();
				req.Code = code;
				req.IncludeChilds = inclChild;
				req.IncludeKZ = isKZ;
				req.IncludeOnlyGP = onlygp;
				// The range runs from the minimum date to now, so no period is filtered out.
				req.StartDate = IxsafenDateTime.MinValue;
				req.EndDate = IxsafenDateTime.CurrentTime;
			}
			IERPConnector con = ServiceProvider.GetService(typeof(IERPConnector)) as IERPConnector;
			DObject mainCObj = con.ExecuteMethod("NormiZakaz", main, true);

			// The post-processing step runs only when the response carries a TechSostav value.
			if (mainCObj.GetValue("TechSostav") != null)
			{
				mainCObj = SetFullSostav(mainCObj);
			}
			e.Result = mainCObj;
			Result = mainCObj;
		}
		private DObject SetFullSostav(DObject mainCObj)
		{
			// The children are copied into a new list and assigned back, and HasChildFileTypes is
			// set to true. In debug mode, each child's caption is printed to the output on its own
			// line.
			List<DObject> childs = new List<DObject>(mainCObj.Childs);
			mainCObj.SetValue("HasChildFileTypes", true);
			mainCObj.Childs = childs;

			if (Calculation.Service.Options.Instance.ViewOptions.DebugMode)
			{
				StringBuilder sb = new StringBuilder();
				foreach (DObject child in mainCObj.Childs)
				{
					sb.Append(child.GetCaption());
					sb.Append(Environment.NewLine);
				}
				Calculation.Database.API.PrintOutput(sb.ToString());
			}
			return mainCObj;
		}

		/// <summary>
		/// Argument for the card flow; Start and End become the request's StartDate and EndDate.
		/// </summary>
		public class C1ImportKZHelperStruct
		{
			private string[] codes;
			private string zakazCode;
			private string realzakazCode;
			private DateTime start;
			private DateTime end;

			public string[] Codes
			{
				get
				{
					return codes;
				}

				set
				{
					codes = value;
				}
			}
			public string ZakazCode
			{
				get
				{
					return zakazCode;
				}

				set
				{
					zakazCode = value;
				}
			}
			public string RealZakazCode
			{
				get
				{
					return realzakazCode;
				}

				set
				{
					realzakazCode = value;
				}
			}
			public DateTime Start
			{
				get
				{
					return start;
				}

				set
				{
					start = value;
				}
			}
			public DateTime End
			{
				get
				{
					return end;
				}

				set
				{
					end = value;
				}
			}

		}
		/// <summary>
		/// Argument for the order flow; each flag is turned into 1 or 0 on every request child.
		/// </summary>
		public class C1ImportHelperStruct
		{
			private string[] codes;
			private bool sostav;
			private bool onlyGP;
			private bool kz;

			public string[] Codes
			{
				get
				{
					return codes;
				}

				set
				{
					codes = value;
				}
			}
			public bool Sostav
			{
				get
				{
					return sostav;
				}

				set
				{
					sostav = value;
				}
			}
			public bool OnlyGP
			{
				get
				{
					return onlyGP;
				}

				set
				{
					onlyGP = value;
				}
			}
			public bool KZ
			{
				get
				{
					return kz;
				}

				set
				{
					kz = value;
				}
			}
		}
	}
}
