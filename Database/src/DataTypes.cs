/*
 * Keeps a static two-way registry between integer type ids and CLR types, filled by AddType and
 * read through GetType and GetTypeId. It also builds per-part lookup tables from Part_{id}.dll
 * assemblies in the data path: row types keyed by chapter ProductId, link types keyed by parent
 * and child ProductId, and types keyed by name. The first call to GetPartObjectType,
 * GetPartLinkType or GetPartType runs LoadTypes over DataSchema.Instance.Parts, so the schema's
 * parts and their Config must already be loaded. Lookups and loading catch exceptions and return
 * null or skip the part.
 */
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.InteropServices;

namespace Calculation.Database
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.IO;

	using Calculation.Interfaces;
	using Calculation.Service;

	using global::Service;

	/// <summary>
	/// Представляет зарегистрированные в системе типы.
	/// </summary>
	public class DataTypes
	{
		#region Static

		/// <summary>
		/// Типы данных, зарегистрированные в системе.
		/// </summary>
		static Dictionary<int, Type> types = new Dictionary<int, Type>();

		static Dictionary<Type, int> types1 = new Dictionary<Type, int>();

		/// <summary>
		/// Получить типы.
		/// </summary>
		public static Dictionary<int, Type> GetTypes()
		{
			return types;
		}

		/// <summary>
		/// Return array of regitered types.
		/// </summary>
		public static Type[] GetTypesList()
		{
			// The order of the array follows the dictionary's enumeration order.
			Type[] regTypes = new Type[types.Count];
			types.Values.CopyTo(regTypes, 0);
			return regTypes;
		}

		/// <summary>
		/// Add type.
		/// </summary>
		public static void AddType(Type type)
		{
			// Creates a throwaway instance only to read its TypeId, so the type needs a public
			// parameterless constructor and must implement IType; otherwise the as-cast yields
			// null and reading TypeId throws.
			AddType(type, (Activator.CreateInstance(type) as IType).TypeId);
		}
		/// <summary>
		/// Add type
		/// </summary>
		public static void AddType(Type type, int typeId)
		{
			// Dictionary.Add throws ArgumentException on a duplicate id or type; the id map is
			// written before the type map.
			types.Add(typeId, type);
			types1.Add(type, typeId);
		}

		/// <summary>
		/// Удалить регистрацию типа.
		/// </summary>
		public static void RemoveType(int typeId)
		{
			// Both maps are updated so GetTypeId no longer returns the removed id.
			if (types.TryGetValue(typeId, out Type removed))
				types1.Remove(removed);
			// Removing an id that is not registered does nothing.
			types.Remove(typeId);
		}

		/// <summary>
		/// Получить тип объекта
		/// </summary>
		public static Type GetType(int typeId)
		{
			if (types.ContainsKey(typeId))
				return types[typeId];
			else
				return null;
		}

		/// <summary>
		/// Returns 0 for a type that was never registered, and DataTypesRegister uses that 0 to
		/// detect the first registration.
		/// </summary>
		public static int GetTypeId(Type t)
		{
			if (types1.ContainsKey(t)) {
				if (types1.TryGetValue(t, out int ret)) return ret;
			}

			return 0;
		}

		#endregion

		#region Custom elements classes loader

		/// <summary>
		/// These stay null until LoadTypes(Part, Assembly) runs for some part, so while no part
		/// assembly has been found each lookup repeats the scan.
		/// </summary>
		static Dictionary<int, Dictionary<Guid, Type>> dictRows = null;
		static Dictionary<int, Dictionary<Guid, Dictionary<Guid, Type>>> dictLinks = null;
		static Dictionary<string, Type> dictNames = null;

		public static Type GetPartObjectType(int partId, Guid chapterId)
		{
			try
			{
				if (dictRows == null)
					LoadTypes();
				// Both levels are checked so a missing part or chapter gives null rather than
				// KeyNotFoundException.
				if (dictRows.ContainsKey(partId) && dictRows[partId].ContainsKey(chapterId))
					return dictRows[partId][chapterId];
				return null;
			}
			catch
			{
				return null;
			}
		}

		public static Type GetPartLinkType(int partId, Guid parentChapterId, Guid childChapterId)
		{
			try
			{
				if (dictLinks == null)
					LoadTypes();
				// A missing key at any of the three levels throws KeyNotFoundException, which the
				// catch turns into null.
				return dictLinks[partId][parentChapterId][childChapterId];
			}
			catch
			{
				return null;
			}
		}

		public static void ClearTypes()
		{
		}

		public static Type GetPartType(string name)
		{
			try
			{
				if (dictNames == null)
					LoadTypes();
				// Names are shared by all parts; a later part with the same name overwrites the
				// earlier entry.
				return dictNames[name];
			}
			catch
			{
				return null;
			}
		}

		public static void LoadTypes()
		{
			foreach (Part part in DataSchema.Instance.Parts)
			{
				try
				{
					// DataPath is concatenated directly, so it must end with a directory
					// separator; for part 5 this gives DataPath + "Part_5.dll".
					string path_to_dll =  global::Service.ApplicationOptions.DataPath  + String.Format("Part_{0}.dll", part.Id);
					if ( File.Exists ( path_to_dll ) )
					{
						// при открытии dll других объектов _не работает_ сравнение
						// типов поэтому специально открываем как поток и грузим dll
						byte[] pluginBuffer = null;
						using (FileStream fs = File.OpenRead(path_to_dll))
						{
							pluginBuffer = new byte[fs.Length];
							fs.Read(pluginBuffer, 0, (int)fs.Length);
						}
						Assembly asm = DBAssemblyLoader.Load(String.Format("Part_{0}.dll", part.Id), pluginBuffer);

                        LoadTypes(part, asm);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Each call replaces the row and link tables of this part, while the name table is merged
		/// across parts.
		/// </summary>
		public static void LoadTypes(Part p, Assembly asm)
		{
			try
			{
				LogManager.Instance.AddLine("LoadAsm1 " + p.Id.ToString(), true);

				if (dictRows == null)
					dictRows = new Dictionary<int, Dictionary<Guid, Type>>();
				if (dictLinks == null)
					dictLinks = new Dictionary<int, Dictionary<Guid, Dictionary<Guid, Type>>>();
				if (dictNames == null)
					dictNames = new Dictionary<string, Type>();

                // The assembly must contain a Chapters class in namespace PartNamespace{id}, e.g.
                // "PartNamespace5.Chapters" for part 5; without it nothing is registered for the
                // part.
                string fullname = String.Format("PartNamespace{0}.Chapters", p.Id);
                Type type = asm.GetType(fullname);
				if (type != null)
				{
					object o = Activator.CreateInstance(type);

					MethodInfo mi = type.GetMethod("GetDataTypes");
					if (mi != null)
					{
						// The method is found by reflection but called through the dynamic binder,
						// so its return value must convert to Dictionary<string, Type>.
						dynamic dtp = o;
						Dictionary<string, Type> typesNames = dtp.GetDataTypes();
						foreach (var tc in typesNames) {
							dictNames[tc.Key] = tc.Value;
						}
					}

					dictRows[p.Id] = new Dictionary<Guid, Type>();
					dictLinks[p.Id] = new Dictionary<Guid, Dictionary<Guid, Type>>();
					mi = type.GetMethod("GetTypes");
					if (mi != null)
					{
						dynamic dtp = o;
						Dictionary<string, Type> dictSer = dtp.GetTypes();

						if (p.Config.AllChapters != null)
						{
							var chl = p.Config.AllChapters.GetAllChapters();
							for (int ch = 0; ch < chl.Count; ch++)
							{
								var chap = chl[ch];
								// Link templates are read only for items that are both a Chapter
								// and a ChapterElement, because che is used inside the Chapter
								// branch.
								ChapterElement che = chap as ChapterElement;
								Chapter c = chap as Chapter;
								if (c != null)
								{
									if (c.Type != null && c.Type != String.Empty)
									{
										// The key is the chapter element's Type unless the
										// chapter's own data type exists and differs from the
										// element's, in which case the chapter's Type is used; a
										// Type of "Reports" becomes the key "Report".
										var dbt = c.GetDataType();
										var rdata = c.ChapterElement.GetDataType();
										var tpc = c.ChapterElement.Type ?? "";
										if (dbt != null && !(dbt.Equals(rdata))) {
											tpc = c.Type ?? "";
										}
										if (tpc == "Reports") tpc = "Report";
										if (dictSer.ContainsKey(tpc))
										{
											dictRows[p.Id][c.ProductId] = dictSer[tpc];
										}
									}
									if (che != null)
									{
										foreach (LinkTemplate l in che.ConsistedChapters)
										{
											if (l == null)
												continue;
											// лечим баг с линком, у которого NULL в качестве
											// одной из глав
											if (l.ParentChapter == null || l.ChildChapter==null)
												continue;
											// The key joins both chapter types, e.g. parent Type
											// "Row" and child Type "Document" give
											// "RowToDocument".
											string str = l.ParentChapter.Type + "To" + l.ChildChapter.Type;
											if (dictSer.ContainsKey(str))
											{
												// The inner table for a parent chapter is created on
												// its first link.
												if (!dictLinks[p.Id].ContainsKey(l.ParentChapter.ProductId)) {
													dictLinks[p.Id][l.ParentChapter.ProductId] = new Dictionary<Guid, Type>();
												}
												dictLinks[p.Id][l.ParentChapter.ProductId][l.ChildChapter.ProductId] = dictSer[str];
											}
										}
									}
								}
							}
						}
					}
					// Logged only when the Chapters class was found.
					LogManager.Instance.AddLine("LoadAsm2 " + p.Id.ToString(), true);
                }
            }
            catch (Exception) { }
		}
		#endregion
	}
}
