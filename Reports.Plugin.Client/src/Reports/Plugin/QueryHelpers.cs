/*
 * Searches and optionally rewrites the scripts of every report template, and resolves report
 * templates by GUID or name, compiling each into a report type and caching templates and types
 * under one lock. ReportManager also builds a complect: the CreateComplect overloads fill a
 * ComplectSettings and hand it to a Task. task_DoWork executes each report, merges the resulting
 * DocumentItems and serializes them into a Document. task_TaskCompleted then detaches the handlers
 * and may open the result. ClearAll empties every cache, so the next lookup reloads and
 * recompiles.
 */
using System;
using System.Collections.Generic;

using QuadeDor.Items;

using Calculation.Database;
using Calculation.Controls;
using Calculation.Controls.Interfaces;
using Calculation.Controls.CommonControls;
using Calculation.HelperClasses;

using Calculation.Forms;


using Reports.Plugin.Server;

namespace Reports.Plugin
{
	internal class ReportFindInMetadataHelper : IFindInReport
	{
		/// <summary>
		/// Поиск во всех отчётах
		/// </summary>
		public void Find(FindOperation oper, IxsafenFindReplaceManager manager)
		{
            // Only Replace and ReplaceAll may write back or save; every other operation just
            // searches.
            bool replace = (oper == FindOperation.Replace || oper == FindOperation.ReplaceAll);

            // One helper instance is reused for every template visited in this pass.
            var helper = new FindInMetadataHelper();

			//получаем все отчёты
			var ch = Part.ActivePart.FindChapter("ReportsTemplates");
			var chs = ch.GetAllChapters();
			foreach (BaseChapter chapter in chs)
			{
				// Only rows that are ReportTemplate are examined; other row types are skipped.
				var rows = chapter.GetRows();
                foreach (ObjectBase obj in rows)
                {
                    ReportTemplate report = obj as ReportTemplate;
                    if (report != null)
                    {
                        string result = report.ReportOptions.Script;
                        // Templates with a null or empty script are neither searched nor saved.
                        if (!string.IsNullOrEmpty(result))
                        {
                            // The script is passed by ref so the helper can rewrite it in place;
                            // its return value decides whether the rewritten text is stored and
                            // the template saved.
                            bool replaceDisabled = helper.MainContent_FindText(report, ref result, manager, oper);
                            bool allPositived = replaceDisabled;

                            if (replaceDisabled && replace)
                            {
                                report.ReportOptions.Script = result;
                            }

                            // Saving takes the lock first where the chapter asks for it (as ResaveReport
                            // does) and then saves the template, so a template that was only searched is
                            // never locked.
                            if (replace && allPositived)
                            {
                                if (report.CanCheckOut())
                                    report.CheckOut();
                                report.Save(true);
                            }
                        }
                    }
                }
            }
		}
	}
	
	
	/// <summary>
	/// класс для управления отчётами
	/// </summary>
	internal class ReportManager : IReportManager
	{
		/// <summary>
		/// Maps a template GUID to its compiled report type; a failed compile stores null, so
		/// GetReport keeps returning null for that GUID until ClearAll.
		/// </summary>
		Dictionary<Guid, Type> dictIDs = new Dictionary<Guid, Type>();
		/// <summary>
		/// Maps an override-resolved template name to its compiled type; as with GUIDs, a null
		/// entry records a failed compile and is not retried.
		/// </summary>
		Dictionary<string, Type> dictNames = new Dictionary<string, Type>();
		Dictionary<Guid, ReportTemplate> dictTempIDs = new Dictionary<Guid, ReportTemplate>();
		/// <summary>
		/// Shared by GetReportObject and GetReport(string), so a template cached by one is reused
		/// by the other.
		/// </summary>
		Dictionary<string, ReportTemplate> dictTempNames = new Dictionary<string, ReportTemplate>();
		/// <summary>
		/// Guards all four dictionaries; report instances are created outside it.
		/// </summary>
		readonly object syncRoot = new object();
		
		IDatabaseConnector connector = null;
		public IDatabaseConnector Connector
		{
			// Falls back to the global DatabaseHelper connector on every read until a connector is
			// assigned.
			get { return (connector == null) ? DatabaseHelper.Connector : connector; }
			set { connector = value; }
		}
		
		public void ClearAll()
		{
			lock (syncRoot)
			{
			this.dictIDs.Clear();
			this.dictNames.Clear();
			
			this.dictTempIDs.Clear();
			this.dictTempNames.Clear();
			}
		}
		
