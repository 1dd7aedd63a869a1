/*
 * Looks up a "Podrazd" chapter row by code, caching the active part's rows on first use and
 * returning null for unknown codes.
 */
using Calculation.Database;
using Calculation.Database.Service.Import;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class DObjectImportFromCADToPr : DObjectImportBase
    {
		public Row GetPodrazd(string code)
		{
	        // An empty chapter leaves the cache empty, so it is reread on each call.
	        if (podrazds.Count == 0)
	        {
				ObjectBaseList rows = Part.ActivePart.FindChapter("Podrazd").GetRows();
				foreach (dynamic item in rows)
				{
					// Rows with duplicate codes overwrite earlier ones, so the last one read wins.
					podrazds[item.Code] = item;
				}
	        }
	        if (podrazds.ContainsKey(code))
		        return podrazds[code];
	        else
				return null;
        }
    }
}
