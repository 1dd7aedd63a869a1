/*
 * Reacts to a configuration change of one part by refreshing the shared DataSchema and updating
 * that part's database structure and data wrappers. ReloadConfig also clears the connector's
 * stored columns, while UpdateDBConfig only refreshes the parts and runs the structure update.
 * Both methods log and swallow every exception, so callers get no signal of failure.
 */
using System;





using Calculation.Database;

namespace CalculationServer.Services
{
	class ConfigChangedService : ServerService, Calculation.Interfaces.IConfigChanged
	{

		public void ReloadConfig(int partId)
		{

			try
			{

				Calculation.Database.DataSchema.Instance.UpdateParts();
				// the stored columns of the changed chapters (lock, permissions...) are worked out anew
				(DataSchema.Instance.Connector as LocalConnector).LC.Clear();

				DBUpdater u = new DBUpdater(DataSchema.Instance.Connector as LocalConnector);

				// The part is cast with `as`, so an id that does not resolve to a Part passes null
				// to the updates.
				Calculation.Database.Part p = Calculation.Database.DataSchema.Instance.Parts.FindById(partId, true) as Calculation.Database.Part;

				u.UpdateConfiguration(p);


				// The data update is run only after the structure update for the same part.
				Calculation.Database.DBWrapperCreator.UpdateData(p);

				// The structure and data passes are run a second time, in the same order.
				u.UpdateConfiguration(p);
				Calculation.Database.DBWrapperCreator.UpdateData(p);

			}

			catch (Exception ex)

			{

				// The exception is logged but not rethrown.
				Calculation.Service.LogManager.Add(ex);

			}

		}

		public void UpdateDBConfig(int partId)

		{
            try

            {

                Calculation.Database.DataSchema.Instance.UpdateParts();

                DBUpdater u = new DBUpdater(DataSchema.Instance.Connector as LocalConnector);

                u.UpdateConfiguration(Calculation.Database.DataSchema.Instance.Parts.FindById(partId, true) as Calculation.Database.Part);
            }
            catch (Exception ex)
            {
                Calculation.Service.LogManager.Add(ex);
            }
		}
	}
}
