/*
 * Turns a dialog name into a form type and builds a FormDialog from it, caching types generated
 * from stored data forms. The name first goes through the script override lookup. It is then
 * matched against the system-name map and the name cache, and failing both, looked up as a
 * DataForm of the active part. If construction fails, the type is rebuilt and construction retried
 * once.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using DevExpress.Data;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Service;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Service;
using Calculation.BaseControls;
using Interfaces;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database.Service;

namespace Calculation.Controls
{
	public class DialogManager : FormManager, IDialogManager
	{
		#region path
		private static DialogManager instance = null;
		public static DialogManager Instance
		{
			get
			{
				if (instance == null) instance = new DialogManager();
				return instance;
			}
		}
		#endregion

		#region IDialogManager Members

		public FormDialog GetDialogByName(string name, bool updateExisted, bool mainThread = false)
		{
			Type formType = null;
			if (name != null)
			{
				name = ScriptManager.GetScriptOverrideName(name);
				if (dictSysNames.ContainsKey(name)) formType = dictSysNames[name];
				// When a refresh is not requested, a cached entry here replaces any system-name
				// match from the line above.
				lock (dictNamesLock) { if (!updateExisted && dictNames.ContainsKey(name)) formType = dictNames[name]; }
				if ((formType == null) && (Part.ActivePart != null))
				{
					DataForm df = (QueryCommands.GetObjectByCustomProperty("FormName", name, PropertyType.String,
							(Part.ActivePart != null) ?Part.ActivePart.Id:SystemConsts.EmptyPart) as DataForm);
					if (df != null)
					{
						string cachedfilename;
						// Passing updateExisted through makes a refresh regenerate the type; the
						// cached file name output is ignored.
						formType = df.CreateFormType(out cachedfilename, updateExisted);
						lock (dictNamesLock) dictNames[name] = formType;
					}
				}
				if (formType != null)
				{
				    FormDialog result = null;
					try
					{
						result = FormDialog.Create(formType, mainThread);
						result.DataFormName = name;
						result.Connector = Connector;
					}
					catch (Exception ex)
					{
                        Calculation.Service.LogManager.Add(formType.Assembly.Location, false);
						// The retry passes true, so its own failure takes the else branch and
						// throws, which limits recursion to one level.
						if (!updateExisted)
						{
							Calculation.Service.LogManager.Add(ex);
							Calculation.Service.LogManager.Add("Вторая попытка создать экземпляр диалога " + name, true);
							FormDialog result2 = GetDialogByName(name, true, mainThread);
							Calculation.Service.LogManager.Add("Диалог создан " + name, true);
							return result2;
						}
						else
						{
							throw new Exception("Ошибка создания диалога, очистите папку " + ApplicationOptions.TempPath, ex);
						}
					}
					return result;
				}
			}
			// Reached when name is null or no form type could be resolved.
			return null;
		}

		public FormDialog GetDialogByName(string name, bool mainThread=false)
		{
			return this.GetDialogByName(name,false,mainThread);
		}

		/// <summary>
		/// The explicit interface member returns the same FormDialog typed as IFormControl.
		/// </summary>
		IFormControl IDialogManager.GetDialogByName(string name, bool mainThread=false)
		{
			return this.GetDialogByName(name, mainThread);
		}

		#endregion

	}
}
