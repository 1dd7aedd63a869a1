/*
 * Rewrites a row's Description through a lookup table loaded from the Descriptions query on the
 * first call and reused by later calls on the same instance; parentRow and obj are not read.
 */
using Calculation.Database;
using Calculation.Database.Service.Import;
using Calculation.Service;
using System.Collections.Generic;

namespace Proizvodstvo.Plugin.Client.Import
{
	public partial class DObjectImportFrom1CToPr : DObjectImportBase
	{
		/// <summary>
		/// Null until first use; maps C1Description to GARVARENDescription.
		/// </summary>
		private Dictionary<string, string> izdDescriptions;
		public void SetIzdelieObject1(Row parentRow, Row row, DObject obj)
		{
			if (izdDescriptions == null)
			{
				izdDescriptions = new Dictionary<string, string>();

				// A repeated C1Description keeps the last row's GARVARENDescription instead of
				// throwing.
				foreach (Row r in Query.Create("SELECT * FROM Descriptions").LoadRows())
					izdDescriptions[(string)r["C1Description"]] = (string)r["GARVARENDescription"];
			}
			// Descriptions with no matching key are left as they are.
			if (izdDescriptions.ContainsKey(((dynamic)row).Description))
				((dynamic)row).Description = izdDescriptions[((dynamic)row).Description];
		}
	}
}
