/*
 * Keeps a static, process-wide map from chapter type names to view types.
 */
using System.Collections.Generic;
using Calculation.Database;

namespace Calculation.Controls.CommonControls
{
	public class ViewsManager
	{
		static Dictionary<string, System.Type> Views = new Dictionary<string, System.Type> ();
		public static void AddType ( string chapName, System.Type type )
		{
			// Registering a name again replaces the earlier type.
			Views [ chapName ] = type;
		}
		/// <summary>
		/// Tries the chapter's own Type first, then its IChapter's Type, and returns null when
		/// neither is registered.
		/// </summary>
		public static System.Type GetType ( BaseChapter chapter )
		{
			if ( chapter == null )
				return null;
			if ( chapter.Type != null && Views.ContainsKey ( chapter.Type ) )
				return Views [ chapter.Type ];
			if ( chapter.IChapter != null && Views.ContainsKey ( chapter.IChapter.Type ) )
				return Views [ chapter.IChapter.Type ];
			return null;
		}
	}
}