		/// <summary>
		/// Возвращает отчёт по GUID шаблона
		/// </summary>
		/// <param name="objectGuid"></param>
		/// <returns></returns>
		public IReport GetReport(Guid objectGuid)
		{
			Type t = null;
			ReportTemplate template = null;
			lock (syncRoot)
			{
			// The template and type caches are filled together, so a hit in one normally means a
			// hit in the other.
			if (dictTempIDs.ContainsKey(objectGuid))
				template = dictTempIDs[objectGuid];
			
			if (dictIDs.ContainsKey(objectGuid))
				t = dictIDs[objectGuid];
			else
			{
				//если отчёт не был найден в справочнике импортированных отчётов - пробуем его загрузить из БД
				template = DatabaseHelper.Connector.LoadObject(objectGuid, typeof(ObjectBase), true, Part.ActivePart.FindChapter("ReportsTemplates")) as ReportTemplate;
				if (template != null)
				{
					string errorMsg = null;
					// The compile error text is dropped on this path; only the resulting type,
					// possibly null, is cached.
					t = template.CreateReportType(out errorMsg);
					
					dictIDs[objectGuid] = t;
					dictTempIDs[objectGuid] = template;
				}
			}
			}
			
			if (t != null)
			{
				// Each call returns a fresh instance of the cached type, all sharing the same
				// template object; the type must derive from BaseReport and have a parameterless
				// constructor.
				BaseReport report = Activator.CreateInstance(t) as BaseReport;
				report.Connector = this.Connector;
				report.Template = template;
				
				return report;
			}
			
			return null;
		}
		
		public ObjectBase GetReportObject(string name)
		{
			ReportTemplate template = null;
			// The name is resolved through the script override first, so the cache key is the
			// resolved name.
			name = GetScriptOverrideName(name);
			lock (syncRoot)
			{
			if (dictTempNames.ContainsKey(name))
				template = dictTempNames[name];
			else
			{
				ChapterElement ce = Part.ActivePart.FindChapter(Service.GuidHelper.DocTemplates) as ChapterElement;
				// A template is looked up by Doc_Name in the DocTemplates chapter. Only if that
				// lookup throws does it fall back to a search by the Name property. When the
				// chapter is missing, template stays null and no fallback runs.
				try{
					if (ce != null)
						template = ce.GetBaseRow("Doc_Name", name) as ReportTemplate;
				}catch{
					template = QueryCommands.GetObjectByCustomProperty("Name", name,
					                                                   PropertyType.StringType, new Guid("{5ADCE147-7790-4ee0-97A8-0FB08F643013}"), Part.ActivePart.Id) as ReportTemplate;
				}
				
				// Misses are not cached, so an unknown name is searched again on every call.
				if (template != null)
				{
					dictTempNames[name] = template;
				}
			}
			}
			return template;
		}
		
		public string GetScriptOverrideName(string name)
		{
			// An override recorded earlier wins and skips the probe below.
			bool hasoverride = Calculation.Database.Service.ScriptManager.HasScriptOverrideName(name);
			name = Calculation.Database.Service.ScriptManager.GetScriptOverrideName(name);
			
			if (!hasoverride)
			{
				// With no override and, for example, ScriptCode "cs", the name "Invoice" probes
				// "Invoice.cs". If it exists, Invoice maps to Invoice.cs and that name is
				// returned. Otherwise Invoice maps to itself, so later calls find an override and
				// skip the probe. Names that already end with the suffix record nothing.
				if (!name.EndsWith("." + Service.ApplicationOptions.ScriptCode))
				{
					string csname = name + "." + Service.ApplicationOptions.ScriptCode;
					
					ReportTemplate template = GetReportForm(csname);
					if (template != null)
					{
						Calculation.Database.Service.ScriptManager.SetScriptOverrideName(name, csname);
						name = csname;
					}
					else
					{
						Calculation.Database.Service.ScriptManager.SetScriptOverrideName(name, name);
					}
				}
			}
			
			return name;
		}
		
		/// <summary>
		/// Uses the same two-step lookup as GetReportObject but never touches the caches.
		/// </summary>
		private ReportTemplate GetReportForm(string name)
		{
			ReportTemplate template = null;
			
			ChapterElement ce = Part.ActivePart.FindChapter(Service.GuidHelper.DocTemplates) as ChapterElement;
			try{
				if (ce != null)
					template = ce.GetBaseRow("Doc_Name", name) as ReportTemplate;
			}catch{
				template = QueryCommands.GetObjectByCustomProperty("Name", name, PropertyType.StringType,
				                                                   new Guid("{5ADCE147-7790-4ee0-97A8-0FB08F643013}"), Part.ActivePart.Id) as ReportTemplate;
			}
			
			return template;
		}

