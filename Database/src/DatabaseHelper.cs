/*
 * Works out which database table holds a stored object, chapter or link template, and holds the
 * connector, the database kind and a load-object event that all callers share.
 * GetTableNameForObject and GetIdTableName start from the object's own TableName. They replace it
 * with a generated table name when the owning chapter is custom or the link template uses its own
 * table. OnLoadObject raises GetLoadObject so a subscriber can supply the requested object. If no
 * handler is attached, it does nothing.
 */
using System;
using Service;
using Interfaces;
using Calculation.Interfaces;

namespace Calculation.Database
{
	public class DatabaseHelper
	{
		public static IDatabaseConnector Connector;
		private static DBType dBType;

		public static DBType DBType
		{
			get { return dBType; }
			set { dBType = value; }
		}

		/// <summary>
		/// A null object gives an empty string. A BaseChapter is tested against its own IChapter,
		/// and an ObjectBase against its Chapter's IChapter. Of the BaseLink kinds, only a Link
		/// whose template uses a custom table is redirected.
		/// </summary>
		public static string GetTableNameForObject(DBObject obj)
		{
			string res = "";
			if (obj != null)
			{
				res = obj.TableName;
			}
			if (obj is BaseChapter)
			{
				ICustomTableChapter ch = (obj as BaseChapter).IChapter as ICustomTableChapter;
				if (ch != null && ch.IsCustom)
				{
					// If the custom chapter is not itself a BaseChapter, the cast gives null and
					// GetTableName falls back to "Objects".
					res = GetTableName((ch as BaseChapter));
				}
			}
			else
			{
				if (obj is ObjectBase)
				{
					if ((obj as ObjectBase).Chapter != null)
					{
						ICustomTableChapter ch = (obj as ObjectBase).Chapter.IChapter as ICustomTableChapter;
						if (ch != null && ch.IsCustom)
						{
							res = GetTableName((obj as ObjectBase).Chapter.IChapter);
						}
					}
				}
				if (obj is BaseLink)
				{
					if (obj is Link)
					{
						if ((obj as Link).LinkTemplate != null && (obj as Link).LinkTemplate.IsCustomTable())
						{
							res = GetTableName((obj as Link).LinkTemplate);
						}
					}
				}
			}
			return res;
		}
		public static string GetTableName(BaseChapter chap)
		{
			// A null chapter, an IChapter that is not a ChapterElement, or a KoefChapter all map
			// to the shared "Objects" table. Any other chapter maps to "CH_<PartId>_<Type>".
			if (chap == null || !(chap.IChapter is ChapterElement) || chap is KoefChapter) return "Objects";
			else return "CH_" + chap.IChapter.PartId.ToString() + "_" + chap.Type;
		}
		public static string GetTableName(LinkTemplate lt)
		{
			// A null template maps to "Links". A template missing either chapter gives an empty
			// string. Otherwise the name is "LINK_<parent PartId>_<parent Type>_<child Type>".
			if (lt == null) return "Links";
			else if (lt.ParentChapter == null || lt.ChildChapter == null) return "";
			else return "LINK_" + lt.ParentChapter.PartId.ToString() + "_" + lt.ParentChapter.Type + "_" + lt.ChildChapter.Type;
		}

        /// <summary>
        /// Unlike GetTableNameForObject, this has no case for BaseChapter objects. It reads
        /// dbObj.TableName first, so dbObj must not be null.
        /// </summary>
        public static string GetIdTableName(DBObject dbObj)
        {
            string s = dbObj.TableName;
            if (dbObj is Link)
            {
                LinkTemplate lt = (dbObj as Link).LinkTemplate;
                if (lt != null && lt.IsCustomTable())
                {
                    s = GetTableName(lt);
                }
            }
            else if (dbObj is ObjectBase)
            {
                if ((dbObj as ObjectBase).Chapter != null)
                {
                    ICustomTableChapter ch = (dbObj as ObjectBase).Chapter.IChapter as ICustomTableChapter;
                    if (ch != null && ch.IsCustom)
                    {
                        s = GetTableName((ch as BaseChapter));
                    }
                }
            }
            return s;
        }

		public static event LoadObjectEventHandler GetLoadObject;
		internal static void OnLoadObject(LoadObjectEventArgs e)
		{
			if (GetLoadObject != null)
			{
				// The event is static, so the sender is always passed as null and handlers must
				// rely on the event arguments alone.
				GetLoadObject(null, e);
			}
		}
	}
}
