/*
 * Holds report items, with a constructor that copies a sequence and a comparison that ignores
 * order but counts duplicates.
 */
using System;
using System.Collections.Generic;

namespace QuadeDor.Items
{
	public class BaseItemsList: List<BaseItem>
	{
		/// <summary>
		/// Список объектов
		/// </summary>
		public BaseItemsList()
		{
			
		}

		/// <summary>
		/// Список объектов
		/// </summary>
		public BaseItemsList(IEnumerable<BaseItem> items)
		{
			AddRange(items);
		}

		/// <summary>
		/// Each item of the argument cancels one matching entry in both working copies, and the
		/// lists are equal only when both copies end empty. For example, [A,B] against [B,A] is
		/// true, and [A,A] against [A] is false.
		/// </summary>
		public bool IsEqual(BaseItemsList list) {
			BaseItemsList tmp = new BaseItemsList();

			tmp.AddRange(this);

			BaseItemsList rTmp = new BaseItemsList();
			rTmp.AddRange(list);

			foreach (BaseItem tItem in list) {
				if (tmp.Contains(tItem)) {
					tmp.Remove(tItem);
					rTmp.Remove(tItem);
				}
			}

			if (tmp.Count == 0 && rTmp.Count ==0 )
				return true;

			return false;
		}
		
	}
}