		/// <summary>
		/// Возвращает отчёт по имени ObjectBase шаблона
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public IReport GetReport(string name)
		{
			Type t = null;
			
			name = GetScriptOverrideName(name);
			ReportTemplate template = null;
			lock (syncRoot)
			{
			if (dictTempNames.ContainsKey(name))
				template = dictTempNames[name];

			// A cached null type returns null without reloading, just as in the GUID overload.
			if (dictNames.ContainsKey(name))
				t = dictNames[name];
			else
			{
				//если отчёт не был найден в справочнике импортированных отчётов - пробуем его загрузить из БД
				ChapterElement ce = Part.ActivePart.FindChapter(Service.GuidHelper.DocTemplates) as ChapterElement;
				
				try{
					if (ce != null)
						template = ce.GetBaseRow("Doc_Name", name) as ReportTemplate;
				}catch{
					template = QueryCommands.GetObjectByCustomProperty("Name", name,
					                                                   PropertyType.StringType, new Guid("{5ADCE147-7790-4ee0-97A8-0FB08F643013}"), Part.ActivePart.Id) as ReportTemplate;
				}
				
				if (template != null)
				{
					string error;
					t = template.CreateReportType(out error);
					// Unlike the GUID overload, a failed compile prints its error before the null
					// type is cached.
					if (t == null)
						API.PrintOutput(error);

					dictNames[name] = t;
					dictTempNames[name] = template;
				}
			}
			}
			
			if (t != null)
			{
				BaseReport report = Activator.CreateInstance(t) as BaseReport;
				report.Connector = this.Connector;
				report.Template = template;
				
				return report;
			}
			
			return null;
		}
		
		public void CreateReport(IReport report)
		{
			report.Execute();
		}
		
		/// <summary>
		/// Возвращает все отчёты в указанной категории
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		public ObjectBaseList GetReports(BaseChapter ch)
		{
		    ChapterElement ce = null;
		    // Only a Chapter supplies a ChapterElement; for any other chapter ce stays null, so
		    // only unrestricted templates can qualify.
		    if (ch is Chapter)
		        ce = (ch as Chapter).ChapterElement;
		    ObjectBaseList resultUnfilter = new ObjectBaseList();
		    ObjectBaseList resultFilter = new ObjectBaseList();

			var chReports = Part.ActivePart.FindChapter("ReportsTemplates");
			
			// Rows are reloaded on each call, and the foreach cast requires every row to be a
			// ReportTemplate.
			var rows = chReports.ReloadRows(null);
			
			foreach (ReportTemplate rt in rows)
			{
				// ReportChapter holds chapter type names separated by semicolons, and an empty
				// value means the template applies everywhere. Matching is exact, so "Orders;
				// Invoices" does not match type "Invoices" because of the space.
				string[] sarr = rt.ReportChapter.Split(';');
				List<string> list = new List<string>();
				list.AddRange(sarr);
				if (rt.ReportChapter == String.Empty || list.Count == 0)
				{
					resultUnfilter.Add(rt);
				}
				else
				{
					if (ce == null)
					    continue;
                    if (list.Contains(ce.Type))
					{
					    resultFilter.Add(rt);
					}
						
				}
				
			}

		    // Unrestricted templates are returned only when no restricted one matched. For
		    // example, with templates A (empty), B ("Orders") and chapter type "Orders", only B is
		    // returned; for type "Clients", only A is.
		    if (resultFilter.Count == 0)
		    {
                resultFilter.AddRange(resultUnfilter);
            }
				
			return resultFilter;
		}
		
		public Document CreateComplect(string caption, string[] captions, ObjectBaseList objects, string[] templates, params object[] commontags)
		{
			// Runs synchronously with no per-object tags and opens the result when done.
			return CreateComplect(caption, captions, objects, null, templates, false, true, commontags);
		}
		
		void task_TaskCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// Task.GetTask maps the worker sender back to the Task, whose two handlers attached in
			// CreateComplect are removed here.
			Task task = Task.GetTask(sender);
			task.DoWork -= task_DoWork;
			task.TaskCompleted -= task_TaskCompleted;
			if (!e.Cancelled && e.Error == null)
			{
				var cs = task.Argument as ComplectSettings;
				var di = e.Result as DocumentItem;
				// The result is opened only on success, when a DocumentItem was produced and
				// OpenComplect was requested.
				if (di != null && cs.OpenComplect)
					Reports.Plugins.ReportsPlugin.Instance.OpenReport(di, cs.ResultDocument, false);
			}
		}
		
