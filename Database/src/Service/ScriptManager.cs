/*
 * Turns metadata elements into script names and resolves those names to stored DataForm records.
 * It compiles each form's code into a Type through CreateFormType and instantiates it as an
 * IScript. A static override table can redirect a name to a variant carrying the configured
 * ScriptCode suffix, and lookups pass through it first. Compiled types and shared instances are
 * cached per resolved name, apart from entries added by AddScript. The loadNow table makes
 * concurrent requests for one name wait for a single loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Service;
using Calculation.Database.Interfaces;
using Interfaces;
using System.Threading;

namespace Calculation.Database.Service
{
	/// <summary>
	/// Класс управляет скриптами полнофункциональной работы или тестирования
	/// </summary>
	public class ScriptManager : IDisposable
	{
		/// <summary>
		/// Union of names in the instance and type caches, with duplicates dropped. Names that
		/// failed to load are included because their null entries remain; names added only through
		/// AddScript are not.
		/// </summary>
		public List<string> GetUsedScripts()
		{
			List<string> result = new List<string>();
			foreach (string name in dictNames.Keys)
				if (!result.Contains(name))
					result.Add(name);
			foreach (string name in dictTypeNames.Keys)
				if (!result.Contains(name))
					result.Add(name);
			return result;
		}

		#region Версии форм

		/// <summary>
		/// Shared by all instances and not cleared by ResetForms. It maps a requested name to the
		/// name actually loaded; a value equal to its key means no variant exists.
		/// </summary>
		static Dictionary<string, string> dictScriptOverrideNames = new Dictionary<string, string>();

		public static void ResetScriptOverrideNames()
		{
			dictScriptOverrideNames.Clear();
		}

		public static void SetScriptOverrideName(string name, string overrideName)
		{
			dictScriptOverrideNames[name] = overrideName;
		}

		public static bool HasScriptOverrideName(string name)
		{
			return dictScriptOverrideNames.ContainsKey(name);
		}

		/// <summary>
		/// Example with ScriptCode "X" and name "Order": there is no entry and the name lacks ".X",
		/// so form "Order.X" is queried. If found, Order maps to Order.X and that is returned;
		/// otherwise Order maps to Order so later calls skip the query. With an empty ScriptCode
		/// nothing is cached and the name returns unchanged.
		/// </summary>
		public static string GetScriptOverrideName(string name)
		{
			bool exists = name != null && HasScriptOverrideName(name);
			if (name == null)
				return name;
			string result = "";
			if (dictScriptOverrideNames.TryGetValue(name, out result))
			{
				if (result == null)
					return name;
				return result;
			}
			if (ApplicationOptions.ScriptCode != "")
			{
				if (!exists && !name.EndsWith("." + ApplicationOptions.ScriptCode))
				{
					string overrideName = name + "." + ApplicationOptions.ScriptCode;
					// GetScriptFormByName sends "Order.X" back through this method, where the
					// existing suffix stops a second probe.
					DataForm form = Instance.GetScriptFormByName(overrideName);
					if (form != null)
					{
						SetScriptOverrideName(name, overrideName);
						result = overrideName;
						return result;
					}
					else
					{
						SetScriptOverrideName(name, name);
					}
				}
			}
			return name;
		}

		#endregion

		private Dictionary<string, string> dictScriptNames = new Dictionary<string, string>();
		private Dictionary<string, string> dictFormNames = new Dictionary<string, string>();
		/// <summary>
		/// Shared script instances by resolved name. A null value records a failed load and is
		/// returned as null without retrying.
		/// </summary>
		private Dictionary<string, IScript> dictNames = new Dictionary<string, IScript>();
		private Dictionary<string, IScript> dictSysNames = new Dictionary<string, IScript>();
		/// <summary>
		/// Compiled types by resolved name. Unlike dictNames, a null entry here makes
		/// GetNewInstanceByName try loading again.
		/// </summary>
		private Dictionary<string, Type> dictTypeNames = new Dictionary<string, Type>();
		private Dictionary<string, Type> dictSysTypeNames = new Dictionary<string, Type>();

		/// <summary>
		/// Clears caches of loaded scripts, types and resolved names but keeps dictSysNames and
		/// dictSysTypeNames, so scripts registered through AddScript survive a reset.
		/// </summary>
		public void ResetForms()
		{
			dictNames.Clear();
			dictScriptNames.Clear();
			dictFormNames.Clear();
			dictTypeNames.Clear();
		}

		/// <summary>
		/// While set, GetNewInstanceByName and GetScriptByName return null for every name.
		/// </summary>
		static bool lockThis = false;
		public static bool Lock
		{
			get { return lockThis; }
			set { lockThis = value; }
		}

		/// <summary>
		/// Kept outside the per-load caches. GetScriptByName consults it only after dictNames, so a
		/// loaded form of the same name takes precedence.
		/// </summary>
		public void AddScript(string name, IScript script)
		{
			dictSysNames[name] = script;
		}

		/// <summary>
		/// GetNewInstanceByName reads this first, then lets a cached compiled type of the same name
		/// replace it.
		/// </summary>
		public void AddScript(string name, Type scriptType)
		{
			dictSysTypeNames[name] = scriptType;
		}

		public string GetFormName(PropertyTemplate pt)
		{
			string result = null;
			if (pt.Chapter != null)
			{
				result = GetFormName(pt.Chapter as ChapterElement);
			}
			return result;
		}

		/// <summary>
		/// A link template, when present, decides alone; the chapter is used only when there is
		/// none.
		/// </summary>
		public string GetScriptName(PropertyTemplate pt)
		{
			string result = null;
			if (pt.LinkTemplate != null)
			{
				result = GetScriptName(pt.LinkTemplate);
			}
			else
			{
				if (pt.Chapter != null)
				{
					result = GetScriptName(pt.Chapter as ChapterElement);
				}
			}
			return result;
		}

		/// <summary>
		/// Возвращает имя формы для элемента метаинформации
		/// </summary>
		public string GetScriptName(LinkTemplate lt)
		{
			if (lt == null)
				return null;
			string result = null;
			// Takes the first ';'-separated entry: "Main;Extra" gives "Main". An empty
			// FormLinkName yields "", not null, so the parent chapter fallback is skipped.
			if (lt.FormLinkName != null)
			{
				string[] names = lt.FormLinkName.Split(new char[] { ';' });
				if (names.Length > 0)
				{
					result = names[0];
				}
			}
			if (result == null && lt.ParentChapter is ChapterElement)
			{
				result = GetScriptName(lt.ParentChapter as ChapterElement);
			}
			return result;
		}

		/// <summary>
		/// Возвращает имя формы для элемента метаинформации
		/// </summary>
		public string GetScriptName(ChapterElement ce)
		{
			if (ce == null)
				return null;
			string result = null;
			// Cached per chapter Type, so elements sharing a Type share the result, and a cached
			// null is returned as found. A null Type skips the cache and returns null. A non-empty
			// ScriptName beats the first entry of FormName.
			if (ce.Type != null && !dictScriptNames.TryGetValue(ce.Type, out result))
			{
				if (ce.ScriptName != string.Empty)
					result = ce.ScriptName;
				else
				{
					string[] names = ce.FormName.Split(new char[] { ';' });
					if (names.Length > 0)
						result = names[0];
				}
				dictScriptNames[ce.Type] = result;
			}
			return result;
		}

		/// <summary>
		/// Возвращает имя формы для элемента метаинформации
		/// </summary>
		public string GetFormName(ChapterElement ce)
		{
			if (ce == null)
				return null;
			string result = null;
			// Same caching as GetScriptName, but in a separate table and ignoring ScriptName, so
			// the two results can differ for one element.
			if (ce.Type != null && !dictFormNames.TryGetValue(ce.Type, out result))
			{
				string[] names = ce.FormName.Split(new char[] { ';' });
				if (names.Length > 0)
					result = names[0];
				dictFormNames[ce.Type] = result;
			}
			return result;
		}


		public List<DataForm> GetScriptsTypes(BaseChapter ch, bool fromCache)
		{
			List<DataForm> result = new List<DataForm>();
			if (ch == null)
				return result;
			// Keeps only rows that are DataForm records whose CreateFormType returns a Type; the
			// generated code is discarded.
			ObjectBaseList list = QueryCommands.GetChapterRows(ch, false, false, true, Connector);
			foreach (ObjectBase ob in list)
			{
				DataForm df = ob as DataForm;
				if (df != null)
				{
					string code;
					Type tp = df.CreateFormType(out code, false);
					if (tp != null)
					{
						result.Add(df);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Возвращает скрипт главной формы
		/// </summary>
		public IScript MainScript
		{
			get
			{
				return GetScriptByName("MainScript");
			}
		}

		private IDatabaseConnector connector;
		public IDatabaseConnector Connector
		{
			// Evaluated on every read. An explicitly set connector wins; otherwise server mode
			// picks the schema's connector and client mode the DatabaseHelper one.
			get
			{
				if (connector == null)
				{
					if (DataSchema.Instance.Server)
						return DataSchema.Instance.Connector;
					else
						return DatabaseHelper.Connector;
				}
				else
					return connector;
			}
			set { connector = value; }
		}

		static ScriptManager instance;

		public static ScriptManager Instance
		{
			get
			{
				if (instance == null)
					instance = new ScriptManager();
				return instance;
			}
		}

		/// <summary>
		/// Проверяет, предназначен ли метод объекта скрипта для выполнения на сервере
		/// </summary>
		public bool IsServerMethod(object script, string methodName)
		{
			return false;
		}

		/// <summary>
		/// Finds the DataForm whose custom property FormName equals the name, after applying the
		/// override unless findoverride is false; a null or empty name gives null without a query.
		/// </summary>
		public DataForm GetScriptFormByName(string name, bool findoverride = true)
		{
			if (name == null || name == string.Empty)
				return null;
			if (findoverride)
				name = GetScriptOverrideName(name);
			return QueryCommands.GetObjectByCustomProperty("FormName", name, PropertyType.String, SystemConsts.EmptyPart, Connector) as DataForm;
		}

		/// <summary>
		/// Получение нового скрипта по имени формы
		/// </summary>
		/// <param name="name">Имя формы в базе</param>
		/// <returns>Скрипт формы</returns>
		public virtual IScript GetNewInstanceByName(string name, bool overrided = true)
		{
			// Returns a fresh instance on every call; only the Type is cached.
			if (Lock)
				return null;
			if (name == null || name == string.Empty)
				return null;
			if (overrided)
				name = GetScriptOverrideName(name);
			Type type = null;
			if (dictSysTypeNames.ContainsKey(name))
				type = dictSysTypeNames[name];
			if (dictTypeNames.ContainsKey(name))
				type = dictTypeNames[name];
			if (type == null)
			{
				try
				{
					
					// Polls every 50 ms, with no limit, while another thread holds the loadNow
					// marker. Once free, it rechecks the cache under the lock and marks the name
					// only if it still has to compile.
					while (true)
					{
						lock (loadNow)
						{
							if (!loadNow.ContainsKey(name))
							{
								dictTypeNames.TryGetValue(name, out type);
								if (type == null)
									loadNow[name] = true;
								break;
							}
						}
						Thread.Sleep(50);
					}
					if (type == null)
					{
						DataForm form = GetScriptFormByName(name, false);
						if (form != null)
						{
							string code;
							type = form.CreateFormType(out code, false);
						}
						lock (loadNow)
							dictTypeNames[name] = type;
					}
				}
				catch (Exception ex)
				{
					// On failure, polls the type cache for up to 10 s (100 checks of 100 ms) in
					// case a concurrent loader stores a type. A stored null also ends the wait and
					// leads to the exception.
					int time = 0;
					while (time < 10000)
					{
						if (dictTypeNames.TryGetValue(name, out type))
						{
							break;
						}
						Thread.Sleep(100);
						time += 100;
					}
					if (type == null)
						throw new Exception("Ошибка создания скрипта, очистите папку " + ApplicationOptions.TempPath, ex);
				}
				finally
				{
					// Clears the marker on every exit so waiting threads stop polling.
					lock (loadNow)
						loadNow.Remove(name);
				}
			}
			if (type != null)
			{
				IScript script = null;
				try
				{
					// If construction fails, the form is fetched again and compiled with the
					// second CreateFormType argument set to true before a second attempt.
					script = Activator.CreateInstance(type) as IScript;
				}
				catch (Exception ex)
				{
					Calculation.Service.LogManager.Add(ex);
					Calculation.Service.LogManager.Add("Вторая попытка создать экземпляр скрипта " + name, true);
					string code;
					DataForm form = QueryCommands.GetObjectByCustomProperty("FormName", name, PropertyType.String, SystemConsts.EmptyPart, Connector) as DataForm;
					type = form.CreateFormType(out code, true);
					if (type != null)
					{
						script = Activator.CreateInstance(type) as IScript;
						Calculation.Service.LogManager.Add("Скрипт создан " + name, true);
					}
					else
					{
						throw new Exception("Ошибка создания скрипта, очистите папку " + ApplicationOptions.TempPath);
					}
				}
				// The resolved name, possibly with the ScriptCode suffix, becomes the script's
				// DataFormName, and database scripts receive this manager's Connector.
				script.DataFormName = name;
				if (script is IDatabaseScript)
					(script as IDatabaseScript).Connector = Connector;
				lock (loadNow)
					dictTypeNames[name] = type;
				return script;
			}
			else
			{
				// Caches the null so GetUsedScripts lists the name; the next call still retries,
				// since a null type counts as missing.
				lock (loadNow)
					dictTypeNames[name] = null;
				return null;
			}
		}

		/// <summary>
		/// Per-name marker of a load in progress. It is also the lock guarding writes to the type
		/// and instance caches.
		/// </summary>
		Dictionary<string, bool> loadNow = new Dictionary<string, bool>();

		/// <summary>
		/// Получение скрипта по имени формы
		/// </summary>
		/// <param name="name">Имя формы в базе</param>
		/// <returns>Скрипт формы</returns>
		public virtual IScript GetScriptByName(string name, bool overrided = true)
		{
			// Returns one shared instance per resolved name: instance cache first, then AddScript
			// registrations, then a load.
			if (Lock)
				return null;
			if (name == null || name == string.Empty)
				return null;
			if (overrided)
				name = GetScriptOverrideName(name);
			IScript result = null;
			bool wasWork = false;
			if (dictNames.TryGetValue(name, out result))
			{
				wasWork = true;
			}
			else
			{
				if (dictSysNames.TryGetValue(name, out result))
				{
					wasWork = true;
				}
			}

			if (!wasWork && result == null)
			{
				try
				{
					int time = 0;
					// Unlike GetNewInstanceByName, the wait is bounded: after 100 rounds of 50 ms,
					// about 5 s, this thread takes over the load even if the marker is still set.
					// It returns early if another thread stores the instance meanwhile.
					while (true)
					{
						lock (loadNow)
						{
							if (dictNames.TryGetValue(name, out result))
							{
								return result;
							}
							if (!loadNow.ContainsKey(name) || time >= 100)
							{
								loadNow[name] = true;
								break;
							}
						}
						time++;
						Thread.Sleep(50);
					}
					Type type = null;
					DataForm form = GetScriptFormByName(name, false);
					if (form != null)
					{
						string code;
						type = form.CreateFormType(out code, false);
					}
					if (type != null)
					{
						try
						{
							result = Activator.CreateInstance(type) as IScript;
						}
						catch (Exception ex)
						{
							Calculation.Service.LogManager.Add(ex);
							Calculation.Service.LogManager.Add("Вторая попытка создать экземпляр скрипта " + name, true);
							string code;
							type = form.CreateFormType(out code, true);
							if (type != null)
							{
								result = Activator.CreateInstance(type) as IScript;
							}
							Calculation.Service.LogManager.Add("Скрипт создан " + name, true);
						}
						result.DataFormName = name;
						if (result is IDatabaseScript)
							(result as IDatabaseScript).Connector = Connector;
						lock (loadNow)
							dictNames[name] = result;
					}
					else
					{
						// A null here makes later calls return null at once, without querying
						// again, until ResetForms clears the cache.
						lock (loadNow)
							dictNames[name] = null;
					}
				}
				catch (Exception ex)
				{
					// Waits up to 2 s (20 checks of 100 ms) for another thread's result before
					// throwing a wrapping exception that names the temp folder.
					int time = 0;
					while (time < 2000)
					{
						if (dictNames.TryGetValue(name, out result))
						{
							return result;
						}
						Thread.Sleep(100);
						time += 100;
					}
					throw new Exception("Ошибка создания формы, очистите папку " + ApplicationOptions.TempPath, ex);
				}
				finally
				{
					lock (loadNow)
						loadNow.Remove(name);
				}
			}
			return result;
		}

		public void Dispose()
		{
			// Only the resettable caches are cleared; AddScript entries, the static overrides and
			// Instance remain.
			ResetForms();
		}
	}
}
