/*
 * Keeps one shared registry of import editors keyed by type. It picks the editor for a row and
 * object by asking each registered editor whether it can import them. Import hands the work to
 * that editor and does nothing when none accepts.
 */
using System;
using System.Collections.Generic;
using Calculation.Service;

namespace Calculation.Database.Service.Import
{
	/// <summary>
	/// Класс ypравления редакторами объектов.
	/// </summary>
	public class DObjectHelper
	{
		private Dictionary<Type, DObjectImportBase> editors = new Dictionary<Type, DObjectImportBase>();
		private static DObjectHelper instance;

		public static DObjectHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DObjectHelper();
				}
				return instance;
			}
		}

		public void AddEditor(Type editorType, DObjectImportBase editor)
		{
			editors[editorType] = editor;
		}

		public void RemoveEditor(Type objType, Type editorType)
		{
			editors.Remove(objType);
		}

		public void Import(Forms.Task task, Row row, DObject obj)
		{
			DObjectImportBase editor = GetEditor(row, obj);
			if (editor != null)
				editor.Import(task,row, obj);
		}
		/// <summary>
		/// Returns the first editor whose CanImport accepts the pair, in the dictionary's
		/// enumeration order, or null when none does.
		/// </summary>
		public DObjectImportBase GetEditor(Row row, DObject obj)
		{
			foreach (KeyValuePair<Type, DObjectImportBase> kv in editors)
			{
				if (kv.Value.CanImport(row, obj)) return kv.Value;
			}
			return null;
		}
	}
}