		void task_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			var cs = e.Argument as ComplectSettings;
			//здесь инициализируется и возвращается документ
			var document = ReportCreator.GetReportDoc();
			//словарь типо отчётов для создания. дабы не создавать по несколько раз один и тот же отчёт
			Dictionary<string, BaseReport> dictReportTypes = new Dictionary<string, BaseReport>();
			BaseReport firstBaseReport = null;
			
			//загружаем все шаблоны отчётов в словарь
			
			if (cs.templates != null)
			{
				foreach (string s in cs.templates)
				{
					// Duplicate template names are compiled once, and names that fail to produce a
					// report are left out of the dictionary.
					if (!dictReportTypes.ContainsKey(s))
					{
						BaseReport report = GetReport(s) as BaseReport;
						if (report != null)
							dictReportTypes[s] = report;
					}
				}
			}
			//создаём документ в котором будем хранить сгенерируемые отчёты

			DocumentItem resDoc = new DocumentItem();

			if (cs.Reports == null)
			{ 	//Генерация отчётов по списку объектов для создания комплекта
				for (int i = 0; i < cs.objects.Count; i++)
				{
					// Object i uses templates[i], or the last template when there are fewer
					// templates than objects. With templates {A, B} and three objects, they use A,
					// B, B.
					string template = cs.templates[cs.templates.Length-1];
					if (i < cs.templates.Length)
						template = cs.templates[i];

					// Objects whose template did not compile are skipped without output.
					if (dictReportTypes.ContainsKey(template))
					{
						var br = dictReportTypes[template];
						object[] tags = cs.commontags;
						// When per-object tags are given, entry i replaces the common tags for
						// object i, so the list needs an entry for each object.
						if (cs.tags != null)
						{
							tags = cs.tags[i];
						}
						br.Tags = tags;
						br.AutoCreate = false;
						br.MainObject = cs.objects[i];
						// Clears output left from the previous object on this reused report
						// instance.
						br.Document = null;
						br.Objects.Clear();
						br.Tables.Clear();

						// Object i is named by captions[i] when present; otherwise the name is
						// empty.
						if (cs.captions == null || !(cs.captions.Length > i))
							br.DocumentName = string.Empty;
						else
							br.DocumentName = cs.captions[i];

						br.Execute();
						// The first report executed is the one whose AfterGenerateComplect
						// finalizes the complect.
						if (firstBaseReport == null)
							firstBaseReport = br;

						ReportCreator reportCreator = new ReportCreator();
						var doc = reportCreator.CreateReport(br, false);
						if (doc.ItemsCount > 0)
						{
							// With a single object its document becomes the result itself rather
							// than a nested item; documents with no items are dropped.
							if (cs.objects.Count != 1)
								resDoc.AddItem(doc);
							else
								resDoc = doc;
						}
					}
				}
			}
			else
			{ 	//Генерация комплекта по списку отчётов внутри библиотеки отчётов
				// Reports in the list are executed as given, with no reset of tags, objects or
				// tables, and each must be a BaseReport.
				foreach (BaseReport br in cs.Reports)
				{
					br.AutoCreate = false;

					ReportCreator reportCreator = new ReportCreator();
					br.Execute();

					if (firstBaseReport == null)
						firstBaseReport = br;

					var doc = reportCreator.CreateReport(br, false);
					if (doc.ItemsCount > 0)
					{
						// As in the object path, a single report's document is used directly
						// instead of being nested.
						if (cs.Reports.Count != 1)
							resDoc.AddItem(doc);
						else
							resDoc = doc;
					}
				}
			}

