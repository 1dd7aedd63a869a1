/*
 * Reports two versions: the configuration version of a part's chapters, and the assembly version
 * of the server code.
 */
using System;





using Calculation.Database;

using Calculation.Database.Interfaces;

namespace CalculationServer.Services
{
	class CurrentVersionService : ServerService, ICurrentVersionService
	{

		public Version GetCurrentConfigVersion(int partId)
		{

			// new Version() is 0.0, which is returned when the part, its Config or its AllChapters
			// is missing.
			Version v = new Version();

			Part p = DataSchema.Instance.Parts.FindById(partId) as Part;

			if (p != null && p.Config != null && p.Config.AllChapters != null)
			{

				v = p.Config.AllChapters.ConfigVersion;

			}

			return v;

		}

		public Version GetCurrentVersion()
		{

			// This is the version of the assembly that contains this class.
			Version v = typeof(CurrentVersionService).Assembly.GetName().Version;

			return v;

		}

	}
}