			// When nothing was generated, nothing is serialized and e.Result and cs.ResultDocument
			// stay unset.
			if (resDoc.Items.Count > 0)
			{
				// The caption, or else the first item's name, is applied only when the first item
				// is a nested DocumentItem; a single report's own document keeps its name.
				if (cs.caption != null && resDoc.Items.Count > 0)
				{
					if(resDoc.Items[0] is DocumentItem)
						resDoc.Name = cs.caption;
				}
				else if (resDoc.Items.Count > 0 && resDoc.Items[0] is DocumentItem)
					resDoc.Name = resDoc.Items[0].Name;

				if (resDoc.IsComplect)
					firstBaseReport.AfterGenerateComplect(resDoc, cs);

				// The merged item is serialized into a stream, copied into the database Document
				// and named with a ".drep" suffix.
				Service.IxsafenStream ps = new Service.IxsafenStream();

				resDoc.Save(ps);
				document.CopyFromStream(ps);
				document.Name = resDoc.Name;
				document.DocName = document.Name + ".drep";

				//присваиваем документу непосредственно привязанный к нему DocumentItem
				cs.ResultDocument = document;
				document.ReportItem = resDoc;
				cs.ResultDocumentItem = resDoc;
				e.Result = resDoc;
			} 
		}
		
		public Document CreateComplect(string caption, string[] captions, ObjectBaseList objects, List<object[]> tags, string[] templates, bool inThread, bool open, params object[] commontags)
		{
			var cs = new ComplectSettings();
			cs.caption = caption;
			cs.captions = captions;
			cs.objects = objects;
			cs.tags = tags;
			cs.templates = templates;
			cs.commontags = commontags;
			cs.OpenComplect = open;
			return CreateComplect(cs, inThread);
		}
		
		
		Document CreateComplect(ComplectSettings cs, bool inThread)
		{
			// In thread mode the task is queued on TaskForm and started, and null is returned at
			// once, with the result arriving in task_TaskCompleted. Otherwise, once
			// ProgressForm.Execute returns, the Document filled by task_DoWork is returned.
			Task task = new Task(false);
			task.Name = "Генерация комплекта";
			task.DoWork += new System.ComponentModel.DoWorkEventHandler(task_DoWork);
			task.TaskCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(task_TaskCompleted);
			task.Argument = cs;
			if (inThread)
			{
				TaskForm.AddTask(task);
				task.StartTask(cs);
			}
			else
			{
				ProgressForm.Execute(task);
				return cs.ResultDocument;
			}
			return null;
		}
		
		public void CompileReport(ObjectBase obj,out string lcErrorMsg)
		{
            string msg = null;

            // The compiled type is discarded and not cached; for non-templates the message stays
            // null.
            ReportTemplate template = obj as ReportTemplate;

            if (template != null)
                template.CreateReportType(out msg);

            lcErrorMsg = msg;
            return;
        }
		
		/// <summary>
		/// Перекомпилировать отчёт
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public bool ResaveReport(ObjectBase obj)
		{
            ReportTemplate template = obj as ReportTemplate;
            if (template != null && template.ReportOptions.Script != string.Empty)
            {
                //проверяем получена ли блокировка. если да, то снимаем её
                bool free = template.CanCheckOut();
                // The lock is taken only when free, and only a lock taken here is released below.
                if (free)
                    template.CheckOut();

                // When the template still cannot be modified, it returns true without saving.
                if (!template.CanModify())
                    return true;

                //компилируем с помощью формы редактирования отчёта
                using (Reports.Plugin.ReportEditor.ReportEditorForm form = 
                    new Reports.Plugin.ReportEditor.ReportEditorForm(ServiceManager.Instance.MainForm))
                {
                    try
                    {
                        // A hidden editor form loads the template, then compiles and saves it; the
                        // finally block checks the template back in even if saving throws.
                        form.LoadQuadeDor(obj as ReportTemplate);
                        form.SaveReport();
                    }
                    finally
                    {
                        if (free)
                            template.CheckIn(true);
                    }
                }

                return true;

            }

            // Returns false for non-templates and templates whose script is an empty string.
            return false;
        }
		
		public Document CreateComplect(string caption, string[] captions, ObjectBaseList objects, List<object[]> tags, string[] templates, bool inThread = false, bool open = true)
		{
		    // Passing null for the params argument leaves commontags null, so objects without
		    // per-object tags get null Tags.
		    return CreateComplect(caption, captions, objects, tags, templates, inThread, open, null);
        }

        public Document CreateComplect(List<IReport> reports)
        {
            // This path runs synchronously and leaves OpenComplect false, so the result is never
            // opened.
            var cs = new ComplectSettings();
            cs.Reports = reports;
            return this.CreateComplect(cs, false);
        }

    }
	
	/// <summary>
	/// Input and output of one complect run. Either Reports is set, or objects with their parallel
	/// templates, captions and tags; the Result fields are filled by the work handler.
	/// </summary>
	public class ComplectSettings
	{
		/// <summary>
		/// Результирующий объект БД отчёта
		/// </summary>
		public Document ResultDocument;
		
		public DocumentItem ResultDocumentItem;

		/// <summary>
		/// непосредственно готовый комплект
		/// </summary>
		public List<IReport> Reports;

		/// <summary>
		/// основные параметры генерации комплекта отчётов
		/// </summary>
		public string caption;
		/// <summary>
		/// Indexed in parallel with objects; missing entries give empty document names.
		/// </summary>
		public string[] captions;
		public ObjectBaseList objects;
		public List<object[]> tags;
		/// <summary>
		/// Indexed in parallel with objects; the last entry covers any objects beyond its length.
		/// </summary>
		public string[] templates;
		public object[] commontags;
        public bool OpenComplect = false;
	}
}
